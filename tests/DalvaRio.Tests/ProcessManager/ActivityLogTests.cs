using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Presentation.Controls;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class ActivityLogTests
    {
        private static ActivityLog Open(ProcessInfo info)
        {
            ServiceInfo si = new ServiceInfo();
            ActivityLog log = new ActivityLog();
            // Reading Handle creates the control's window. The events re-posted to the UI thread
            // need that window to arrive.
            IntPtr handle = log.Handle;
            log.Init(info, new ProfilManager(si), si);
            return log;
        }

        private static bool Logged(ActivityLog log, string e, int pid)
        {
            // Column 0 holds the event text and column 3 the PID. The is int check skips rows
            // whose PID cell holds no number.
            return ProcessListTests.Grid(log).Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells[0].Value == e && r.Cells[3].Value is int && (int)r.Cells[3].Value == pid);
        }

        [Fact]
        public void Activated_LogsProcessStartsAndEnds()
        {
            // Uses a refresh rate of 0.5, the same as ProcessListTests, so starts and ends show up
            // well within the 5000 ms waits.
            ProcessInfo info = new ProcessInfo(0.5f);
            ActivityLog log = Open(info);
            info.Start();
            Process sleep = null;
            try
            {
                // Activated before the process starts, because the log only records events while
                // it is active.
                ProcessListTests.Click(log, "Activate");
                sleep = Process.Start("sleep", "300");
                Assert.True(ProcessListTests.Pump(() => Logged(log, "New process", sleep.Id), 5000));
                sleep.Kill();
                Assert.True(ProcessListTests.Pump(() => Logged(log, "Process end", sleep.Id), 5000));
            }
            finally
            {
                // A failed assert could leave the 300 s sleep running, so it is killed here.
                if (sleep != null && !sleep.HasExited) sleep.Kill();
                info.Dispose();
                log.Dispose();
            }
        }

        /// <summary>
        /// Prints to a file through the first installed printer (tests/run.sh adds one to cupsd);
        /// Ghostscript reads the text back from the PostScript.
        /// </summary>
        [Fact]
        public void Print_PutsTheLogsTextOnThePage()
        {
            ActivityLog log = Open(new ProcessInfo());
            string file = Path.Combine(Path.GetTempPath(), "dalvario-log-" + Guid.NewGuid() + ".ps");
            // Print blocks in the dialog until it closes, so this UI-thread timer fills in the
            // private PrintDialog "pd" and presses OK.
            Timer answer = ProcessListTests.AnswerModal(dialog =>
            {
                PrintDialog pd = MainFormTests.Get<PrintDialog>(log, "pd");
                pd.PrinterSettings.PrintToFile = true;
                pd.PrinterSettings.PrintFileName = file;
                dialog.DialogResult = DialogResult.OK;
            });
            try
            {
                ProcessListTests.Click(log, "Activate");
                // Stopping the log adds the "Log stopped on" line that must appear on the page.
                ProcessListTests.Click(log, "Desactivate");
                ProcessListTests.Click(log, "Print...");
                // The txtwrite device writes the text found in the PostScript to standard output.
                ProcessStartInfo gs = new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=txtwrite -sOutputFile=- " + file);
                gs.UseShellExecute = false;
                gs.RedirectStandardOutput = true;
                string text = Process.Start(gs).StandardOutput.ReadToEnd();
                Assert.Contains("Process Log on " + Environment.MachineName, text);
                Assert.Contains("Log stopped on", text);
            }
            finally
            {
                // Disposed so the timer cannot answer a modal dialog opened by a later test.
                answer.Dispose();
                log.Dispose();
                File.Delete(file);
            }
        }
    }
}
