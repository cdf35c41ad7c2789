using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Presentation.Controls;
using DalvaRio.ProcessManager.Presentation.Forms;
using DalvaRio.ProcessManager.Presentation.Forms.Notification;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class NotificationTests
    {
        [Fact]
        public void NewUnknownProcess_IsNotified_ItsLabelSelectsIt_AndItCloses()
        {
            // Running before the form opens, this one gives the folder that marks sleep as known.
            Process first = Process.Start("sleep", "30"), known = null, unknown = null;
            string home;
            MainForm form = MainFormTests.Open(out home);
            try
            {
                Config cfg = MainFormTests.Get<Config>(form, "Config");
                // DontShowKnown suppresses notes for known processes. A show time of 2 lets the
                // note close itself within the 5000 ms wait below.
                cfg.NotificationEnabled = cfg.NotificationDontShowKnown = true;
                cfg.NotificationShowTime = 2;
                // Marks sleep in first's folder as known, so the second sleep started later raises
                // no note.
                cfg.KnownProcesses.Add(new DALDADEXProcess(first));
                // Contains and IndexOf find a note by its PID, so the note forms compare equal to
                // their process's ID.
                ArrayList notes = MainFormTests.Get<ArrayList>(form, "NotifyForms");

                known = Process.Start("sleep", "31");
                unknown = Process.Start("tail", "-f /dev/null");
                // tail has no known entry, so it must be notified.
                Assert.True(ProcessListTests.Pump(() => notes.Contains(unknown.Id), 10000));
                Assert.False(notes.Contains(known.Id));

                ProcessNotificationForm note = (ProcessNotificationForm)notes[notes.IndexOf(unknown.Id)];
                LinkLabel link = MainFormTests.Get<LinkLabel>(note, "lnkShow");
                // OnLinkClicked is protected. Calling it stands in for a click on the note's link.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                DataGridView grid = MainFormTests.Get<DataGridView>(MainFormTests.Get<ProcessList>(form, "ProcessList"), "grid");
                // Cells[2] of the process grid holds the PID.
                Assert.True(ProcessListTests.Pump(() => grid.SelectedRows.Count == 1 && (int)grid.SelectedRows[0].Cells[2].Value == unknown.Id, 5000));

                // The note removes itself from NotifyForms and is disposed once its show time
                // ends.
                Assert.True(ProcessListTests.Pump(() => !notes.Contains(unknown.Id), 5000));
                Assert.True(note.IsDisposed);
            }
            finally
            {
                foreach (Process p in new Process[] { first, known, unknown })
                    if (p != null && !p.HasExited) p.Kill();
                MainFormTests.Close(form);
                System.IO.Directory.Delete(home, true);
            }
        }
    }
}
