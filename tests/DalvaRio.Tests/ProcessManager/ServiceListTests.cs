using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Presentation.Controls;
using Microsoft.Win32;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    // Registers its own service around sleep and removes it, its process and its pid file.
    public class ServiceListTests : IDisposable
    {
        private const string Name = "dalvariotestlist";
        private const string Key = "SYSTEM\\CurrentControlSet\\Services\\" + Name;
        private static readonly string PidFile = Path.Combine(Path.GetTempPath(), "dalvario-services", Name + ".pid");

        public ServiceListTests()
        {
            RegistryKey k = Registry.LocalMachine.CreateSubKey(Key);
            k.SetValue("Type", 16, RegistryValueKind.DWord);
            k.SetValue("Start", 3, RegistryValueKind.DWord);
            k.SetValue("ImagePath", "/bin/sleep 60");
            k.Close();
        }

        public void Dispose()
        {
            ServiceController sc = new ServiceController(Name);
            if (sc.Status != ServiceControllerStatus.Stopped)
                sc.Stop();
            Registry.LocalMachine.DeleteSubKeyTree(Key);
            File.Delete(PidFile);
        }

        private static DataGridViewRow Row(ServiceList list)
        {
            return ProcessListTests.Grid(list).Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["colServiceName"].Value == Name);
        }

        /// <summary>
        /// Runs an action of the toolbar and waits for the row to show the status.
        /// </summary>
        private static void Act(ServiceList list, string action, string status)
        {
            ProcessListTests.Click(list, action);
            Assert.True(ProcessListTests.Pump(() => (string)Row(list).Cells["colStatus"].Value == status, 15000), action);
        }

        [Fact]
        public void ActionsChangeStatusAndPid_AndShowProcessRaisesTheProcess()
        {
            ServiceList list = new ServiceList();
            IntPtr handle = list.Handle;
            list.Init(new ServiceInfo());
            Assert.Equal("Stopped", Row(list).Cells["colStatus"].Value);
            ProcessListTests.Grid(list).ClearSelection();
            Row(list).Selected = true;
            ProcessesEventArgs shown = null;
            list.ShowProcesses += delegate(object s, ProcessesEventArgs e) { shown = e; };
            try
            {
                Act(list, "Start", "Running");
                int pid = (int)Row(list).Cells["colPID"].Value;
                Assert.Equal(int.Parse(File.ReadAllText(PidFile)), pid);

                ProcessListTests.Click(list, "Show process");
                Assert.Equal(pid, ((DALDADEXProcess)shown.Processes[0]).ID);

                Act(list, "Pause", "Paused");
                Act(list, "Stop", "Stopped");
                Assert.Equal(0, Row(list).Cells["colPID"].Value);
                Act(list, "Restart", "Running");
                Assert.NotEqual(pid, Row(list).Cells["colPID"].Value);
            }
            finally
            {
                list.Dispose();
            }
        }
    }
}
