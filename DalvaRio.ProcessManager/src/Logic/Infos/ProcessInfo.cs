/*
 * Watches process creation and deletion on a machine through a WMI event query and raises Started
 * or Terminated with a DALDADEXProcess for each. Connect builds the watcher from machineName and
 * refreshRate, while Start and Stop switch it on and off, with the running flag tracking which.
 * Setting ProcessRefreshRate rebuilds the watcher and leaves it stopped, so Start must be called
 * again. Dispose stops and releases the watcher, unsubscribes from
 * DALDADEXProcess.ProcessTerminated and raises Disposed.
 */
using System;
using System.Management;
using System.Diagnostics;
using System.Globalization;
using System.ServiceProcess;
using System.ComponentModel;

using DalvaRio.ProcessManager.Logic.Processes;

namespace DalvaRio.ProcessManager.Logic.Infos
{
	/// <summary>
	/// Summary description for ProcessInfo.
	/// </summary>
	public class ProcessInfo : IComponent
	{
		public event ProcessEventHandler Started;
		public event ProcessEventHandler Terminated;
		bool running;
		/// <summary>
		/// "." is the WMI name for the local machine, so Connect builds the scope \\.\root\CIMV2.
		/// </summary>
		private string machineName=".";
		private float refreshRate=1.0f;
		ManagementEventWatcher watcher;
		public ProcessInfo() : this(1.0f)
		{

		}

		public ProcessInfo(float RefreshRate)

		{
			machineName = ".";
			refreshRate = RefreshRate;
			Connect();
			DALDADEXProcess.ProcessTerminated+=new ProcessEventHandler(DALDADEXProcess_ProcessTerminated);
		}

		public ProcessInfo(string machineName)

		{
			this.machineName = machineName;
			refreshRate = 1.0f;
			Connect();
			DALDADEXProcess.ProcessTerminated+=new ProcessEventHandler(DALDADEXProcess_ProcessTerminated);
		}

		public  ProcessInfo(float RefreshRate, string machineName)

		{
			this.machineName = machineName;
			this.refreshRate = RefreshRate;
			this.Connect();

			DALDADEXProcess.ProcessTerminated+=new ProcessEventHandler(DALDADEXProcess_ProcessTerminated);
		}

		public float ProcessRefreshRate

		{
			get
			{
				return refreshRate;
			}
			set
			{
				// After this Stop, running is false and Connect builds a new watcher that is not
				// started, so the caller has to call Start again to resume events.
				Stop();

				refreshRate = value;
				Connect();
			}
		}

		private void Connect()
		{
			// Invariant culture keeps the decimal point in the WQL text, so 0.5 becomes "WITHIN
			// 0.5" rather than "0,5" under a comma-decimal culture, which the query would not
			// parse.
			string refreshRateString = refreshRate.ToString(CultureInfo.InvariantCulture);
			string wmiQueryString = "SELECT *  FROM __InstanceOperationEvent WITHIN  " + refreshRateString + " WHERE TargetInstance ISA 'Win32_Process'";
			string scope = "\\\\" + machineName + "\\root\\CIMV2";
			// The running watcher is stopped and released before the field is replaced.
			Stop();
			if (watcher != null)
			{
				watcher.Dispose();
			}

			watcher = new ManagementEventWatcher(scope,wmiQueryString);
			watcher.EventArrived+=new EventArrivedEventHandler(OnEventArrived);
		}

		public void Stop()
		{
			// The running flag makes repeated Stop calls harmless and keeps Start and Stop from
			// touching the watcher twice.
			if (this.running) 
			{
				watcher.Stop();
				running = false;
			}
		}

		public void Start()
		{
			if (!this.running) 
			{
				watcher.Start();
				running = true;
			}
		}

		private void DALDADEXProcess_ProcessTerminated(object sender, ProcessEventArgs e)
		{

		}

		private void OnEventArrived(object sender, System.Management.EventArrivedEventArgs e)
		{
			try 
			{
				
				// The query matches every __InstanceOperationEvent, so modification events also
				// arrive here; they fail both class-name tests and are ignored.
				if (e.NewEvent.ClassPath.ClassName.Equals("__InstanceCreationEvent")) 
				{
					DALDADEXProcess.RecreateHandle();
					if (Started!=null ) 
					{
						/* Process Started */
						DALDADEXProcess pro=null;
						ManagementBaseObject ob = (ManagementBaseObject)e.NewEvent.Properties["TargetInstance"].Value;
						// WMI boxes ProcessId as UInt32, so it must be unboxed as UInt32 before
						// the int cast; unboxing straight to int would throw InvalidCastException.
						int ProID = (int)(UInt32)ob.Properties["ProcessId"].Value;
						// If the process has already exited, GetProcessById throws, the catch
						// below swallows it, and no Started event is raised.
						pro = new DALDADEXProcess(Process.GetProcessById(ProID));
						pro.ParentProcessID = DALDADEXProcess.GetParentProcessID(pro.ID);
						pro.ServiceProcess = DALDADEXProcess.IsServiceProcess(pro);
						ProcessEventArgs ex = new ProcessEventArgs(true, pro);
						this.Started(this, ex);
					}
				} 
				else if (e.NewEvent.ClassPath.ClassName.Equals("__InstanceDeletionEvent")) 
				{
					DALDADEXProcess.RecreateHandle();
					if (Terminated != null) 
					{
						ManagementBaseObject ob = (ManagementBaseObject)e.NewEvent.Properties["TargetInstance"].Value;
						int ProID = (int)(UInt32)ob.Properties["ProcessId"].Value;
						UInt32 ParentProID = (UInt32)ob.Properties["ParentProcessId"].Value;
						// WMI gives no path for system and other users' processes.
						string ExecutablePath = (string)ob.Properties["ExecutablePath"].Value;

						DALDADEXProcess pro;
						pro = DALDADEXProcess.GetProcessByID(ProID);

						// The process is already gone, so its ID and name are taken from the WMI
						// TargetInstance snapshot.
						string Name = ob.Properties["Name"].Value.ToString();
						ProcessEventArgs ex = new ProcessEventArgs(true,ProID,Name);
						ex.Process = pro;
						this.Terminated(this, ex);
					}
				}

		
		} 
			catch(Exception)
			{
			}


		} 

		#region IComponent Members

		public event System.EventHandler Disposed;

		System.ComponentModel.ISite site;
		public System.ComponentModel.ISite Site
		{
			get
			{
				return site;
			}
			set
			{
				site = value;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (running) 
			{
				running=false;
				watcher.Stop();
			}
			watcher.Dispose();
			// A fresh delegate removes the earlier subscription because delegates compare equal on
			// target and method.
			DALDADEXProcess.ProcessTerminated-=new ProcessEventHandler(DALDADEXProcess_ProcessTerminated);
			this.OnDisposed();
		}
		protected void OnDisposed()
		{
			if (Disposed!=null) 
			{
				Disposed(this, System.EventArgs.Empty);
			}
		}

		#endregion
	}
}
