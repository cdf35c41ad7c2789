using System;
using System.Collections;
using System.IO;
using System.ServiceProcess;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Logic.Services;
using Microsoft.Win32;
using Xunit;

namespace DalvaRio.Tests
{
    /// <summary>
    /// Each test registers its own service around sleep (lower-case names: Mono's registry keeps
    /// key names in lower case) and removes the key, its process and its pid file afterwards.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private const string Key = "SYSTEM\\CurrentControlSet\\Services\\";
        private ArrayList names = new ArrayList();

        private DALDADEXService Register(string name, string imagePath)
        {
            RegistryKey k = Registry.LocalMachine.CreateSubKey(Key + name);
            k.SetValue("Type", 16, RegistryValueKind.DWord);
            k.SetValue("Start", 3, RegistryValueKind.DWord);
            k.SetValue("ImagePath", imagePath);
            k.SetValue("DisplayName", "Test " + name);
            k.SetValue("Description", "Sleeps for the tests");
            k.Close();
            names.Add(name);
            ServiceInfo si = new ServiceInfo();
            si.Refresh();
            return (DALDADEXService)si.Services[si.Services.IndexOf(name)];
        }

        private static string PidFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "dalvario-services", name + ".pid");
        }

        private static int Pid(string name)
        {
            return int.Parse(File.ReadAllText(PidFile(name)));
        }

        /// <summary>
        /// The process state letter from /proc, or '-' when the process is gone (an ended one may
        /// still be a zombie, Z, until Mono reaps it).
        /// </summary>
        private static char State(int pid)
        {
            try
            {
                string stat = File.ReadAllText("/proc/" + pid + "/stat");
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
                if (sc.Status != ServiceControllerStatus.Stopped)
                    sc.Stop();
                Registry.LocalMachine.DeleteSubKeyTree(Key + name);
                File.Delete(PidFile(name));
            }
        }

        [Fact]
        public void ServiceInfo_Refresh_ListsServiceAndLinksStartedProcess()
        {
            DALDADEXService ser = Register("dalvariotestinfo", "\"/bin/sleep\" 60");
            Assert.Equal("Test dalvariotestinfo", ser.Name);
            Assert.Equal("Sleeps for the tests", ser.Description);
            Assert.Equal(ServiceStartMode.Manual, ser.StartMode);
            Assert.Equal("\"/bin/sleep\" 60", ser.Path);
            Assert.Equal(0, ser.PID);

            ser.Controller.Start();
            int pid = Pid("dalvariotestinfo");
            ServiceInfo si = new ServiceInfo();
            si.Refresh();
            ArrayList found = si.GetServicesByPID(pid);
            Assert.Single(found);
            Assert.Equal("dalvariotestinfo", ((DALDADEXService)found[0]).ServiceName);
            Assert.Equal("Test dalvariotestinfo", si.GetServiceName(pid));
            Assert.True(si.Contain(pid));
        }

        [Fact]
        public void DALDADEXService_StartPauseStopRestart_DriveTheProcess()
        {
            DALDADEXService ser = Register("dalvariotestctl", "/bin/sleep 60");
            Assert.Equal("Win32 Own Process ", ser.GetTypeString());

            ser.Start(false);
            int pid = Pid("dalvariotestctl");
            Assert.Equal("Running", ser.GetStatusString());
            Assert.Contains(State(pid), "RSD");

            ser.Pause(false);
            ser.Controller.WaitForStatus(ServiceControllerStatus.Paused, TimeSpan.FromSeconds(5));
            Assert.Equal("Paused", ser.GetStatusString());
            Assert.Equal('T', State(pid));

            // Start resumes a paused service in the same process.
            ser.Start(false);
            Assert.Equal("Running", ser.GetStatusString());
            Assert.Contains(State(pid), "RSD");
            ser.Pause(false);

            ser.Stop(false);
            Assert.Equal("Stopped", ser.GetStatusString());
            Assert.Contains(State(pid), "Z-");

            ser.Restart(false);
            ser.Controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
            Assert.Equal("Running", ser.GetStatusString());
            Assert.Contains(State(Pid("dalvariotestctl")), "RSD");

            // From Running, Restart stops the process and starts a new one.
            int first = Pid("dalvariotestctl");
            ser.Restart(false);
            ser.Controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
            Assert.NotEqual(first, Pid("dalvariotestctl"));
            Assert.Contains(State(Pid("dalvariotestctl")), "RSD");
        }

        [Fact]
        public void Profil_ApplyToService_StopsExcludedServiceAndRestoreStartsIt()
        {
            DALDADEXService ser = Register("dalvariotestprofil", "/bin/sleep 60");
            ser.Start(false);
            int pid = Pid("dalvariotestprofil");
            Profil profil = new Profil();
            ExcludedService es = new ExcludedService();
            es.ServiceName = "dalvariotestprofil";
            profil.ExcludedServices.Add(es);

            profil.ApplyToService(ser, false);
            Assert.Equal(ServiceControllerStatus.Stopped, ser.Controller.Status);
            Assert.Contains(State(pid), "Z-");

            profil.RestoreServicesState(new ArrayList(new object[] { ser }), false);
            Assert.Equal(ServiceControllerStatus.Running, ser.Controller.Status);
            Assert.Contains(State(Pid("dalvariotestprofil")), "RSD");
        }
    }
}
