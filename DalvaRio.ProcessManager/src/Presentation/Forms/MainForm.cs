/*
 * Main window of the process manager. Init builds the shared service, system, profile and config
 * objects, loads the saved config, wires the list controls, and starts process watching. A
 * one-second timer then keeps the CPU and memory bars in the status strip current. The navigation
 * buttons show one content panel at a time and pause the lists that are hidden. Process start and
 * end events from ProcessList apply the selected active profile and open notification forms, which
 * are tracked in NotifyForms. Init must run before the form loads, because the timer and OnClosing
 * use objects that only Init creates.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DalvaRio.ProcessManager.IO.Persistence;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Logic.Services;
using DalvaRio.ProcessManager.Presentation.Controls;
using DalvaRio.ProcessManager.Presentation.Forms.Notification;
using System.Threading;

namespace DalvaRio.ProcessManager.Presentation.Forms
{
    /// <summary>
    /// This is the main form of the ProcessManager
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        #region Fields and Variables

        /// <summary>
        /// The current version of the ProcessManager
        /// </summary>
        public const float VERSION = 2.00f;

        // Important Objects
        private KnownProcessList KnownProcesses;
        /// <summary>
        /// One instance is shared by ProfilManager, Config, ProcessList, ServiceList, ProfilsList
        /// and ActivityLog, so all of them look up services against the same object.
        /// </summary>
        private ServiceInfo ServiceInfo;
        private SystemInfo SystemInfo;
        private ConfigIO ConfigIO;
        /// <summary>
        /// Filled by ConfigIO.Load. It supplies the known processes, grid column orders,
        /// notification settings and refresh interval, and ConfigIO saves it when the form closes.
        /// </summary>
        private Config Config;
        /// <summary>
        /// Created on the first Execute click and reused for later clicks.
        /// </summary>
        private ExecForm ExecFrm;
        private ProfilManager ProfilManager;
        /// <summary>
        /// Notification forms that are currently open. A form is added when it is shown and removed
        /// when it raises NotifyFormClosed.
        /// </summary>
        private ArrayList NotifyForms = new ArrayList();
        /// <summary>
        /// Owns timerGraph, which the designer code creates with this container, so disposing the
        /// container also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;

        // User Interface Controls
        private DalvaRio.ProcessManager.Presentation.Controls.ProcessList ProcessList;
        /// <summary>
        /// Created by the designer code, started in Init and again after every config apply, and
        /// disposed in OnClosing.
        /// </summary>
        private DalvaRio.ProcessManager.Logic.Infos.ProcessInfo ProcessInfo;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMButton bProcessList;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMButton bServiceList;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMButton bExecute;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMButton bFilter;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMButton bLog;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMButton bAbout;
        private DalvaRio.ProcessManager.Presentation.Controls.ServiceList ServiceList;
        private System.Windows.Forms.StatusStrip statusBar;
        private System.Windows.Forms.ToolStripStatusLabel lblCPU;
        private System.Windows.Forms.ToolStripProgressBar pbCPU;
        private System.Windows.Forms.ToolStripStatusLabel lblMEM;
        private System.Windows.Forms.ToolStripProgressBar pbMem;
        private System.Windows.Forms.Timer timerGraph;
        private System.Windows.Forms.ToolStripStatusLabel lblSpacer;
        /// <summary>
        /// ProcessList, ServiceList, ProfilsList, ActivityLog, About and Settings share one
        /// location and size. Each navigation handler shows its own panel and hides the other five,
        /// so only one is seen at a time.
        /// </summary>
        private DalvaRio.ProcessManager.Presentation.Controls.ProfilsList ProfilsList;
        private DalvaRio.ProcessManager.Presentation.Controls.ActivityLog ActivityLog;
        private DalvaRio.ProcessManager.Presentation.Controls.About About;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMNotifyIcon NotifyIcon;
        private DalvaRio.ProcessManager.Presentation.Controls.WPMButton bSettings;
        private DalvaRio.ProcessManager.Presentation.Controls.Settings Settings;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        public MainForm()
        {
            // This only creates the controls. The managers, config and timer data come from Init,
            // which the caller must invoke before the form is shown.
            InitializeComponent();
            // Replaces the designer's fixed "Process Manager" caption with the assembly's product
            // name.
            Text = Application.ProductName;
        }

        #endregion

        #region Init Methods

        /// <summary>
        /// Initializes the MainForm with all the managers and such
        /// </summary>
        public void Init()
        {
            // Hiding bFilter moves each later button one slot left, and every location is read
            // before it is overwritten. With the designer positions Filter 270, Log 356, Settings
            // 442 and About 528, the result is About 442, Settings 356 and Log 270.
            bFilter.Visible = false;
            this.bAbout.Location = this.bSettings.Location;
            this.bSettings.Location = this.bLog.Location;
            this.bLog.Location = this.bFilter.Location;

            // ServiceInfo must exist first, because ProfilManager and Config both receive it in
            // their constructors.
            ServiceInfo = new ServiceInfo();
            SystemInfo = new SystemInfo();
            ProfilManager = new ProfilManager(ServiceInfo);

            Config = new Config(ServiceInfo, ProfilManager);
            ConfigIO = new ConfigIO();
            // Load fills Config, so everything read from Config below, such as KnownProcesses and
            // the column orders, has to come after this call.
            ConfigIO.Init("", Config);
            ConfigIO.Load();

            // Refresh all Processes
            DALDADEXProcess.RefreshProcesses();

            // Takes the list that Load filled, so ProcessList and Config share the same
            // known-process data.
            KnownProcesses = Config.KnownProcesses;

            // Init ProcessInfo
            ProcessInfo.Start();

            // Init ProcessList
            ProcessList.Init(ProcessInfo, KnownProcesses, ServiceInfo);
            // Get-or-create: if no saved order is named "Processes", a new one is added to
            // Config.ColumnOrders, so the list and the config hold the same object.
            GridColumnOrder colOrder = Config.GetGridColumnOrder("Processes");
            if (colOrder == null)
            {
                colOrder = new GridColumnOrder("Processes");
                Config.ColumnOrders.Add(colOrder);
            }
            ProcessList.ColumnOrder = colOrder;

            // Init ServiceList
            ServiceList.Init(ServiceInfo);
            // Same get-or-create step as for processes, here for the "Services" grid.
            colOrder = Config.GetGridColumnOrder("Services");
            if (colOrder == null)
            {
                colOrder = new GridColumnOrder("Services");
                Config.ColumnOrders.Add(colOrder);
            }
            ServiceList.ColumnOrder = colOrder;
            // Init Profils
            ProfilsList.Init(ProfilManager, ServiceInfo);

            // Init ActivityLog
            ActivityLog.Init(ProcessInfo, ProfilManager, ServiceInfo);

            // Init PerformanceBar
            pbCPU.Maximum = 100;
            // The CPU bar counts percent from 0 to 100. The timer clamps every reading into this
            // range.
            pbCPU.Value = 0;
            // MemoryTotal is divided by 1024*1024 to give whole megabytes. For example, 8589934592
            // becomes 8192 as the bar maximum.
            pbMem.Maximum = (int)(SystemInfo.MemoryTotal / (1024 * 1024));
            // The bar value is the maximum minus MemoryUsed, the same formula the timer uses on
            // each tick.
            pbMem.Value = pbMem.Maximum - SystemInfo.MemoryUsed;

            // Init Settings
            Settings.Init(Config);
            // The handler is attached after Settings.Init, so nothing raised during Init reaches
            // it. The loaded intervals and colours are applied now, and again whenever settings
            // are applied later.
            Settings.ConfigApplied += new EventHandler(Settings_ConfigApplied);
            Settings_ConfigApplied(this, EventArgs.Empty);

            // All panels overlap, so the process list, which is the panel visible by default, is
            // raised above the others.
            ProcessList.BringToFront();
        }

        /// <summary>
        /// Is fired when Config is applied
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Settings_ConfigApplied(object sender, EventArgs e)
        {
            // Column and display settings reach both lists before the refresh rate changes.
            ProcessList.ApplyConfig(Config);
            ServiceList.ApplyConfig(Config);

            // IntervalRate maps to a refresh rate: 0 becomes 0.5, 1 becomes 1, and any other
            // value, such as 2 or -1, becomes 2.
            switch (Config.IntervalRate)
            {
                case 0:
                    ProcessInfo.ProcessRefreshRate = 0.5f;
                    break;
                case 1:
                    ProcessInfo.ProcessRefreshRate = 1f;
                    break;
                default:
                    ProcessInfo.ProcessRefreshRate = 2f;
                    break;
            }
            // Setting the rate leaves the watcher stopped.
            ProcessInfo.Start();
        }

        #endregion

        #region Overwritten Methods

        /// <summary>
        /// Is called when the MainForm gets closed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The config is saved first, while every control and manager still exists, and then
            // the process watcher is released.
            ConfigIO.Save();
            ProcessInfo.Dispose();

            base.OnClosing(e);
        }

        #endregion

        #region Event Handling: User Interface

        /// <summary>
        /// Is called when the user clicks the bProcessList-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bProcessList_Click(object sender, EventArgs e)
        {
            // Clicking the button of the panel already shown does nothing. Otherwise the process
            // list resumes and the service list pauses, so only the visible list keeps refreshing.
            if (ProcessList.Visible == false)
            {
                ProcessList.Visible = true;
                Settings.Visible = false;
                ProcessList.Resume();
                ServiceList.Pause();
                ServiceList.Visible = false;
                ProfilsList.Visible = false;
                ActivityLog.Visible = false;
                About.Visible = false;
                bProcessList.ButtonActive = true;
                bServiceList.ButtonActive = false;
                bExecute.ButtonActive = false;
                bLog.ButtonActive = false;
                bFilter.ButtonActive = false;
                bSettings.ButtonActive = false;
                bAbout.ButtonActive = false;
            }
        }

        /// <summary>
        /// Is called when the user clicks the bServiceList-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bServiceList_Click(object sender, EventArgs e)
        {
            // Mirror of bProcessList_Click. The service list resumes and the process list pauses.
            if (ServiceList.Visible == false)
            {
                ServiceList.Visible = true;
                Settings.Visible = false;
                ServiceList.Resume();
                ProcessList.Visible = false;
                ProcessList.Pause();
                ProfilsList.Visible = false;
                ActivityLog.Visible = false;
                About.Visible = false;
                bProcessList.ButtonActive = false;
                bServiceList.ButtonActive = true;
                bExecute.ButtonActive = false;
                bLog.ButtonActive = false;
                bFilter.ButtonActive = false;
                bSettings.ButtonActive = false;
                bAbout.ButtonActive = false;
            }
        }

        /// <summary>
        /// Is called when the user clicks the bExecute-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bExecute_Click(object sender, EventArgs e)
        {
            // The form and its recent-file list are set up only once. Later clicks show the same
            // instance modally, with whatever state it kept.
            if (ExecFrm == null)
            {
                ExecFrm = new ExecForm();
                ExecFrm.Init(Config.LastExecutedFiles);
            }
            ExecFrm.ShowDialog();
        }

        /// <summary>
        /// Is called when the user clicks the bFilter-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bFilter_Click(object sender, EventArgs e)
        {
            // Neither list is visible on this panel, so both are paused.
            if (ProfilsList.Visible == false)
            {
                ProfilsList.Visible = true;
                Settings.Visible = false;
                ProcessList.Visible = false;
                ProcessList.Pause();
                ServiceList.Pause();
                ServiceList.Visible = false;
                ActivityLog.Visible = false;
                About.Visible = false;
                bProcessList.ButtonActive = false;
                bServiceList.ButtonActive = false;
                bExecute.ButtonActive = false;
                bLog.ButtonActive = false;
                bFilter.ButtonActive = true;
                bSettings.ButtonActive = false;
                bAbout.ButtonActive = false;
            }
        }

        /// <summary>
        /// Is called when the user clicks the bLog-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bLog_Click(object sender, EventArgs e)
        {
            // Both lists are paused while the activity log is shown.
            if (ActivityLog.Visible == false)
            {
                ActivityLog.Visible = true;
                Settings.Visible = false;
                ProfilsList.Visible = false;
                ProcessList.Visible = false;
                ProcessList.Pause();
                ServiceList.Pause();
                ServiceList.Visible = false;
                About.Visible = false;
                bProcessList.ButtonActive = false;
                bServiceList.ButtonActive = false;
                bExecute.ButtonActive = false;
                bLog.ButtonActive = true;
                bFilter.ButtonActive = false;
                bSettings.ButtonActive = false;
                bAbout.ButtonActive = false;
            }
        }

        /// <summary>
        /// Is called when the user clicks the bSettings-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bSettings_Click(object sender, EventArgs e)
        {
            // LoadConfig runs every time the panel opens, so the editor starts from the current
            // Config rather than from earlier unapplied edits.
            if (Settings.Visible == false)
            {
                Settings.Visible = true;
                Settings.LoadConfig();
                About.Visible = false;
                ProfilsList.Visible = false;
                ProcessList.Visible = false;
                ProcessList.Pause();
                ServiceList.Pause();
                ServiceList.Visible = false;
                ActivityLog.Visible = false;
                bProcessList.ButtonActive = false;
                bServiceList.ButtonActive = false;
                bExecute.ButtonActive = false;
                bLog.ButtonActive = false;
                bFilter.ButtonActive = false;
                bSettings.ButtonActive = true;
                bAbout.ButtonActive = false;
            }
        }

        /// <summary>
        /// Is called when the user clicks the bAbout-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bAbout_Click(object sender, EventArgs e)
        {
            // Both lists are paused while the About panel is shown.
            if (About.Visible == false)
            {
                About.Visible = true;
                Settings.Visible = false;
                ProfilsList.Visible = false;
                ProcessList.Visible = false;
                ProcessList.Pause();
                ServiceList.Pause();
                ServiceList.Visible = false;
                ActivityLog.Visible = false;
                bProcessList.ButtonActive = false;
                bServiceList.ButtonActive = false;
                bExecute.ButtonActive = false;
                bLog.ButtonActive = false;
                bFilter.ButtonActive = false;
                bSettings.ButtonActive = false;
                bAbout.ButtonActive = true;
            }
        }

        /// <summary>
        /// Is called when the MainForm is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The timer starts here, at load time. Its ticks read SystemInfo, which exists only
            // after Init.
            timerGraph.Enabled = true;
            Activate();
        }

        /// <summary>
        /// Is called every second to update the CPU and Memory bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerGraph_Tick(object sender, EventArgs e)
        {
            // Readings are clamped into the bar's 0..100 range, because an out-of-range Value
            // would be rejected. For example, 120 becomes 100 and -3 becomes 0.
            int CpuUsage = DALDADEXProcess.CpuUsage;
            int Mem = 0;
            CpuUsage = (CpuUsage < 0) ? 0 : (CpuUsage > 100) ? 100 : CpuUsage;
            pbCPU.Value = CpuUsage;
            pbCPU.ToolTipText = pbCPU.Value + "%";
            // Mem is clamped into 0..Maximum in the same way. With Maximum 8192 and MemoryUsed
            // 3000, the value is 5192.
            Mem = pbMem.Maximum - SystemInfo.MemoryUsed;
            Mem = (Mem < 0) ? 0 : (Mem > pbMem.Maximum) ? pbMem.Maximum : Mem;
            pbMem.Value = Mem;
            // The tooltip shows Value as used and Maximum minus Value as free. With the numbers
            // above it reads "5192 MB Used / 8192 MB Total (3000 MB Free)".
            pbMem.ToolTipText = pbMem.Value + " MB Used / " + pbMem.Maximum + " MB Total (" + (pbMem.Maximum - pbMem.Value) + " MB Free)";
        }

        #endregion

        #region Event Handling: ProcessList

        /// <summary>
        /// Is called when a process is started, applies the selected profil and shows a notification
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessList_ProcessStarted(object sender, ProcessEventArgs e)
        {
            // A profile is applied only when one is selected and it is active.
            if (ProfilManager.SelectedProfil != null && ProfilManager.SelectedProfilState == ProfilState.Active)
            {
                // ServiceInfo is refreshed before the PID lookup, so services belonging to a
                // process that just started can be found. Each of them gets the profile applied
                // before the process itself does.
                if (e.Process.ServiceProcess)
                {
                    ServiceInfo.Refresh();
                    ArrayList Services = ServiceInfo.GetServicesByPID(e.Process.ID);
                    foreach (DALDADEXService Service in Services)
                    {
                        ProfilManager.SelectedProfil.ApplyToService(Service);
                    }
                }

                // This runs for every started process while the profile is active, whether or not
                // it hosts services.
                ProfilManager.SelectedProfil.ApplyToProcess(e.Process);
            }

            // if notifying is enabled
            if (Config.NotificationEnabled)
            {
                // if don't notify known processes is disabled or is enabled but process is not known
                if (!Config.NotificationDontShowKnown || (Config.NotificationDontShowKnown && !e.Process.KnownProcess))
                {
                    // The nested condition amounts to: notify unless known processes are
                    // suppressed and this process is known.
                    ProcessNotificationForm frmNotify = new ProcessNotificationForm();
                    // NotificationShowTime is multiplied by 1000, so a setting of 5 is passed as
                    // 5000.
                    frmNotify.Init(e.Process, Config.NotificationShowTime * 1000);
                    frmNotify.LabelClicked += new ProcessEventHandler(frmNotify_LabelClicked);
                    frmNotify.NotifyFormClosed += new ProcessEventHandler(frmNotify_NotifyFormClosed);
                    // The form is tracked before it is shown. ProcessList_ProcessEnded and
                    // frmNotify_NotifyFormClosed look it up in this list.
                    NotifyForms.Add(frmNotify);
                    frmNotify.Show();
                }
            }
        }

        /// <summary>
        /// Is called when a process is ended and marks its notification as killed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessList_ProcessEnded(object sender, ProcessEventArgs e)
        {
            ProcessNotificationForm frmNotify = null;
            if (NotifyForms.Contains(e.PID) == true)
            {
                frmNotify = (ProcessNotificationForm)NotifyForms[NotifyForms.IndexOf(e.PID)];
                // The notification is marked as ended. When the active profile lists the process
                // path in ExcludedProcesses, it is also marked as ended by that profile.
                frmNotify.Killed = true;
                if (ProfilManager.SelectedProfilState == ProfilState.Active && ProfilManager.SelectedProfil != null)
                {
                    // if the process is a excluded process of the current executed Profil --> the notification is a Profil notification
                    if (ProfilManager.SelectedProfil.ExcludedProcesses.Contains(e.Process.CompleteProcessPath))
                    {
                        frmNotify.KilledByProfil = true;
                    }
                }
            }
        }

        #endregion

        #region Event Handling: NotificationForm

        /// <summary>
        /// true hides the window to the tray: the icon is shown, the window is minimized and taken
        /// off the taskbar. false does the reverse.
        /// </summary>
        public void SetNotifyIcon(bool visible)
        {
            NotifyIcon.Visible = visible;
            WindowState = (visible == false) ? FormWindowState.Normal : FormWindowState.Minimized;
            ShowInTaskbar = !visible;
        }

        /// <summary>
        /// Is called when the label of the notification form is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmNotify_LabelClicked(object sender, ProcessEventArgs e)
        {
            // When the event reports the "MainForm" mark, that mark is cleared and the same
            // handler is posted with BeginInvoke onto this form's thread, with the same sender and
            // args. The body then runs in that posted call.
            if (e.IsFromThread("MainForm"))
            {
                e.CancelFromThread("MainForm");
                this.BeginInvoke(new ProcessEventHandler(frmNotify_LabelClicked), new object[] { sender, e });
                return;
            }

            // SetSelectedProcesses takes a list, so the single process is wrapped in one.
            ArrayList procs = new ArrayList();
            procs.Add(e.Process);

            // A minimized window is restored and put back on the taskbar before switching panels,
            // matching NotifyIcon_Click.
            if (this.WindowState == FormWindowState.Minimized)
            {
                NotifyIcon.Visible = false;
                WindowState = FormWindowState.Normal;
                ShowInTaskbar = true;
            }

            // Calling the click handler directly switches to the process panel. The handler does
            // nothing if that panel is already visible.
            this.bProcessList_Click(null, null);
            this.ProcessList.SetSelectedProcesses(procs);
            this.Activate();
        }

        /// <summary>
        /// Is fired when the NotifyForm is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmNotify_NotifyFormClosed(object sender, ProcessEventArgs e)
        {
            // Same thread hand-off as in frmNotify_LabelClicked, so NotifyForms is changed only
            // inside the posted call.
            if (e.IsFromThread("MainForm"))
            {
                e.CancelFromThread("MainForm");
                this.BeginInvoke(new ProcessEventHandler(frmNotify_NotifyFormClosed), new object[] { sender, e });
                return;
            }

            // The closing form is removed from NotifyForms. A sender that is not in the list
            // leaves it unchanged.
            if (this.NotifyForms.Contains(sender) == true)
            {
                NotifyForms.Remove(sender);
            }
        }

        #endregion

        #region Event Handling: ServiceList

        /// <summary>
        /// Is called when the user wants to see the process of a service
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServiceList_ShowProcesses(object sender, ProcessesEventArgs e)
        {
            // The process panel is switched to before the service's processes are selected in it.
            bProcessList_Click(null, null);
            ProcessList.SetSelectedProcesses(e.Processes);
        }

        #endregion

        #region Event Handling: NotifyIcon

        /// <summary>
        /// Is called when form is resized
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // The tray icon appears exactly when the window is minimized, and the taskbar entry
            // shows only otherwise. SetNotifyIcon and the restore paths rely on this.
            NotifyIcon.Visible = (WindowState == FormWindowState.Minimized);
            ShowInTaskbar = !(WindowState == FormWindowState.Minimized);
            base.OnResize(e);
        }

        /// <summary>
        /// Is called when the NotifyIcon is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            // Restoring the window triggers OnResize, which applies the same icon and taskbar
            // state again.
            NotifyIcon.Visible = false;
            WindowState = FormWindowState.Normal;
            ShowInTaskbar = true;
        }

        #endregion

        #region Event Handling: Windows
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // Also disposes timerGraph, which this container owns.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Vom Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.lblSpacer = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblCPU = new System.Windows.Forms.ToolStripStatusLabel();
            this.pbCPU = new System.Windows.Forms.ToolStripProgressBar();
            this.lblMEM = new System.Windows.Forms.ToolStripStatusLabel();
            this.pbMem = new System.Windows.Forms.ToolStripProgressBar();
            this.timerGraph = new System.Windows.Forms.Timer(this.components);
            this.Settings = new DalvaRio.ProcessManager.Presentation.Controls.Settings();
            this.bSettings = new DalvaRio.ProcessManager.Presentation.Controls.WPMButton();
            this.bAbout = new DalvaRio.ProcessManager.Presentation.Controls.WPMButton();
            this.bLog = new DalvaRio.ProcessManager.Presentation.Controls.WPMButton();
            this.bFilter = new DalvaRio.ProcessManager.Presentation.Controls.WPMButton();
            this.bExecute = new DalvaRio.ProcessManager.Presentation.Controls.WPMButton();
            this.bServiceList = new DalvaRio.ProcessManager.Presentation.Controls.WPMButton();
            this.bProcessList = new DalvaRio.ProcessManager.Presentation.Controls.WPMButton();
            this.About = new DalvaRio.ProcessManager.Presentation.Controls.About();
            this.ActivityLog = new DalvaRio.ProcessManager.Presentation.Controls.ActivityLog();
            this.ProfilsList = new DalvaRio.ProcessManager.Presentation.Controls.ProfilsList();
            this.ProcessList = new DalvaRio.ProcessManager.Presentation.Controls.ProcessList();
            this.ServiceList = new DalvaRio.ProcessManager.Presentation.Controls.ServiceList();
            this.ProcessInfo = new DalvaRio.ProcessManager.Logic.Infos.ProcessInfo();
            this.NotifyIcon = new DalvaRio.ProcessManager.Presentation.Controls.WPMNotifyIcon();
            this.statusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.BackColor = System.Drawing.Color.Transparent;
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSpacer,
            this.lblCPU,
            this.pbCPU,
            this.lblMEM,
            this.pbMem});
            this.statusBar.Location = new System.Drawing.Point(0, 323);
            this.statusBar.Name = "statusBar";
            this.statusBar.ShowItemToolTips = true;
            this.statusBar.Size = new System.Drawing.Size(620, 22);
            this.statusBar.TabIndex = 4;
            this.statusBar.Text = "statusStrip1";
            // 
            // lblSpacer
            // 
            this.lblSpacer.AutoSize = false;
            this.lblSpacer.Name = "lblSpacer";
            this.lblSpacer.Size = new System.Drawing.Size(12, 17);
            // 
            // lblCPU
            // 
            this.lblCPU.Name = "lblCPU";
            this.lblCPU.Size = new System.Drawing.Size(31, 17);
            this.lblCPU.Text = "CPU:";
            // 
            // pbCPU
            // 
            this.pbCPU.AutoSize = false;
            this.pbCPU.BackColor = System.Drawing.SystemColors.Window;
            this.pbCPU.Name = "pbCPU";
            this.pbCPU.Size = new System.Drawing.Size(150, 16);
            this.pbCPU.Step = 20;
            this.pbCPU.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbCPU.Value = 50;
            // 
            // lblMEM
            // 
            this.lblMEM.Name = "lblMEM";
            this.lblMEM.Size = new System.Drawing.Size(39, 17);
            this.lblMEM.Text = "  MEM:";
            // 
            // pbMem
            // 
            this.pbMem.AutoSize = false;
            this.pbMem.BackColor = System.Drawing.SystemColors.Window;
            this.pbMem.Name = "pbMem";
            this.pbMem.Size = new System.Drawing.Size(150, 16);
            this.pbMem.Step = 20;
            this.pbMem.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // timerGraph
            // 
            this.timerGraph.Interval = 1000;
            this.timerGraph.Tick += new System.EventHandler(this.timerGraph_Tick);
            // 
            // Settings
            // 
            this.Settings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Settings.BackColor = System.Drawing.Color.Transparent;
            this.Settings.Location = new System.Drawing.Point(12, 66);
            this.Settings.Name = "Settings";
            this.Settings.Size = new System.Drawing.Size(596, 254);
            this.Settings.TabIndex = 8;
            this.Settings.Visible = false;
            // 
            // bSettings
            // 
            this.bSettings.BackColor = System.Drawing.Color.Transparent;
            this.bSettings.ButtonActive = false;
            this.bSettings.Image = global::DalvaRio.ProcessManager.Properties.Resources.BtnSettings;
            this.bSettings.ImageActive = global::DalvaRio.ProcessManager.Properties.Resources.BtnSettingsActive;
            this.bSettings.ImageDown = global::DalvaRio.ProcessManager.Properties.Resources.BtnSettingsDown;
            this.bSettings.ImageOver = global::DalvaRio.ProcessManager.Properties.Resources.BtnSettingsOver;
            this.bSettings.Location = new System.Drawing.Point(442, 12);
            this.bSettings.Name = "bSettings";
            this.bSettings.Size = new System.Drawing.Size(80, 48);
            this.bSettings.TabIndex = 1;
            this.bSettings.Text = "wpmButton1";
            this.bSettings.Click += new System.EventHandler(this.bSettings_Click);
            // 
            // bAbout
            // 
            this.bAbout.BackColor = System.Drawing.Color.Transparent;
            this.bAbout.ButtonActive = false;
            this.bAbout.Image = global::DalvaRio.ProcessManager.Properties.Resources.BtnAbout;
            this.bAbout.ImageActive = global::DalvaRio.ProcessManager.Properties.Resources.BtnAboutActive;
            this.bAbout.ImageDown = global::DalvaRio.ProcessManager.Properties.Resources.BtnAboutDown;
            this.bAbout.ImageOver = global::DalvaRio.ProcessManager.Properties.Resources.BtnAboutOver;
            this.bAbout.Location = new System.Drawing.Point(528, 12);
            this.bAbout.Name = "bAbout";
            this.bAbout.Size = new System.Drawing.Size(80, 48);
            this.bAbout.TabIndex = 1;
            this.bAbout.Text = "wpmButton1";
            this.bAbout.Click += new System.EventHandler(this.bAbout_Click);
            // 
            // bLog
            // 
            this.bLog.BackColor = System.Drawing.Color.Transparent;
            this.bLog.ButtonActive = false;
            this.bLog.Image = global::DalvaRio.ProcessManager.Properties.Resources.BtnLog;
            this.bLog.ImageActive = global::DalvaRio.ProcessManager.Properties.Resources.BtnLogActive;
            this.bLog.ImageDown = global::DalvaRio.ProcessManager.Properties.Resources.BtnLogDown;
            this.bLog.ImageOver = global::DalvaRio.ProcessManager.Properties.Resources.BtnLogOver;
            this.bLog.Location = new System.Drawing.Point(356, 12);
            this.bLog.Name = "bLog";
            this.bLog.Size = new System.Drawing.Size(80, 48);
            this.bLog.TabIndex = 1;
            this.bLog.Text = "wpmButton1";
            this.bLog.Click += new System.EventHandler(this.bLog_Click);
            // 
            // bFilter
            // 
            this.bFilter.BackColor = System.Drawing.Color.Transparent;
            this.bFilter.ButtonActive = false;
            this.bFilter.Image = global::DalvaRio.ProcessManager.Properties.Resources.BtnFilter;
            this.bFilter.ImageActive = global::DalvaRio.ProcessManager.Properties.Resources.BtnFilterActive;
            this.bFilter.ImageDown = global::DalvaRio.ProcessManager.Properties.Resources.BtnFilterDown;
            this.bFilter.ImageOver = global::DalvaRio.ProcessManager.Properties.Resources.BtnFilterOver;
            this.bFilter.Location = new System.Drawing.Point(270, 12);
            this.bFilter.Name = "bFilter";
            this.bFilter.Size = new System.Drawing.Size(80, 48);
            this.bFilter.TabIndex = 1;
            this.bFilter.Text = "wpmButton1";
            this.bFilter.Click += new System.EventHandler(this.bFilter_Click);
            // 
            // bExecute
            // 
            this.bExecute.BackColor = System.Drawing.Color.Transparent;
            this.bExecute.ButtonActive = false;
            this.bExecute.Image = global::DalvaRio.ProcessManager.Properties.Resources.BtnExecute;
            this.bExecute.ImageActive = global::DalvaRio.ProcessManager.Properties.Resources.BtnExecuteActive;
            this.bExecute.ImageDown = global::DalvaRio.ProcessManager.Properties.Resources.BtnExecuteDown;
            this.bExecute.ImageOver = global::DalvaRio.ProcessManager.Properties.Resources.BtnExecuteOver;
            this.bExecute.Location = new System.Drawing.Point(184, 12);
            this.bExecute.Name = "bExecute";
            this.bExecute.Size = new System.Drawing.Size(80, 48);
            this.bExecute.TabIndex = 1;
            this.bExecute.Text = "wpmButton1";
            this.bExecute.Click += new System.EventHandler(this.bExecute_Click);
            // 
            // bServiceList
            // 
            this.bServiceList.BackColor = System.Drawing.Color.Transparent;
            this.bServiceList.ButtonActive = false;
            this.bServiceList.Image = global::DalvaRio.ProcessManager.Properties.Resources.BtnServices;
            this.bServiceList.ImageActive = global::DalvaRio.ProcessManager.Properties.Resources.BtnServicesActive;
            this.bServiceList.ImageDown = global::DalvaRio.ProcessManager.Properties.Resources.BtnServicesDown;
            this.bServiceList.ImageOver = global::DalvaRio.ProcessManager.Properties.Resources.BtnServicesOver;
            this.bServiceList.Location = new System.Drawing.Point(98, 12);
            this.bServiceList.Name = "bServiceList";
            this.bServiceList.Size = new System.Drawing.Size(80, 48);
            this.bServiceList.TabIndex = 1;
            this.bServiceList.Text = "wpmButton1";
            this.bServiceList.Click += new System.EventHandler(this.bServiceList_Click);
            // 
            // bProcessList
            // 
            this.bProcessList.BackColor = System.Drawing.Color.Transparent;
            this.bProcessList.ButtonActive = true;
            this.bProcessList.Image = global::DalvaRio.ProcessManager.Properties.Resources.BtnList;
            this.bProcessList.ImageActive = global::DalvaRio.ProcessManager.Properties.Resources.BtnListActive;
            this.bProcessList.ImageDown = global::DalvaRio.ProcessManager.Properties.Resources.BtnListDown;
            this.bProcessList.ImageOver = global::DalvaRio.ProcessManager.Properties.Resources.BtnListOver;
            this.bProcessList.Location = new System.Drawing.Point(12, 12);
            this.bProcessList.Name = "bProcessList";
            this.bProcessList.Size = new System.Drawing.Size(80, 48);
            this.bProcessList.TabIndex = 1;
            this.bProcessList.Text = "wpmButton1";
            this.bProcessList.Click += new System.EventHandler(this.bProcessList_Click);
            // 
            // About
            // 
            this.About.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.About.BackColor = System.Drawing.Color.Transparent;
            this.About.Location = new System.Drawing.Point(12, 66);
            this.About.Name = "About";
            this.About.Size = new System.Drawing.Size(596, 254);
            this.About.TabIndex = 7;
            this.About.Visible = false;
            // 
            // ActivityLog
            // 
            this.ActivityLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ActivityLog.BackColor = System.Drawing.Color.Transparent;
            this.ActivityLog.Location = new System.Drawing.Point(12, 66);
            this.ActivityLog.Name = "ActivityLog";
            this.ActivityLog.Size = new System.Drawing.Size(596, 253);
            this.ActivityLog.TabIndex = 6;
            this.ActivityLog.Visible = false;
            // 
            // ProfilsList
            // 
            this.ProfilsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ProfilsList.BackColor = System.Drawing.Color.Transparent;
            this.ProfilsList.Location = new System.Drawing.Point(12, 66);
            this.ProfilsList.Name = "ProfilsList";
            this.ProfilsList.Size = new System.Drawing.Size(596, 253);
            this.ProfilsList.TabIndex = 5;
            this.ProfilsList.Visible = false;
            // 
            // ProcessList
            // 
            this.ProcessList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ProcessList.BackColor = System.Drawing.Color.Transparent;
            this.ProcessList.ColumnOrder = null;
            this.ProcessList.Location = new System.Drawing.Point(12, 66);
            this.ProcessList.Name = "ProcessList";
            this.ProcessList.Size = new System.Drawing.Size(596, 253);
            this.ProcessList.TabIndex = 0;
            this.ProcessList.ProcessEnded += new DalvaRio.ProcessManager.Logic.Processes.ProcessEventHandler(this.ProcessList_ProcessEnded);
            this.ProcessList.ProcessStarted += new DalvaRio.ProcessManager.Logic.Processes.ProcessEventHandler(this.ProcessList_ProcessStarted);
            // 
            // ServiceList
            // 
            this.ServiceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ServiceList.BackColor = System.Drawing.Color.Transparent;
            this.ServiceList.ColumnOrder = null;
            this.ServiceList.Location = new System.Drawing.Point(12, 66);
            this.ServiceList.Name = "ServiceList";
            this.ServiceList.Size = new System.Drawing.Size(596, 253);
            this.ServiceList.TabIndex = 3;
            this.ServiceList.Visible = false;
            this.ServiceList.ShowProcesses += new DalvaRio.ProcessManager.Logic.Processes.ProcessesEventHandler(this.ServiceList_ShowProcesses);
            //
            // ProcessInfo
            // 
            this.ProcessInfo.ProcessRefreshRate = 1F;
            // 
            // NotifyIcon
            //
            this.NotifyIcon.ContextMenu = null;
            this.NotifyIcon.ContextMenuClassic = null;
            this.NotifyIcon.Visible = false;
            this.NotifyIcon.Click += new System.EventHandler(this.NotifyIcon_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(620, 345);
            this.Controls.Add(this.Settings);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.bSettings);
            this.Controls.Add(this.bAbout);
            this.Controls.Add(this.bLog);
            this.Controls.Add(this.bFilter);
            this.Controls.Add(this.bExecute);
            this.Controls.Add(this.bServiceList);
            this.Controls.Add(this.bProcessList);
            this.Controls.Add(this.About);
            this.Controls.Add(this.ActivityLog);
            this.Controls.Add(this.ProfilsList);
            this.Controls.Add(this.ProcessList);
            this.Controls.Add(this.ServiceList);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(628, 379);
            this.Name = "MainForm";
            this.Text = "Process Manager";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
