using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Presentation.Controls;
using DalvaRio.ProcessManager.Presentation.Forms;
using Microsoft.Win32;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class SettingsTests
    {
        /// <summary>
        /// Start with Windows is a value named after the window title under this Run key. Replacing
        /// Task Manager is a Debugger value under the taskmgr.exe image options key.
        /// </summary>
        const string RUN = @"Software\Microsoft\Windows\CurrentVersion\Run";
        const string TASKMGR = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options\taskmgr.exe";

        /// <summary>
        /// Returns null when either the key or the value is missing.
        /// </summary>
        static object Value(RegistryKey root, string key, string name)
        {
            using (RegistryKey k = root.OpenSubKey(key))
                return k == null ? null : k.GetValue(name);
        }

        [Fact]
        public void Apply_WritesConfigAndRegistry_AndChangesTheRefreshRate()
        {
            string home;
            MainForm form = MainFormTests.Open(out home);
            try
            {
                Config cfg = MainFormTests.Get<Config>(form, "Config");
                Settings settings = MainFormTests.Get<Settings>(form, "Settings");
                // These are set before the settings open, so the controls must show them.
                cfg.IntervalRate = 0;
                cfg.SilentStart = true;
                cfg.NotificationShowTime = 7;
                MainFormTests.Click(form, "bSettings");
                ComboBox rate = MainFormTests.Get<ComboBox>(settings, "cbIntervalRate");
                Assert.Equal(0, rate.SelectedIndex);
                Assert.Equal(7, MainFormTests.Get<NumericUpDown>(settings, "numShowTime").Value);

                bool applied = false;
                settings.ConfigApplied += delegate { applied = true; };
                ToolStripItem apply = MainFormTests.Get<ToolStripItem>(settings, "bApply");
                CheckBox startWithWindows = MainFormTests.Get<CheckBox>(settings, "chkStartWithWindows");
                CheckBox replaceTaskMgr = MainFormTests.Get<CheckBox>(settings, "chkReplaceTaskMgr");
                // Index 2 gives an IntervalRate of 2 and a ProcessRefreshRate of 2.
                rate.SelectedIndex = 2;
                MainFormTests.Get<NumericUpDown>(settings, "numIntervalService").Value = 42;
                startWithWindows.Checked = replaceTaskMgr.Checked = true;
                apply.PerformClick();
                Assert.True(applied);
                Assert.Equal(2, cfg.IntervalRate);
                Assert.Equal(42, cfg.IntervalService);
                Assert.Equal(2f, MainFormTests.Get<ProcessInfo>(form, "ProcessInfo").ProcessRefreshRate);
                // SilentStart makes the Run command end in -silent.
                Assert.EndsWith(" -silent", (string)Value(Registry.CurrentUser, RUN, form.Text));
                Assert.Contains(Application.ExecutablePath, (string)Value(Registry.LocalMachine, TASKMGR, "Debugger"));

                startWithWindows.Checked = replaceTaskMgr.Checked = false;
                apply.PerformClick();
                Assert.Null(Value(Registry.CurrentUser, RUN, form.Text));
                Assert.Null(Value(Registry.LocalMachine, TASKMGR, "Debugger"));
            }
            finally
            {
                // Removes both values even when an assertion failed. The false arguments keep this
                // from throwing when nothing is there.
                using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RUN, true))
                    if (run != null) run.DeleteValue(form.Text, false);
                Registry.LocalMachine.DeleteSubKey(TASKMGR, false);
                MainFormTests.Close(form);
                System.IO.Directory.Delete(home, true);
            }
        }
    }
}
