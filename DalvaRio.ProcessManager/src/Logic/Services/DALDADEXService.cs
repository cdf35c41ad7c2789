/*
 * Wraps one Windows service's ServiceController and adds details read from the registry and from
 * the hosting process found by PID. It offers start, stop, restart and pause actions that wait for
 * the service to reach the state they ask for. The constructor fills in the names, description,
 * image path and start mode, then looks up the process for a positive PID to take its path and
 * icon. Stop and Restart run WaitForStopped, and Start runs WaitForStarted, each through a private
 * delegate created on first use and called either late-bound or directly. Equality and hashing use
 * only the service name, so an instance also equals a string holding that name.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.IO;
using System.Threading;
using System.ServiceProcess;
using System.Drawing;
using Microsoft.Win32;
using DalvaRio.ProcessManager.Logic.Processes;

namespace DalvaRio.ProcessManager.Logic.Services
{
    public class DALDADEXService
    {
        /// <summary>
        /// Ten seconds. It serves both as the WaitForStatus limit and as the length of each sleep
        /// in the extra wait loop of WaitForStarted.
        /// </summary>
        public static TimeSpan TimeOut = new System.TimeSpan(0, 0, 10);
        /// <summary>
        /// Upper bound on the extra sleep passes in WaitForStarted, each lasting a full TimeOut.
        /// </summary>
        public const int WAIT_FOR_ITERATIONS = 5;
        
        public string Name;
        public string ServiceName;
        public string Description;
        public string Path;
        /// <summary>
        /// Stays empty when the PID is zero or no process is found for it.
        /// </summary>
        public string ModulePath = "";
        public ServiceType ServiceType;
        public ServiceController Controller;
        public DALDADEXProcess AssociatedProcess;
      
        public Icon ServiceIcon = null;

        public ServiceStartMode StartMode;

        public int PID; // 0 for drivers
        
        /// <summary>
        /// Shared signature of WaitForStopped and WaitForStarted. The bool means restart for the
        /// first and iterate for the second.
        /// </summary>
        private delegate void WaitForDelegate(bool restart);
        /// <summary>
        /// Created on the first Stop or Restart and reused after that. Both paths bind it to
        /// WaitForStopped.
        /// </summary>
        private WaitForDelegate WaitForStoppedDel=null;
        private WaitForDelegate WaitForStartedDel=null;

        public DALDADEXService(int pid, ServiceController sc)
        {
            Controller = sc;

            this.Name = sc.DisplayName;
            this.ServiceName = sc.ServiceName;
            // Must run after Controller is assigned, because the registry key path is built from
            // Controller.ServiceName.
            LoadInfosFromRegistry();
            
            this.ServiceType = sc.ServiceType;

            // Only a positive PID is looked up. For 0, AssociatedProcess stays null, which
            // WaitForStopped checks before killing.
            if (pid > 0)
            {
                DALDADEXProcess wksp = DALDADEXProcess.GetProcessByID(pid);

                if (wksp != null)
                {
                    this.ModulePath = wksp.CompleteProcessPath;
                    this.ServiceIcon = wksp.ProcessIcon;
                    this.AssociatedProcess = wksp;
                }
            }

            

            // Used when no process was found or the process supplied no icon, so ServiceIcon is
            // taken from the shared icon cache instead.
            if (this.ServiceIcon == null)
            {
                this.ServiceIcon = Program.IconCache.GetIcon("");
            }
            this.PID = pid;
        }

        private void LoadInfosFromRegistry()
        {
            // Opens the service's key under HKLM read-only, at SYSTEM\CurrentControlSet\Services
            // plus the service name.
            RegistryKey k = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + Controller.ServiceName, false);

            Description = k.GetValue("Description", "").ToString();
            Path = k.GetValue("ImagePath", "").ToString();
            // Start is stored as a DWORD and is unboxed straight into ServiceStartMode, so a
            // stored 3 becomes Manual and 4 becomes Disabled. ServiceStartMode.None is used when
            // the value is absent.
            StartMode = (ServiceStartMode)k.GetValue("Start", ServiceStartMode.None);

            k.Close();
        }

        public void Restart()
        {
            Restart(true);
        }

        /// <summary>
        /// A stopped service is only started, without waiting. In any other state
        /// WaitForStopped(true) stops it, waits, then starts it again. DynamicInvoke and Invoke
        /// both run synchronously on the calling thread, but DynamicInvoke wraps exceptions in
        /// TargetInvocationException.
        /// </summary>
        public void Restart(bool useDynamicDelegate)
        {
            if (Controller.Status == ServiceControllerStatus.Stopped)
            {
                Controller.Start();
            }
            else
            {
                if (WaitForStoppedDel == null)
                {
                    WaitForStoppedDel = new WaitForDelegate(this.WaitForStopped);
                }
                if(useDynamicDelegate)
                    WaitForStoppedDel.DynamicInvoke(new object[] { true });
                else
                    WaitForStoppedDel.Invoke(true);
            }
        }

        public void Stop()
        {
            Stop(true);
        }
        public void Stop(bool useDynamicDelegate)
        {
            // Only Running or Paused services are stopped. Stopped and pending states make this
            // call do nothing.
            if (Controller.Status == ServiceControllerStatus.Running || Controller.Status == ServiceControllerStatus.Paused)
            {
                if (WaitForStoppedDel == null)
                {
                    WaitForStoppedDel = new WaitForDelegate(this.WaitForStopped);
                }
                if(useDynamicDelegate)
                    WaitForStoppedDel.DynamicInvoke(new object[] { false });
                else
                    WaitForStoppedDel.Invoke(false);
            }
        }

        public void Start()
        {
            Start(true);
        }
        public void Start(bool useDynamicDelegate)
        {
            // A Paused service is also accepted here, because WaitForStarted resumes it with
            // Continue instead of Start. Passing true turns on the extra wait loop.
            if (Controller.Status == ServiceControllerStatus.Stopped || Controller.Status == ServiceControllerStatus.Paused)
            {
                if (WaitForStartedDel == null)
                {
                    WaitForStartedDel = new WaitForDelegate(this.WaitForStarted);
                }
                if(useDynamicDelegate)
                    WaitForStartedDel.DynamicInvoke(new object[] { true });
                else
                    WaitForStartedDel.Invoke(true);
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool useDynamicDelegate)
        {
            // A stopped service is first started and waited on. Pause then proceeds only if that
            // start reached Running.
            if (Controller.Status == ServiceControllerStatus.Stopped)
            {
                Start(useDynamicDelegate);
                
                if (Controller.Status != ServiceControllerStatus.Running)
                    return;
            }
            
            if (Controller.Status == ServiceControllerStatus.Running)
            {
                // Sends the pause command without waiting for the Paused state.
                Controller.Pause();
            }
        }

        public string GetStatusString()
        {
            string s = "";
            // Maps each ServiceControllerStatus value to display text. Any other value yields an
            // empty string.
            switch (Controller.Status)
            {
                case ServiceControllerStatus.ContinuePending:
                    s = "Continue Pending";
                    break;
                case ServiceControllerStatus.Paused:
                    s = "Paused";
                    break;
                case ServiceControllerStatus.PausePending:
                    s = "Pause Pending";
                    break;
                case ServiceControllerStatus.Running:
                    s = "Running";
                    break;
                case ServiceControllerStatus.StartPending:
                    s = "Start Pending";
                    break;
                case ServiceControllerStatus.Stopped:
                    s = "Stopped";
                    break;
                case ServiceControllerStatus.StopPending:
                    s = "Stop Pending";
                    break;
                default:
                    s = "";
                    break;
            }

            return s;
        }

        public string GetTypeString()
        {
            string s = "";
            ServiceType type = Controller.ServiceType;
            // A type of exactly InteractiveProcess returns at once. Otherwise each set flag
            // appends its label with a trailing space, so Win32OwnProcess | InteractiveProcess
            // (0x110) gives "Interactive Win32 Own Process ".
            if (type == ServiceType.InteractiveProcess) return "Interactive Process";
            if ((type & ServiceType.InteractiveProcess) == ServiceType.InteractiveProcess) s = "Interactive ";
            if ((type & ServiceType.Adapter) == ServiceType.Adapter) s += "Adapter ";
            if ((type & ServiceType.FileSystemDriver) == ServiceType.FileSystemDriver) s += "File System Driver ";
            if ((type & ServiceType.KernelDriver) == ServiceType.KernelDriver) s += "Kernel Driver ";
            if ((type & ServiceType.RecognizerDriver) == ServiceType.RecognizerDriver) s += "Recognizer Driver ";
            if ((type & ServiceType.Win32OwnProcess) == ServiceType.Win32OwnProcess) s += "Win32 Own Process ";
            if ((type & ServiceType.Win32ShareProcess) == ServiceType.Win32ShareProcess) s += "Win32 Share Process ";

            return s;
        }

        /// <summary>
        /// Stops the service and waits up to TimeOut (10 s). If it still has not stopped, the
        /// hosting process is killed and the status is read again after 100 ms. With restart, Start
        /// is then called when the service stopped by itself or that kill has left it Stopped.
        /// </summary>
        void WaitForStopped(bool restart)
        {
            Controller.Stop();
            Controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeOut);
            // Refresh re-reads the state from the service manager before Status is tested.
            Controller.Refresh();
            if (Controller.Status != ServiceControllerStatus.Stopped)
            {
                // A driver (PID 0) has no hosting process to kill.
                if (this.AssociatedProcess != null)
                    this.AssociatedProcess.Kill();
                // Gives the system a short moment after the kill before the status is read again.
                Thread.Sleep(100);
                Controller.Refresh();
                // The restart happens only if the service is now Stopped. Otherwise no start is
                // attempted and the method just returns.
                if (Controller.Status == ServiceControllerStatus.Stopped)
                {
                    if (restart)
                    {
                        Controller.Start();
                    }
                }

            }
            else if (restart)
            {
                Controller.Start();
            }
        }

        void WaitForStarted(bool iterate)
        {
            // A paused service is resumed; only a stopped one is started.
            if (Controller.Status == ServiceControllerStatus.Paused)
                Controller.Continue();
            else
                Controller.Start();
            // Waits up to TimeOut for Running, then refreshes so the loop below reads the current
            // state.
            Controller.WaitForStatus(ServiceControllerStatus.Running, TimeOut);
            Controller.Refresh();
            if (iterate)
            {
                // Stays in the loop only while the status is StartPending, leaving on Running or
                // any other state, for at most five passes of TimeOut each.
                for (int i = 0; i < WAIT_FOR_ITERATIONS; i++)
                {
                    if (Controller.Status == ServiceControllerStatus.Running)
                        break;
                    if (Controller.Status != ServiceControllerStatus.StartPending)
                        break;
                    Thread.Sleep(TimeOut);
                }
            }
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                // Accepts another service or a string and compares their ToString values, which
                // hold the service name, with case-sensitive ordinal comparison. A service named
                // "Foo" equals "Foo" but not "foo".
                if (!(obj is DALDADEXService) && !(obj is string))
                {
                    return false;
                }
                else
                {
                    return obj.ToString().Equals(this.ToString());
                }
            }
        }

        public override int GetHashCode()
        {
            // Built from the same name as Equals, so instances that compare equal also hash alike.
            return this.ToString().GetHashCode();
        }

        public override string ToString()
        {
            // Prefers the controller's name and falls back to the stored ServiceName field when no
            // controller is set.
            if(this.Controller!=null)
                return Controller.ServiceName;
            else return ServiceName;
        }
    }
}
