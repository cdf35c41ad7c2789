using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Profils;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    /// <summary>
    /// Starts three copies of sleep. The first is excluded by folder and the second by exact path.
    /// The third matches neither and must keep running.
    /// </summary>
    public class ProfilTests
    {
        [Fact]
        public void Activation_KillsExcludedPathAndFolder_AndRaisesEvents()
        {
            // Copies of sleep in folders of their own, so no other process of the machine matches.
            string dir = Path.Combine(Path.GetTempPath(), "dalvario-profil-" + Guid.NewGuid());
            Process[] procs = new Process[3];
            for (int i = 0; i < 3; i++)
            {
                Directory.CreateDirectory(Path.Combine(dir, "d" + i));
                File.Copy("/bin/sleep", Path.Combine(dir, "d" + i, "sl"));
                procs[i] = Process.Start(Path.Combine(dir, "d" + i, "sl"), "30");
            }
            Profil profil = new Profil { Name = "Quiet" };
            profil.ExcludedProcesses.Add(new ExcludedProcess { FullPath = Path.Combine(dir, "d0") + "/*" });
            profil.ExcludedProcesses.Add(new ExcludedProcess { FullPath = Path.Combine(dir, "d1", "sl") });
            ProfilManager pm = new ProfilManager(new ServiceInfo());
            pm.AddProfil(profil);
            pm.SetSelectedProfil(profil);
            ManualResetEvent activated = new ManualResetEvent(false), desactivated = new ManualResetEvent(false);
            pm.ProfilActivated += delegate { activated.Set(); };
            pm.ProfilDesactivated += delegate { desactivated.Set(); };
            try
            {
                // The list is refreshed after the starts, so the three new processes are in it
                // when the profile is applied.
                DALDADEXProcess.RefreshProcesses();
                pm.ActivateSelectedProfil();
                // The waits are bounded, so a missing event fails the test instead of hanging it.
                Assert.True(activated.WaitOne(10000));
                Assert.True(procs[0].WaitForExit(5000));
                Assert.True(procs[1].WaitForExit(5000));
                Assert.False(procs[2].HasExited);

                pm.DesactivateSelectedProfil();
                Assert.True(desactivated.WaitOne(10000));
            }
            finally
            {
                // Kills any copy still running before the folder that holds the executables is
                // deleted.
                foreach (Process p in procs)
                    if (!p.HasExited) p.Kill();
                Directory.Delete(dir, true);
            }
        }
    }
}
