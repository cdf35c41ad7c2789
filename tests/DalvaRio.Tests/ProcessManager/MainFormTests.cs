using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DalvaRio.ProcessManager.IO.Persistence;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Presentation.Controls;
using DalvaRio.ProcessManager.Presentation.Forms;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class MainFormTests
    {
        /// <summary>
        /// Static, so Close restores whatever the last Open saved. Calls to Open must not nest.
        /// </summary>
        static string oldConfigHome;

        /// <summary>Shows a MainForm whose default config folder lies in a new temporary folder.</summary>
        internal static MainForm Open(out string configHome)
        {
            configHome = Path.Combine(Path.GetTempPath(), "dalvario-main-" + Guid.NewGuid());
            return Open(configHome);
        }

        /// <summary>Shows a MainForm whose default config folder lies in configHome.</summary>
        internal static MainForm Open(string configHome)
        {
            oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Set before the form is built and initialized, so its config file lands in the
            // temporary folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            MainForm form = new MainForm();
            form.Init();
            form.Show();
            // Runs the pending messages so the shown form finishes its first events before the
            // test touches it.
            Application.DoEvents();
            return form;
        }

        /// <summary>Closes the form (which saves its config) and gives back the config folder setting.</summary>
        internal static void Close(MainForm form)
        {
            form.Close();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
        }

        internal static T Get<T>(object o, string field)
        {
            // Reads a private instance field by name. A renamed field makes GetField return null
            // and this line throw.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Clicks one of the main form's image buttons.</summary>
        internal static void Click(MainForm form, string button)
        {
            // OnClick is protected, so it is invoked through reflection. This raises Click much as
            // a mouse click would.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Get<WPMButton>(form, button), new object[] { EventArgs.Empty });
        }

        [Fact]
        public void EachButton_ShowsItsPanel_AndClosingSavesTheConfig()
        {
            string home;
            MainForm form = Open(out home);
            // The program's own name, the form's title, names the config folder.
            string file = Path.Combine(home, form.Text, ConfigIO.FILENAME);
            string[] panels = { "ProcessList", "ServiceList", "ActivityLog", "Settings", "About" };
            string[] buttons = { "bProcessList", "bServiceList", "bLog", "bSettings", "bAbout" };
            try
            {
                // Walks backwards, so bProcessList is clicked last, after another panel has
                // replaced its panel.
                for (int i = buttons.Length - 1; i >= 0; i--)
                {
                    Click(form, buttons[i]);
                    Assert.True(Get<WPMButton>(form, buttons[i]).ButtonActive);
                    for (int j = 0; j < panels.Length; j++)
                        Assert.Equal(i == j, Get<Control>(form, panels[j]).Visible);
                }
                Get<Config>(form, "Config").IntervalProcess = 9;
                // A rate of 0 is saved, and on the next start it gives a ProcessRefreshRate of
                // 0.5, as asserted below.
                Get<Config>(form, "Config").IntervalRate = 0;
            }
            finally
            {
                Close(form);
            }

            try
            {
                ServiceInfo si = new ServiceInfo();
                Config back = new Config(si, new ProfilManager(si));
                ConfigIO io = new ConfigIO();
                io.Init(file, back);
                io.Load();
                Assert.Equal(9, back.IntervalProcess);
                Assert.NotNull(back.GetGridColumnOrder("Processes"));
                Assert.NotNull(back.GetGridColumnOrder("Services"));

                // The next start applies the saved intervals.
                form = Open(home);
                try
                {
                    Assert.Equal(0.5f, Get<ProcessInfo>(form, "ProcessInfo").ProcessRefreshRate);
                    // IntervalProcess 9 becomes a refresh timer interval of 9000 ms.
                    Assert.Equal(9000, Get<Timer>(Get<ProcessList>(form, "ProcessList"), "timerRefresh").Interval);
                }
                finally
                {
                    Close(form);
                }
            }
            finally
            {
                // Removes the temporary config home even when an assert above fails.
                Directory.Delete(home, true);
            }
        }
    }
}
