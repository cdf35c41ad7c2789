// Stand-in for Windows Management Instrumentation (System.Management): the Win32_Process,
// Win32_Processor and Win32_ComputerSystem providers, read from this machine's /proc, /sys and
// /etc/passwd, and the Windows "Memory" performance counter.
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
	/// <summary>
	/// A WQL query such as "SELECT * FROM Win32_Process WHERE ProcessID=42".
	/// </summary>
	public class ObjectQuery
	{
		private string queryString;

		public ObjectQuery(string query)
		{
			queryString = query;
		}

		public string QueryString
		{
			get { return queryString; }
		}
	}

	/// <summary>
	/// Runs a query: all instances of the FROM class, kept when they pass the one numeric
	/// comparison of an optional WHERE (= or &lt;=).
	/// </summary>
	public class ManagementObjectSearcher : System.ComponentModel.Component
	{
		private ObjectQuery query;

		public ManagementObjectSearcher(ObjectQuery query)
		{
			this.query = query;
		}

		public ManagementObjectCollection Get()
		{
			Match m = Regex.Match(query.QueryString, @"FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*(<?=)\s*(\d+))?\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
			{
				throw new ArgumentException("Invalid query", "query");
			}
			ArrayList all = Win32Provider.Instances(m.Groups[1].Value);
			if (!m.Groups[2].Success)
			{
				return new ManagementObjectCollection(all);
			}
			ArrayList kept = new ArrayList();
			long right = long.Parse(m.Groups[4].Value);
			foreach (ManagementObject obj in all)
			{
				int c = Convert.ToInt64(obj.Properties[m.Groups[2].Value].Value).CompareTo(right);
				if (c == 0 || m.Groups[3].Value == "<=" && c < 0)
				{
					kept.Add(obj);
				}
			}
			return new ManagementObjectCollection(kept);
		}
	}

	internal static class Win32Provider
	{
		[DllImport("libc", SetLastError = true)]
		private static extern int readlink(string path, byte[] buffer, int size);

		internal static ArrayList Instances(string className)
		{
			switch (className.ToLowerInvariant())
			{
				case "win32_process":
					ArrayList list = new ArrayList(Processes().Values);
					list.Sort(new ProcessIdComparer());
					return list;
				case "win32_processor":
					return Processors();
				case "win32_computersystem":
					ManagementObject cs = new ManagementObject("Win32_ComputerSystem");
					cs.Properties.Add("Name", HostName());
					cs.Properties.Add("Description", Read("/sys/class/dmi/id/product_family"));
					cs.Properties.Add("Manufacturer", Read("/sys/class/dmi/id/sys_vendor"));
					cs.Properties.Add("Model", Read("/sys/class/dmi/id/product_name"));
					cs.Properties.Add("TotalPhysicalMemory", MemInfo("MemTotal") * 1024);
					return new ArrayList(new object[] { cs });
			}
			throw new ArgumentException("Invalid class", className);
		}

		/// <summary>
		/// The process table: process id (UInt32) to its Win32_Process object. Processes that end
		/// while being read are left out, and so are zombies (state Z): they have ended, so an
		/// ended process is reported with the values it had while it ran.
		/// </summary>
		internal static Hashtable Processes()
		{
			Hashtable table = new Hashtable();
			foreach (string dir in Directory.GetDirectories("/proc"))
			{
				uint pid;
				if (!uint.TryParse(Path.GetFileName(dir), out pid))
				{
					continue;
				}
				string stat;
				try
				{
					stat = File.ReadAllText(dir + "/stat");
				}
				catch (IOException)
				{
					continue;
				}
				// "pid (comm) state ppid ...": the name may itself hold spaces and parentheses.
				int open = stat.IndexOf('('), close = stat.LastIndexOf(')');
				string[] rest = stat.Substring(close + 2).Split(' ');
				if (rest[0] == "Z")
				{
					continue;
				}
				ManagementObject p = new ManagementObject("Win32_Process");
				p.Properties.Add("ProcessId", pid);
				p.Properties.Add("ParentProcessId", uint.Parse(rest[1]));
				p.Properties.Add("Name", stat.Substring(open + 1, close - open - 1));
				p.Properties.Add("ExecutablePath", ReadLink(dir + "/exe"));
				table[pid] = p;
			}
			return table;
		}

		private class ProcessIdComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((uint)((ManagementObject)x).Properties["ProcessId"].Value).CompareTo((uint)((ManagementObject)y).Properties["ProcessId"].Value);
			}
		}

		/// <summary>
		/// One Win32_Processor per physical package in /proc/cpuinfo. MaxClockSpeed is cpufreq's
		/// maximum when the kernel has it, otherwise the "cpu MHz" line.
		/// </summary>
		private static ArrayList Processors()
		{
			ArrayList list = new ArrayList();
			Hashtable seen = new Hashtable();
			foreach (string block in File.ReadAllText("/proc/cpuinfo").Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				Hashtable fields = new Hashtable();
				foreach (string line in block.Split('\n'))
				{
					int colon = line.IndexOf(':');
					if (colon > 0)
					{
						fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
				}
				string package = (string)fields["physical id"] ?? "0";
				if (fields["processor"] == null || seen.Contains(package))
				{
					continue;
				}
				seen[package] = true;
				string max = Read("/sys/devices/system/cpu/cpu" + fields["processor"] + "/cpufreq/cpuinfo_max_freq");
				ManagementObject cpu = new ManagementObject("Win32_Processor");
				cpu.Properties.Add("Name", fields["model name"]);
				cpu.Properties.Add("MaxClockSpeed", max != null ? (uint)(uint.Parse(max) / 1000)
					: fields["cpu MHz"] != null ? (uint)Math.Round(double.Parse((string)fields["cpu MHz"], System.Globalization.CultureInfo.InvariantCulture)) : (object)null);
				list.Add(cpu);
			}
			return list;
		}

		/// <summary>
		/// The account name of the process's real user id, from /etc/passwd.
		/// </summary>
		internal static string OwnerName(uint pid)
		{
			string uid = null;
			foreach (string line in File.ReadAllLines("/proc/" + pid + "/status"))
			{
				if (line.StartsWith("Uid:"))
				{
					uid = line.Substring(4).Trim().Split('\t')[0];
				}
			}
			foreach (string line in File.ReadAllLines("/etc/passwd"))
			{
				string[] f = line.Split(':');
				if (f.Length > 2 && f[2] == uid)
				{
					return f[0];
				}
			}
			return null;
		}

		/// <summary>
		/// The computer name is the host name up to its first dot, as Windows and Mono give it.
		/// </summary>
		internal static string HostName()
		{
			return Read("/proc/sys/kernel/hostname").Split('.')[0];
		}

		/// <summary>
		/// A /proc/meminfo value in kB.
		/// </summary>
		internal static ulong MemInfo(string key)
		{
			foreach (string line in File.ReadAllLines("/proc/meminfo"))
			{
				if (line.StartsWith(key + ":"))
				{
					return ulong.Parse(line.Substring(key.Length + 1).Replace("kB", "").Trim());
				}
			}
			throw new KeyNotFoundException(key);
		}

		/// <summary>
		/// A one-line file's trimmed text, or null when it is missing or unreadable.
		/// </summary>
		private static string Read(string path)
		{
			try
			{
				return File.ReadAllText(path).Trim();
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static string ReadLink(string path)
		{
			byte[] buffer = new byte[4096];
			int n = readlink(path, buffer, buffer.Length);
			return n < 0 ? null : Encoding.UTF8.GetString(buffer, 0, n);
		}
	}

	/// <summary>
	/// The Windows "Memory" performance counter category with its "Available MBytes" counter,
	/// which Mono lacks: registered as a custom category and set from MemAvailable in
	/// /proc/meminfo now and every second after.
	/// </summary>
	internal static class MemoryCounter
	{
		private static PerformanceCounter counter;
		private static Timer timer;

		internal static void Register()
		{
			if (!PerformanceCounterCategory.Exists("Memory"))
			{
				PerformanceCounterCategory.Create("Memory", "Physical memory.", PerformanceCounterCategoryType.SingleInstance,
					"Available MBytes", "Physical memory available to processes, in MB.");
			}
			counter = new PerformanceCounter("Memory", "Available MBytes", false);
			Update(null);
			timer = new Timer(Update, null, 1000, 1000);
		}

		private static void Update(object state)
		{
			counter.RawValue = (long)(Win32Provider.MemInfo("MemAvailable") / 1024);
		}
	}
}
