using System.Diagnostics;
using System.Threading;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Processes;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class ProcessInfoTests
    {
        [Fact]
        public void StartedAndTerminated_ReportTheProcess()
        {
            ProcessInfo info = new ProcessInfo(0.5f);
            Process sleep = null;
            ProcessEventArgs started = null, terminated = null;
            ManualResetEvent startedSeen = new ManualResetEvent(false), terminatedSeen = new ManualResetEvent(false);
            // Other processes of the machine come and go too; only the child counts.
            info.Started += delegate(object sender, ProcessEventArgs e)
            {
                if (sleep != null && e.PID == sleep.Id) { started = e; startedSeen.Set(); }
            };
            info.Terminated += delegate(object sender, ProcessEventArgs e)
            {
                if (sleep != null && e.PID == sleep.Id) { terminated = e; terminatedSeen.Set(); }
            };
            info.Start();
            try
            {
                sleep = Process.Start("sleep", "30");
                Assert.True(startedSeen.WaitOne(5000));
                Assert.Equal(sleep.Id, started.Process.ID);

                sleep.Kill();
                sleep.WaitForExit();
                Assert.True(terminatedSeen.WaitOne(5000));
                Assert.Equal("sleep", terminated.Name);
            }
            finally
            {
                info.Dispose();
            }
        }
    }
}
