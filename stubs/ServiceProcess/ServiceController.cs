// Stand-in for the Windows service control manager (System.ServiceProcess.ServiceController).
// As on Windows, a service is the registry key HKLM\SYSTEM\CurrentControlSet\Services\<name>
// (Type, Start, ImagePath, DisplayName, Description). Start runs ImagePath as a real process in
// its own session and writes its process id to <temp>/dalvario-services/<name>.pid, where later
// runs find it; the state comes from the advapi32 stand-in (QueryServiceStatusEx), as on Windows.
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        private const string ServicesKey = "SYSTEM\\CurrentControlSet\\Services";

        private string name;
        private ServiceControllerStatus status;
        /// <summary>
        /// As on Windows, Status is read once and kept until Refresh.
        /// </summary>
        private bool statusGenerated;
        private SafeHandle serviceHandle;

        [DllImport("libc")]
        private static extern int kill(int pid, int sig);

        [DllImport("libc")]
        private static extern int access(string path, int mode);

        /// <summary>
        /// Fills SERVICE_STATUS_PROCESS: nine ints, the state second and the process id eighth.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern bool QueryServiceStatusEx(IntPtr hService, int InfoLevel, [In, Out] int[] buffer, int cbBufSize, out int pcbBytesNeeded);

        public ServiceController(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// One controller for each registered service of a Win32 type (own or shared process).
        /// </summary>
        public static ServiceController[] GetServices()
        {
            ArrayList list = new ArrayList();
            RegistryKey k = Registry.LocalMachine.OpenSubKey(ServicesKey);
            if (k != null)
            {
                foreach (string n in k.GetSubKeyNames())
                {
                    ServiceController sc = new ServiceController(n);
                    if ((sc.ServiceType & (ServiceType.Win32OwnProcess | ServiceType.Win32ShareProcess)) != 0)
                        list.Add(sc);
                }
                k.Close();
            }
            return (ServiceController[])list.ToArray(typeof(ServiceController));
        }

        public string ServiceName
        {
            get { return name; }
        }

        public string DisplayName
        {
            get
            {
                string s = GetValue("DisplayName", "").ToString();
                return s == "" ? name : s;
            }
        }

        public ServiceType ServiceType
        {
            get { return (ServiceType)(int)GetValue("Type", 0); }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (!statusGenerated)
                {
                    bool paused;
                    status = GetProcessId(out paused) == 0 ? ServiceControllerStatus.Stopped :
                        paused ? ServiceControllerStatus.Paused : ServiceControllerStatus.Running;
                    statusGenerated = true;
                }
                return status;
            }
        }

        /// <summary>
        /// Pointer to the NUL-terminated UTF-8 path of the pid file, which the advapi32 stand-in
        /// reads. Kept for the controller's lifetime.
        /// </summary>
        public SafeHandle ServiceHandle
        {
            get
            {
                if (serviceHandle == null)
                    serviceHandle = new PidFileHandle(PidFile);
                return serviceHandle;
            }
        }

        public void Refresh()
        {
            statusGenerated = false;
        }

        /// <summary>
        /// Runs ImagePath (program, quoted when it holds spaces, then its arguments) through sh,
        /// which execs setsid, which execs the program, so the recorded id stays the program's and
        /// it outlives this process (Mono reaps it if it ends first). Like a Windows service it has
        /// no console: its standard streams go to /dev/null, so it holds no pipe of the caller's.
        /// Disabled (Start 4) and running services cannot start, nor can a program that is no
        /// executable file (ERROR_FILE_NOT_FOUND when it is missing, as on Windows). Start returns
        /// once the program itself runs, and fails when it ends before that.
        /// </summary>
        public void Start()
        {
            bool paused;
            if ((int)GetValue("Start", 3) == 4 || GetProcessId(out paused) != 0)
                throw CannotStart(null);
            string imagePath = GetValue("ImagePath", "").ToString().Trim();
            string program = imagePath.StartsWith("\"") ? imagePath.Substring(1).Split('"')[0] : imagePath.Split(' ')[0];
            if (!program.Contains("/"))
                program = Environment.GetEnvironmentVariable("PATH").Split(':').Select(d => Path.Combine(d, program))
                    .FirstOrDefault(f => access(f, 1) == 0) ?? program;
            if (access(program, 1) != 0 || Directory.Exists(program))
                throw CannotStart(new Win32Exception(File.Exists(program) ? 193 : 2));
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh",
                "-c \"exec setsid \\\"$0\\\" \\\"$@\\\" </dev/null >/dev/null 2>&1\" " + imagePath);
            psi.UseShellExecute = false;
            Process p = Process.Start(psi);
            // The command line is this process's until the child execs sh, then sh's, setsid's and
            // the program's; it reads empty while one of them execs the next, and once it ended.
            string cmdline, own = ReadCmdline(Process.GetCurrentProcess().Id);
            while ((cmdline = ReadCmdline(p.Id)) == own || cmdline == "" || cmdline.StartsWith("/bin/sh\0-c\0exec setsid ") || cmdline.StartsWith("setsid\0"))
            {
                if (p.HasExited)
                    throw CannotStart(new Win32Exception(1067));
                Thread.Sleep(10);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(PidFile));
            File.WriteAllText(PidFile, p.Id.ToString());
        }

        /// <summary>
        /// SIGTERM, followed by SIGCONT so that a paused process gets it too.
        /// </summary>
        public void Stop()
        {
            kill(Signal(15, "stop"), 18);
        }

        public void Pause()
        {
            Signal(19, "pause");
        }

        public void Continue()
        {
            Signal(18, "resume");
        }

        /// <summary>
        /// Reads the status again every 250 ms until it is the wanted one.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            Refresh();
            while (Status != desiredStatus)
            {
                if (DateTime.Now >= end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
                Refresh();
            }
        }

        private string PidFile
        {
            get { return Path.Combine(Path.GetTempPath(), "dalvario-services", name + ".pid"); }
        }

        private object GetValue(string value, object defaultValue)
        {
            RegistryKey k = Registry.LocalMachine.OpenSubKey(ServicesKey + "\\" + name);
            if (k == null)
                throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            object o = k.GetValue(value, defaultValue);
            k.Close();
            return o;
        }

        /// <summary>
        /// The process id (0 when stopped, zombies included) and whether it is paused, as the
        /// advapi32 stand-in's QueryServiceStatusEx reads them from the pid file and /proc.
        /// </summary>
        private int GetProcessId(out bool paused)
        {
            int[] ssp = new int[9];
            int needed;
            QueryServiceStatusEx(ServiceHandle.DangerousGetHandle(), 0, ssp, ssp.Length * 4, out needed);
            paused = ssp[1] == (int)ServiceControllerStatus.Paused;
            return ssp[7];
        }

        private InvalidOperationException CannotStart(Exception inner)
        {
            return new InvalidOperationException("Cannot start service " + name + " on computer '.'.", inner);
        }

        private static string ReadCmdline(int pid)
        {
            try
            {
                return File.ReadAllText("/proc/" + pid + "/cmdline");
            }
            catch (IOException)
            {
                return "";
            }
        }

        private int Signal(int signal, string verb)
        {
            bool paused;
            int pid = GetProcessId(out paused);
            if (pid == 0)
                throw new InvalidOperationException("Cannot " + verb + " " + name + " service on computer '.'.");
            kill(pid, signal);
            return pid;
        }

        private class PidFileHandle : SafeHandle
        {
            public PidFileHandle(string path) : base(IntPtr.Zero, true)
            {
                byte[] b = Encoding.UTF8.GetBytes(path + "\0");
                SetHandle(Marshal.AllocHGlobal(b.Length));
                Marshal.Copy(b, 0, handle, b.Length);
            }

            public override bool IsInvalid
            {
                get { return handle == IntPtr.Zero; }
            }

            protected override bool ReleaseHandle()
            {
                Marshal.FreeHGlobal(handle);
                return true;
            }
        }
    }
}
