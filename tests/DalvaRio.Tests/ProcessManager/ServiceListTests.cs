using System;
using System.Linq;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Presentation.Controls;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    // Registers its own service around sleep, found in PATH, and removes it afterwards.
    public class ServiceListTests : IDisposable
    {
        private const string Name = "dalvariotestlist";
        private TestServices services = new TestServices();

        public ServiceListTests()
        {
            services.Register(Name, "sleep 60");
        }

        public void Dispose()
        {
            services.Dispose();
        }

        /// <summary>
        /// Finds this test's row by service name. First throws when the list does not show the
        /// service.
        /// </summary>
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
            // Reading Handle creates the control's window handle before Init. The value itself is
            // not used.
            IntPtr handle = list.Handle;
            list.Init(new ServiceInfo());
            Assert.Equal("Stopped", Row(list).Cells["colStatus"].Value);
            // Only this service's row is selected, so the toolbar actions act on it.
            ProcessListTests.Grid(list).ClearSelection();
            Row(list).Selected = true;
            ProcessesEventArgs shown = null;
            list.ShowProcesses += delegate(object s, ProcessesEventArgs e) { shown = e; };
            try
            {
                Act(list, "Start", "Running");
                int pid = (int)Row(list).Cells["colPID"].Value;
                Assert.Equal(TestServices.Pid(Name), pid);

                ProcessListTests.Click(list, "Show process");
                // The handler runs during the click, so shown is already set here.
                Assert.Equal(pid, ((DALDADEXProcess)shown.Processes[0]).ID);

                Act(list, "Pause", "Paused");
                Act(list, "Stop", "Stopped");
                // A stopped service shows PID 0. Restart then runs a new process with another PID.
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
