using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Logic.Services;
using Microsoft.Win32;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    /// <summary>
    /// Services that a test registers (lower-case names: Mono's registry keeps key names in lower
    /// case); Dispose removes their keys, processes and pid files.
    /// </summary>
    internal class TestServices : IDisposable
    {
        private const string Key = "SYSTEM\\CurrentControlSet\\Services\\";
        private ArrayList names = new ArrayList();

        public DALDADEXService Register(string name, string imagePath)
        {
            RegistryKey k = Registry.LocalMachine.CreateSubKey(Key + name);
            // Type 16 is a service in its own process. Start 3 is manual start, which the
            // StartMode assertion expects.
            k.SetValue("Type", 16, RegistryValueKind.DWord);
            k.SetValue("Start", 3, RegistryValueKind.DWord);
            k.SetValue("ImagePath", imagePath);
            k.SetValue("DisplayName", "Test " + name);
            k.SetValue("Description", "Sleeps for the tests");
            k.Close();
            names.Add(name);
            // This ServiceInfo is read after the key is written, so the new service is in its
            // list.
            ServiceInfo si = new ServiceInfo();
            si.Refresh();
            return (DALDADEXService)si.Services[si.Services.IndexOf(name)];
        }

        public static string PidFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "dalvario-services", name + ".pid");
        }

        public static int Pid(string name)
        {
            // Throws when the pid file is missing or does not hold a number.
            return int.Parse(File.ReadAllText(PidFile(name)));
        }

        /// <summary>
        /// The process state letter from /proc, or '-' when the process is gone (an ended one may
        /// still be a zombie, Z, until Mono reaps it).
        /// </summary>
        public static char State(int pid)
        {
            try
            {
                string stat = File.ReadAllText("/proc/" + pid + "/stat");
                // The fields follow the command name in parentheses, and that name may itself hold
                // spaces or ')'. So the last ')' is used: in "7 (a) b) S 1" the state is the S.
                return stat[stat.LastIndexOf(')') + 2];
            }
            catch (IOException)
            {
                return '-';
            }
        }

        public void Dispose()
        {
            foreach (string name in names)
            {
                ServiceController sc = new ServiceController(name);
                // ServiceController.Stop throws on a stopped service, hence the check. The key and
                // the pid file are removed after it.
                if (sc.Status != ServiceControllerStatus.Stopped)
                    sc.Stop();
                Registry.LocalMachine.DeleteSubKeyTree(Key + name);
                File.Delete(PidFile(name));
            }
        }
    }

    public class ServiceTests : IDisposable
    {
        private TestServices services = new TestServices();

        public void Dispose()
        {
            services.Dispose();
        }

        [Fact]
        public void ServiceInfo_Refresh_ListsServiceAndLinksStartedProcess()
        {
            DALDADEXService ser = services.Register("dalvariotestinfo", "\"/bin/sleep\" 60");
            Assert.Equal("Test dalvariotestinfo", ser.Name);
            Assert.Equal("Sleeps for the tests", ser.Description);
            Assert.Equal(ServiceStartMode.Manual, ser.StartMode);
            // The image path comes back verbatim, quotes included.
            Assert.Equal("\"/bin/sleep\" 60", ser.Path);
            Assert.Equal(0, ser.PID);

            ser.Controller.Start();
            // Start must have written the pid file by the time it returns.
            int pid = TestServices.Pid("dalvariotestinfo");
            ServiceInfo si = new ServiceInfo();
            si.Refresh();
            ArrayList found = si.GetServicesByPID(pid);
            Assert.Single(found);
            Assert.Equal("dalvariotestinfo", ((DALDADEXService)found[0]).ServiceName);
            Assert.Equal("Test dalvariotestinfo", si.GetServiceName(pid));
            Assert.True(si.Contain(pid));
        }

        /// <summary>
        /// Pausing a stopped service starts it first: what is paused is then the service's own
        /// program. Start resumes it in the same process; Restart of a running one starts a new one.
        /// </summary>
        [Fact]
        public void DALDADEXService_PauseFromStopped_StartResumes_RestartOfRunning()
        {
            DALDADEXService ser = services.Register("dalvariotestctl", "/bin/sleep 60");
            ser.Pause(false);
            ser.Controller.WaitForStatus(ServiceControllerStatus.Paused, TimeSpan.FromSeconds(5));
            int pid = TestServices.Pid("dalvariotestctl");
            Assert.Equal('T', TestServices.State(pid));
            // cmdline separates arguments with NUL, so this proves the first argument is exactly
            // /bin/sleep.
            Assert.StartsWith("/bin/sleep\0", File.ReadAllText("/proc/" + pid + "/cmdline"));

            ser.Start(false);
            Assert.Equal("Running", ser.GetStatusString());
            // State letters R, S and D are running, sleeping and disk wait. Any of them means the
            // service resumed in the same process.
            Assert.Contains(TestServices.State(pid), "RSD");

            ser.Restart(false);
            ser.Controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
            Assert.NotEqual(pid, TestServices.Pid("dalvariotestctl"));
            Assert.Contains(TestServices.State(TestServices.Pid("dalvariotestctl")), "RSD");
        }

        [Fact]
        public void DALDADEXService_StartOfAMissingProgram_FailsAsOnWindows()
        {
            DALDADEXService ser = services.Register("dalvariotestbad", "/no/such/program");
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => ser.Start(false));
            // Error code 2 is the Win32 file-not-found code. The service stays stopped after the
            // failure.
            Assert.Equal("Cannot start service dalvariotestbad on computer '.'.", e.Message);
            Assert.Equal(2, ((Win32Exception)e.InnerException).NativeErrorCode);
            Assert.Equal("Stopped", ser.GetStatusString());
        }

        [Fact]
        public void Profil_ApplyToService_StopsExcludedServiceAndRestoreStartsIt()
        {
            DALDADEXService ser = services.Register("dalvariotestprofil", "/bin/sleep 60");
            ser.Start(false);
            int pid = TestServices.Pid("dalvariotestprofil");
            Profil profil = new Profil();
            ExcludedService es = new ExcludedService();
            es.ServiceName = "dalvariotestprofil";
            profil.ExcludedServices.Add(es);

            profil.ApplyToService(ser, false);
            Assert.Equal(ServiceControllerStatus.Stopped, ser.Controller.Status);
            // Z or '-' means the old process has ended, whether or not it has been reaped.
            Assert.Contains(TestServices.State(pid), "Z-");

            profil.RestoreServicesState(new ArrayList(new object[] { ser }), false);
            Assert.Equal(ServiceControllerStatus.Running, ser.Controller.Status);
            Assert.Contains(TestServices.State(TestServices.Pid("dalvariotestprofil")), "RSD");
        }
    }
}
