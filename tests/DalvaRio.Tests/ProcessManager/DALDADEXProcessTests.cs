using System.Diagnostics;
using System.IO;
using System.Threading;
using DalvaRio.ProcessManager.Logic.Processes;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class DALDADEXProcessTests
    {
        [Fact]
        public void GetProcessByID_AndParent_OfAChild_UntilTheSecondRefreshAfterItsEnd()
        {
            Process child = Process.Start("sleep", "30");
            // Refreshes before the lookup so the child started a moment ago is found.
            DALDADEXProcess.RecreateHandle();
            DALDADEXProcess pro = DALDADEXProcess.GetProcessByID(child.Id);
            Assert.Equal("sleep", pro.ProcessName);
            Assert.Equal("sleep", Path.GetFileName(pro.CompleteProcessPath));
            // This test process started the child, so the parent is the test's own PID.
            Assert.Equal(Process.GetCurrentProcess().Id, DALDADEXProcess.GetParentProcessID(child.Id));

            child.Kill();
            child.WaitForExit();
            // An ended process is still found after RecreateHandle; the next refresh reports it.
            DALDADEXProcess.RecreateHandle();
            Assert.Same(pro, DALDADEXProcess.GetProcessByID(child.Id));
            int ended = 0;
            // Counts only this PID, because other processes on the machine may end during the same
            // refresh.
            ProcessEventHandler handler = delegate(object s, ProcessEventArgs e) { if (e.PID == child.Id) ended++; };
            DALDADEXProcess.ProcessTerminated += handler;
            DALDADEXProcess.RefreshProcesses();
            // ProcessTerminated is static, so the handler is removed to keep it from outliving the
            // test.
            DALDADEXProcess.ProcessTerminated -= handler;
            Assert.Equal(1, ended);
            // A WMI end event that comes after that refresh still finds it, until the next one.
            Assert.Same(pro, DALDADEXProcess.GetProcessByID(child.Id));
            DALDADEXProcess.RefreshProcesses();
            Assert.Null(DALDADEXProcess.GetProcessByID(child.Id));
        }

        [Fact]
        public void CompleteProcessPath_OfAProcessWithoutExecutable_IsItsName()
        {
            // The shell's child ends after a second and stays a zombie, without executable.
            ProcessStartInfo si = new ProcessStartInfo("sh", "-c \"sleep 1 & echo $!; exec sleep 30\"");
            si.UseShellExecute = false;
            si.RedirectStandardOutput = true;
            Process host = Process.Start(si);
            try
            {
                int zombie = int.Parse(host.StandardOutput.ReadLine());
                // Waits up to 5 s (50 × 100 ms) until /proc shows the child in state Z.
                for (int i = 0; i < 50 && !File.ReadAllText("/proc/" + zombie + "/stat").Contains(") Z "); i++)
                    Thread.Sleep(100);
                DALDADEXProcess pro = DALDADEXProcess.GetProcessByID(zombie);
                Assert.Equal("sleep", pro.CompleteProcessPath);
                Assert.Equal("", pro.ProcessPath);
            }
            finally
            {
                // The shell has exec'd into sleep 30. Killing it orphans the zombie, which init
                // then reaps.
                host.Kill();
            }
        }
    }
}
