/*
 * Reports machine facts and live load figures. The constructor takes the first Win32_Processor and
 * the first Win32_ComputerSystem WMI instance once and keeps them, so the descriptive properties
 * read those cached values. CpuUsage and MemoryUsed instead sample a performance counter on every
 * get. Dispose releases the enumerators, the held WMI objects and both counters, then raises
 * Disposed.
 */
using System;
using System.Management;
using System.Diagnostics;

namespace DalvaRio.ProcessManager.Logic.Infos
{
	public class SystemInfo : System.ComponentModel.IComponent
	{
		private ManagementObjectCollection.ManagementObjectEnumerator moecpu;
		private ManagementObjectCollection.ManagementObjectEnumerator moecomputer;
		private ManagementBaseObject mbocpu;
		private ManagementBaseObject mbocomputer;
		
		private PerformanceCounter pccpu;
		private PerformanceCounter pcmem;

		public SystemInfo()
		{
			this.moecpu = new ManagementClass("Win32_Processor").GetInstances().GetEnumerator();
			this.moecomputer = new ManagementClass("Win32_ComputerSystem").GetInstances().GetEnumerator();

			// The final true opens both counters read-only. The first NextValue on a rate counter
			// such as % Processor Time returns 0, so the first CpuUsage read is 0.
			this.pccpu = new PerformanceCounter("Processor", "% Processor Time", "_Total",true);
			this.pcmem = new PerformanceCounter("Memory", "Available MBytes",true);
			
			// MoveNext must run before Current is read. Only the first instance is kept, so on a
			// machine with several processors the CPU properties describe the first one only.
			this.moecpu.MoveNext();
			this.moecomputer.MoveNext();

			this.mbocpu = this.moecpu.Current;
			this.mbocomputer = this.moecomputer.Current;
		}

		public int MemoryUsed
		{
			get
			{
				// Available MBytes is free memory in megabytes; the fraction is truncated by the
				// cast.
				return (int)this.pcmem.NextValue();
			}
		}
		public long MemoryTotal
		{
			get
			{
				// TotalPhysicalMemory is in bytes, so it is not in the same unit as MemoryUsed.
				// The value goes through its string form to become a long.
				return System.Convert.ToInt64(this.mbocomputer.Properties ["TotalPhysicalMemory"].Value.ToString());
			}
		}

		public int CpuUsage
		{
			get
			{
				return (int)this.pccpu.NextValue();
			}
		}

		public string CpuSpeed
		{
			get
			{
				// The rated speed in MHz, returned as text.
				return this.mbocpu.Properties["MaxClockSpeed"].Value.ToString();
			}
		}
		public string CpuModel
		{
			get
			{
				return this.mbocpu.Properties["Name"].Value.ToString();
			}
		}
		
		public string ComputerName
		{
			get
			{
				return this.mbocomputer.Properties ["Name"].Value.ToString();
			}
		}
		public string ComputerDescription
		{
			get
			{
				return this.mbocomputer.Properties["Description"].Value.ToString();
			}
		}

		public string MotherBoardManufacturer
		{
			get
			{
				return this.mbocomputer.Properties["Manufacturer"].Value.ToString();
			}
		}

		public string MotherBoardModel
		{
			get
			{
				return this.mbocomputer.Properties["Model"].Value.ToString();
			}
		}
		#region IComponent Members

		public void Dispose()
		{
			this.moecomputer.Dispose();
			this.moecpu.Dispose();
			this.mbocomputer.Dispose();
			this.mbocpu.Dispose();
			this.pccpu.Close();
			this.pccpu.Dispose();
			this.pcmem.Close();
			this.pcmem.Dispose();



			// Raised only after every resource has been released.
			this.OnDisposed();
		}
		public event EventHandler Disposed;
		 
		protected void OnDisposed()
		{
			if ( this.Disposed != null )
			{
				this.Disposed( this, EventArgs.Empty );
			}
		}
		private System.ComponentModel.ISite site;
		public System.ComponentModel.ISite Site
		{
			get
			{
				return this.site;
			}
			set
			{
				this.site = value;
			}
		}
		#endregion
	}
}
