/*
 * Starts the application: raises its own priority, requests debug and security privileges, shows a
 * splash screen on a separate thread while the main form initializes, then runs the form's message
 * loop. The static ThreadMustRun flag is the only link between the two threads. Main sets it
 * before starting the splash thread and clears it once the main form is ready, which ends the
 * splash loop. "-silent" anywhere in the command line skips the splash and starts with the notify
 * icon.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Threading;
using DalvaRio.ProcessManager.Presentation.Forms;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.Core;
using DalvaRio.Core.Security;
using System.Diagnostics;

namespace DalvaRio.ProcessManager
{
	static class Program
	{
        static bool ThreadMustRun = false;
        static IconCache icoCache = new IconCache(); 
		[STAThread]
		static void Main()
		{
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
            Thread th;
            // The && short-circuits, so SeSecurityPrivilege is requested only when the debug
            // privilege succeeded. If either request fails, the thread impersonates itself at
            // identification level instead.
            if (!(WindowsManager.EnablePrivileges(new string[] { Win32.SE_DEBUG_NAME })
                && WindowsManager.EnablePrivileges(new string[] { "SeSecurityPrivilege" })))
            {
                Win32.ImpersonateSelf(ImpersonationLevel.SecurityIdentification);
            }

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);


            // Contains matches the substring anywhere in the full command line, including the
            // executable path.
            if(!Environment.CommandLine.Contains("-silent"))
            {
                th = new Thread(new ThreadStart(ThreadLoop));
                // Set before Start so the loop in ThreadLoop does not exit at once. The 200 ms
                // sleep gives the splash time to appear before the main form's setup begins.
                ThreadMustRun = true;
                th.Start();
                System.Threading.Thread.Sleep(200);
            }

            DalvaRio.Controls.ErrorBox.DefaultTitle = Application.ProductName;
            DalvaRio.Controls.WarningBox.DefaultTitle = Application.ProductName;
            DalvaRio.Controls.QuestionBox.DefaultTitle = Application.ProductName;
            DalvaRio.Controls.InfoBox.DefaultTitle = Application.ProductName;
            MainForm mainForm = new MainForm();
            mainForm.Init();
            if (Environment.CommandLine.Contains("-silent"))
            {
                mainForm.SetNotifyIcon(true);
            }
            // Clearing the flag lets ThreadLoop leave its loop within about 100 ms and hide the
            // splash as the main form starts.
            ThreadMustRun = false;
            Application.Run(mainForm);
		}

        static void ThreadLoop()
        {
            SplashForm frm = new SplashForm();
            frm.TopMost = true;
            frm.Show();
            // The splash form belongs to this thread, so DoEvents here keeps it painted while Main
            // is busy.
            while(ThreadMustRun)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
            }
            frm.Hide();   
        }
        
        
        
        /// <summary>
        /// Exposes the one cache created when Program is first used, shared by all callers.
        /// </summary>
        public static IconCache IconCache
        {
            get { return icoCache; } 
        }
	}
}
