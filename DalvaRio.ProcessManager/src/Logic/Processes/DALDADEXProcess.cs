using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using DalvaRio.ProcessManager.Logic.Infos;

namespace DalvaRio.ProcessManager.Logic.Processes
{
	/// <summary>
	/// Wraps a System.Diagnostics.Process. Its name and executable path are read when the wrapper
	/// is built, so they stay readable after the process has ended.
	/// </summary>
	public class DALDADEXProcess
	{
		/// <summary>
		/// Raised by RefreshProcesses for each process of the former snapshot that has ended, on
		/// the thread that refreshes.
		/// </summary>
		public static event ProcessEventHandler ProcessTerminated;

		private static object sync = new object();
		private static ArrayList processes = new ArrayList();
		private static Hashtable processesByID = new Hashtable();
		/// <summary>
		/// The processes the last RefreshProcesses found ended, still found by GetProcessByID.
		/// </summary>
		private static Hashtable endedByID = new Hashtable();
		/// <summary>
		/// The "handle": process id to parent process id, as WMI gave them at the last
		/// RecreateHandle or RefreshProcesses. Null until one of them has run.
		/// </summary>
		private static Hashtable parentIDs = null;
		private static PerformanceCounter cpuCounter = null;

		private Process process;
		private int id;
		private string processName;
		private string completeProcessPath;

		/// <summary>
		/// True when a service of the service control manager runs in this process.
		/// </summary>
		public bool ServiceProcess;
		public bool KnownProcess;
		public int ParentProcessID;

		/// <summary>
		/// Throws InvalidOperationException when the process has already ended.
		/// </summary>
		public DALDADEXProcess(Process pro)
		{
			this.process = pro;
			this.id = pro.Id;
			this.processName = pro.ProcessName;
			this.completeProcessPath = ReadCompleteProcessPath();
		}

		public int ID
		{
			get { return this.id; }
		}

		public string ProcessName
		{
			get { return this.processName; }
		}

		/// <summary>
		/// The full path of the executable, or the process name when it cannot be read (kernel
		/// threads, ended or foreign processes).
		/// </summary>
		public string CompleteProcessPath
		{
			get { return this.completeProcessPath; }
		}

		/// <summary>
		/// The folder of the executable; empty when CompleteProcessPath holds only the name.
		/// </summary>
		public string ProcessPath
		{
			get { return Path.GetDirectoryName(this.completeProcessPath); }
		}

		public Icon ProcessIcon
		{
			get { return Program.IconCache.GetIcon(this.completeProcessPath); }
		}

		public Process Process
		{
			get { return this.process; }
		}

		/// <summary>
		/// A process that has already ended is left as it is.
		/// </summary>
		public void Kill()
		{
			try
			{
				this.process.Kill();
			}
			catch (InvalidOperationException)
			{
			}
		}

		private string ReadCompleteProcessPath()
		{
			try
			{
				return this.process.MainModule.FileName;
			}
			catch (Exception)
			{
				return this.processName;
			}
		}

		#region Static Members

		/// <summary>
		/// Takes a new snapshot of the running processes. Wrappers of processes still running are
		/// kept, and ProcessTerminated is raised for those that have ended.
		/// </summary>
		public static void RefreshProcesses()
		{
			Hashtable parents = ReadParentIDs();
			ServiceInfo services = new ServiceInfo();
			services.Refresh();
			ArrayList list = new ArrayList();
			Hashtable table = new Hashtable();
			foreach (Process p in Process.GetProcesses())
			{
				DALDADEXProcess pro = (DALDADEXProcess)processesByID[p.Id];
				if (pro == null)
				{
					try
					{
						pro = new DALDADEXProcess(p);
					}
					catch (InvalidOperationException)
					{
						// Ended since GetProcesses.
						continue;
					}
				}
				pro.ParentProcessID = parents.Contains(pro.ID) ? (int)parents[pro.ID] : 0;
				pro.ServiceProcess = services.Contain(pro.ID);
				list.Add(pro);
				table[pro.ID] = pro;
			}

			ArrayList ended = new ArrayList();
			Hashtable endedTable = new Hashtable();
			lock (sync)
			{
				foreach (DALDADEXProcess pro in processes)
				{
					if (!table.Contains(pro.ID))
					{
						ended.Add(pro);
						endedTable[pro.ID] = pro;
					}
				}
				processes = list;
				processesByID = table;
				endedByID = endedTable;
				parentIDs = parents;
			}
			foreach (DALDADEXProcess pro in ended)
			{
				if (ProcessTerminated != null)
				{
					ProcessTerminated(null, new ProcessEventArgs(false, pro));
				}
			}
		}

		/// <summary>
		/// Returns a copy of the snapshot, so it can be enumerated while another thread refreshes.
		/// </summary>
		public static ArrayList GetProcesses()
		{
			lock (sync)
			{
				return (ArrayList)processes.Clone();
			}
		}

		/// <summary>
		/// Looks in the snapshot first, where an ended process stays until the next
		/// RefreshProcesses, then among those that refresh found ended. A running process newer
		/// than the snapshot gets a new wrapper, which joins the snapshot. Null when no such
		/// process exists.
		/// </summary>
		public static DALDADEXProcess GetProcessByID(int id)
		{
			DALDADEXProcess pro = (DALDADEXProcess)(processesByID[id] ?? endedByID[id]);
			if (pro != null)
			{
				return pro;
			}
			try
			{
				pro = new DALDADEXProcess(Process.GetProcessById(id));
			}
			catch (ArgumentException)
			{
				// No process has that id.
				return null;
			}
			catch (InvalidOperationException)
			{
				// Ended while being read.
				return null;
			}
			pro.ParentProcessID = GetParentProcessID(id);
			return AddToSnapshot(pro);
		}

		/// <summary>
		/// Reads the parent ids again and adds the processes started since the snapshot to it, so
		/// that they are still found by GetProcessByID once they have ended.
		/// </summary>
		public static void RecreateHandle()
		{
			Hashtable parents = ReadParentIDs();
			lock (sync)
			{
				parentIDs = parents;
			}
			foreach (int pid in parents.Keys)
			{
				if (!processesByID.Contains(pid))
				{
					try
					{
						DALDADEXProcess pro = new DALDADEXProcess(Process.GetProcessById(pid));
						pro.ParentProcessID = (int)parents[pid];
						AddToSnapshot(pro);
					}
					catch (Exception)
					{
						// Ended since WMI was read.
					}
				}
			}
		}

		/// <summary>
		/// 0 when the process was not running at the last RecreateHandle or RefreshProcesses.
		/// </summary>
		public static int GetParentProcessID(int id)
		{
			if (parentIDs == null)
			{
				RecreateHandle();
			}
			object ppid = parentIDs[id];
			return (ppid == null) ? 0 : (int)ppid;
		}

		/// <summary>
		/// True when a service of the service control manager runs in this process, as ServiceInfo
		/// links them.
		/// </summary>
		public static bool IsServiceProcess(DALDADEXProcess pro)
		{
			ServiceInfo services = new ServiceInfo();
			services.Refresh();
			return services.Contain(pro.ID);
		}

		/// <summary>
		/// The machine's total processor use in percent since the previous read (0 at the first),
		/// from the "Processor" performance counter.
		/// </summary>
		public static int CpuUsage
		{
			get
			{
				if (cpuCounter == null)
				{
					cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
				}
				return (int)cpuCounter.NextValue();
			}
		}

		private static DALDADEXProcess AddToSnapshot(DALDADEXProcess pro)
		{
			lock (sync)
			{
				// Another thread may have added the same process meanwhile.
				if (processesByID.Contains(pro.ID))
				{
					return (DALDADEXProcess)processesByID[pro.ID];
				}
				processes.Add(pro);
				processesByID[pro.ID] = pro;
				return pro;
			}
		}

		/// <summary>
		/// Process id to parent process id for every running process, as WMI's Win32_Process gives
		/// them.
		/// </summary>
		private static Hashtable ReadParentIDs()
		{
			Hashtable parents = new Hashtable();
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_Process"));
			foreach (ManagementObject obj in searcher.Get())
			{
				// WMI gives both ids as uint32.
				parents[(int)(UInt32)obj.Properties["ProcessId"].Value] = (int)(UInt32)obj.Properties["ParentProcessId"].Value;
			}
			return parents;
		}

		#endregion
	}
}
