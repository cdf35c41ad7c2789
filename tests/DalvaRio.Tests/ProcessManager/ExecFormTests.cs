using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Presentation.Forms;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class ExecFormTests
    {
        [Fact]
        public void Run_StartsTheCommandLine_AndKeepsItFirstOnce()
        {
            string marker = Path.Combine(Path.GetTempPath(), "dalvario-exec-" + Guid.NewGuid());
            // A quoted program goes through DALDADEXCommandLineParser.GetFileName.
            string line = "\"touch\" " + marker;
            // The line is already in the list, in second place. Run must move it to the front and
            // not add a duplicate.
            ArrayList files = new ArrayList(new object[] { "true", line });
            ExecForm form = new ExecForm();
            form.Init(files);
            form.Show();
            MainFormTests.Get<ComboBox>(form, "cbCommand").Text = line;
            MainFormTests.Get<ToolStripButton>(form, "bRun").PerformClick();

            Assert.Equal(new object[] { line, "true" }, files.ToArray());
            Assert.False(form.Visible);
            // touch runs as a separate process, so the test waits up to 5 s for the marker file.
            for (int i = 0; i < 50 && !File.Exists(marker); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(marker));
            File.Delete(marker);
        }
    }
}
