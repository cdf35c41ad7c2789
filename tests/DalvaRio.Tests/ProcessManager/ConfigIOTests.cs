using System;
using System.IO;
using System.Windows.Forms;
using DalvaRio.ProcessManager.IO.Persistence;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Profils;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class ConfigIOTests
    {
        /// <summary>
        /// Each call builds a fresh ServiceInfo, ProfilManager and Config, so the second load
        /// shares no state with the save.
        /// </summary>
        static Config NewConfig(string path, out ConfigIO io)
        {
            ServiceInfo si = new ServiceInfo();
            Config cfg = new Config(si, new ProfilManager(si));
            io = new ConfigIO();
            io.Init(path, cfg);
            return cfg;
        }

        [Fact]
        public void SaveThenLoad_RestoresEveryField_AndMissingFileKeepsDefaults()
        {
            // Save creates the missing folder.
            string path = Path.Combine(Path.GetTempPath(), "dalvario-config-" + Guid.NewGuid(), "config.xml");
            ConfigIO io;
            Config cfg = NewConfig(path, out io);
            // A missing file leaves the defaults.
            io.Load();
            Assert.True(cfg.NotificationEnabled);
            // Every field below gets a value other than its default. A field that is not saved or
            // not loaded then fails an assert.
            cfg.KnownProcesses.KnownProcessInternalList.Add(new KnownProcess("sleep", "/usr/bin"));
            // ToXml reads the order from its grid.
            GridColumnOrder order = new GridColumnOrder("Processes");
            order.Init(new DataGridView());
            cfg.ColumnOrders.Add(order);
            // A quoted path with a space plus an argument checks that the entry round-trips as one
            // unsplit string.
            cfg.LastExecutedFiles.Add("\"/opt/my app/run\" -x");
            Profil work = new Profil { Name = "Work" };
            work.ExcludedProcesses.Add(new ExcludedProcess { FullPath = "/opt/games/*" });
            work.ExcludedServices.Add(new ExcludedService { ServiceName = "cron" });
            cfg.ProfilManager.AddProfil(work);
            // The profile is also selected, so Load must restore the selection and not only the
            // list of profiles.
            cfg.ProfilManager.SetSelectedProfil(work);
            cfg.NotificationEnabled = cfg.NotificationDontShowKnown = cfg.SilentStart = false;
            cfg.StartWithWindows = cfg.ReplaceTaskMgr = true;
            cfg.NotificationShowTime = 7;
            cfg.IntervalProcess = 5;
            cfg.IntervalService = 30;
            cfg.IntervalRate = 2;
            io.Save();

            Config back = NewConfig(path, out io);
            // Kept so the test can check that Load fills this same list instead of replacing it.
            object files = back.LastExecutedFiles;
            io.Load();

            // Loading fills the objects Config already holds.
            Assert.Same(files, back.LastExecutedFiles);
            Assert.Equal(0, back.KnownProcesses.IndexOf("sleep", "/usr/bin"));
            Assert.NotNull(back.GetGridColumnOrder("Processes"));
            Assert.Equal(new object[] { "\"/opt/my app/run\" -x" }, back.LastExecutedFiles.ToArray());
            Assert.Equal("Work", back.ProfilManager.SelectedProfil.Name);
            Assert.Equal("/opt/games/*", back.ProfilManager.SelectedProfil.ExcludedProcesses[0].ToString());
            Assert.Equal("cron", back.ProfilManager.SelectedProfil.ExcludedServices[0].ToString());
            // Values follow the array order: three flags false, two flags true, then the show time
            // 7 and the intervals 5, 30 and 2.
            Assert.Equal(new object[] { false, false, false, true, true, 7, 5, 30, 2 }, new object[] {
                back.NotificationEnabled, back.NotificationDontShowKnown, back.SilentStart, back.StartWithWindows,
                back.ReplaceTaskMgr, back.NotificationShowTime, back.IntervalProcess, back.IntervalService, back.IntervalRate });
            // Removes the whole per-test folder that Save created.
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
