using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Presentation.Controls;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class ProcessListTests
    {
        internal static DataGridView Grid(Control c)
        {
            // Only direct children are searched, and the first grid found is used.
            return c.Controls.OfType<DataGridView>().First();
        }

        internal static void Click(Control c, string text)
        {
            // Finds a toolbar item by its visible text, so renaming a label breaks every test that
            // clicks it.
            c.Controls.OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
        }

        // Runs the control's messages (the re-posted events) until the condition holds.
        internal static bool Pump(Func<bool> condition, int ms)
        {
            // Gives up and returns false after ms milliseconds. The 50 ms sleep keeps the loop
            // from spinning.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Calls answer with the first modal form that opens, from a timer of this thread.
        /// </summary>
        internal static System.Windows.Forms.Timer AnswerModal(Action<Form> answer)
        {
            // ShowDialog blocks the test's thread, but this timer's Tick still runs inside the
            // modal loop. It polls every 100 ms.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (modal == null)
                    return;
                // Stopped before answering so the same answer is never given to a second dialog.
                timer.Stop();
                answer(modal);
            };
            timer.Start();
            return timer;
        }

        private static DataGridViewRow Row(ProcessList list, int pid)
        {
            // Returns null once the process's row is gone.
            return Grid(list).Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (int)r.Cells["colPID"].Value == pid);
        }

        /// <summary>
        /// The sleep's parent exits at once, so once killed it stays a zombie until PID 1 reaps it:
        /// its end is still reported, with its name.
        /// </summary>
        [Fact]
        public void ShowsAStartedProcessUntilItEnds_AndRaisesStartedAndEnded()
        {
            ProcessInfo info = new ProcessInfo(0.5f);
            ProcessList list = new ProcessList();
            // Creates the window so the events re-posted from the process watcher have somewhere
            // to go.
            IntPtr handle = list.Handle;
            int pid = 0;
            ProcessEventArgs started = null, ended = null;
            // pid stays 0 until the shell reports it, so events for other processes before then
            // are ignored.
            list.ProcessStarted += delegate(object s, ProcessEventArgs e) { if (pid != 0 && e.Process.ID == pid) started = e; };
            list.ProcessEnded += delegate(object s, ProcessEventArgs e) { if (pid != 0 && e.PID == pid) ended = e; };
            list.Init(info, new KnownProcessList(), new ServiceInfo());
            info.Start();
            try
            {
                // sh prints the PID of its background sleep and exits. The sleep's output goes to
                // /dev/null so it does not write to the test's pipe.
                ProcessStartInfo psi = new ProcessStartInfo("sh", "-c \"sleep 300 >/dev/null 2>&1 & echo $!\"");
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                pid = int.Parse(Process.Start(psi).StandardOutput.ReadLine());
                Assert.True(Pump(() => started != null && Row(list, pid) != null, 5000));

                Process.GetProcessById(pid).Kill();
                Assert.True(Pump(() => ended != null && Row(list, pid) == null, 5000));
                Assert.Equal("sleep", ended.Name);
                Assert.Equal(pid, ended.Process.ID);
            }
            finally
            {
                info.Dispose();
                list.Dispose();
            }
        }

        [Fact]
        public void Resume_PicksUpWhatTheEventsMissed()
        {
            ProcessList list = new ProcessList();
            list.Init(new ProcessInfo(), new KnownProcessList(), new ServiceInfo());
            // Paused, so the process started next can only appear through Resume's reload.
            list.Pause();
            Process sleep = Process.Start("sleep", "300");
            list.Resume();
            Assert.NotNull(Row(list, sleep.Id));
            sleep.Kill();
            sleep.WaitForExit();
            // A second Resume after the end must drop the row, although no end event was handled.
            list.Resume();
            Assert.Null(Row(list, sleep.Id));
            list.Dispose();
        }

        [Fact]
        public void KnownAndUnknown_ChangeTheListAndTheRowColour()
        {
            KnownProcessList known = new KnownProcessList();
            ProcessList list = new ProcessList();
            list.Init(new ProcessInfo(), known, new ServiceInfo());
            Process sleep = Process.Start("sleep", "300");
            try
            {
                list.Resume();
                DALDADEXProcess pro = DALDADEXProcess.GetProcessByID(sleep.Id);
                // Known and Unknown act on the selection, which is set here by process object.
                list.SetSelectedProcesses(new ArrayList { pro });
                Assert.Equal(new[] { sleep.Id }, Grid(list).SelectedRows.Cast<DataGridViewRow>().Select(r => (int)r.Cells["colPID"].Value));
                Click(list, "Known");
                Assert.True(known.IsSafe(pro));
                Assert.Equal(Config.KnownProcessColor, Row(list, sleep.Id).DefaultCellStyle.ForeColor);

                Click(list, "Unknown");
                Assert.False(known.IsSafe(pro));
                Assert.Equal(Config.UnknownProcessColor, Row(list, sleep.Id).DefaultCellStyle.ForeColor);
            }
            finally
            {
                sleep.Kill();
                list.Dispose();
            }
        }

        /// <summary>
        /// Kill ends the processes named in its confirmation, though the selection changes (as a
        /// refresh may change it) while the confirmation is open.
        /// </summary>
        [Fact]
        public void Kill_EndsTheConfirmedProcesses()
        {
            ProcessList list = new ProcessList();
            list.Init(new ProcessInfo(), new KnownProcessList(), new ServiceInfo());
            Process named = Process.Start("sleep", "300"), other = Process.Start("sleep", "300");
            // While the confirmation is open, the selection is switched to other. Answering Yes
            // must still kill only named.
            System.Windows.Forms.Timer answer = AnswerModal(box =>
            {
                list.SetSelectedProcesses(new ArrayList { DALDADEXProcess.GetProcessByID(other.Id) });
                box.DialogResult = DialogResult.Yes;
            });
            try
            {
                list.Resume();
                list.SetSelectedProcesses(new ArrayList { DALDADEXProcess.GetProcessByID(named.Id) });
                Click(list, "Kill");
                Assert.True(named.WaitForExit(5000));
                // other was selected by then, so it must still be running.
                Assert.False(other.HasExited);
            }
            finally
            {
                answer.Dispose();
                foreach (Process p in new[] { named, other })
                    if (!p.HasExited) p.Kill();
                list.Dispose();
            }
        }

        /// <summary>
        /// What ConfigIO saves is the grid's current order. (Mono's DataGridView neither lets users
        /// drag columns nor shifts the others when DisplayIndex is set: applying is .NET only.)
        /// </summary>
        [Fact]
        public void ColumnOrder_SavesTheGridsCurrentOrder()
        {
            ProcessList list = new ProcessList();
            // A null ColumnOrder must be accepted before a real one is set.
            list.ColumnOrder = null;
            GridColumnOrder order = new GridColumnOrder("Processes");
            list.ColumnOrder = order;
            // Moved in code, since Mono does not let users drag columns. The expected string is
            // each column's DisplayIndex followed by ';', for example "0;2;1;".
            Grid(list).Columns["colPath"].DisplayIndex = 1;
            Assert.Equal(string.Concat(Grid(list).Columns.Cast<DataGridViewColumn>().Select(c => c.DisplayIndex + ";")),
                order.ToXml().GetAttribute("indexes"));
        }
    }
}
