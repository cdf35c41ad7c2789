using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using DalvaRio.Controls;
using DalvaRio.ProcessManager.Logic.Persistence;

namespace DalvaRio.ProcessManager.Presentation.Controls {
	/// <summary>
	/// The settings panel. LoadConfig fills the controls from Config; Apply writes them back,
	/// updates the start-up and Task Manager registry values and raises ConfigApplied.
	/// </summary>
	public class Settings : UserControl {
		//constants
		private const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
		private const string TASKMGR_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options\taskmgr.exe";
		//Components
		private System.ComponentModel.IContainer components = null;
		private ToolStrip toolbar;
		private ToolStripButton bApply;
		private GroupBox grpNotification;
		private CheckBox chkNotificationEnabled;
		private CheckBox chkNotificationDontShowKnown;
		private Label lblShowTime;
		private NumericUpDown numShowTime;
		private GroupBox grpStartup;
		private CheckBox chkSilentStart;
		private CheckBox chkStartWithWindows;
		private CheckBox chkReplaceTaskMgr;
		private GroupBox grpInterval;
		private Label lblIntervalProcess;
		private NumericUpDown numIntervalProcess;
		private Label lblIntervalService;
		private NumericUpDown numIntervalService;
		private Label lblIntervalRate;
		private ComboBox cbIntervalRate;

		//Attributes
		private Config Config;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants
		private void InitializeComponent() {
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.bApply = new System.Windows.Forms.ToolStripButton();
			this.grpNotification = new System.Windows.Forms.GroupBox();
			this.chkNotificationEnabled = new System.Windows.Forms.CheckBox();
			this.chkNotificationDontShowKnown = new System.Windows.Forms.CheckBox();
			this.lblShowTime = new System.Windows.Forms.Label();
			this.numShowTime = new System.Windows.Forms.NumericUpDown();
			this.grpStartup = new System.Windows.Forms.GroupBox();
			this.chkSilentStart = new System.Windows.Forms.CheckBox();
			this.chkStartWithWindows = new System.Windows.Forms.CheckBox();
			this.chkReplaceTaskMgr = new System.Windows.Forms.CheckBox();
			this.grpInterval = new System.Windows.Forms.GroupBox();
			this.lblIntervalProcess = new System.Windows.Forms.Label();
			this.numIntervalProcess = new System.Windows.Forms.NumericUpDown();
			this.lblIntervalService = new System.Windows.Forms.Label();
			this.numIntervalService = new System.Windows.Forms.NumericUpDown();
			this.lblIntervalRate = new System.Windows.Forms.Label();
			this.cbIntervalRate = new System.Windows.Forms.ComboBox();
			this.toolbar.SuspendLayout();
			this.grpNotification.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numShowTime)).BeginInit();
			this.grpStartup.SuspendLayout();
			this.grpInterval.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numIntervalProcess)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numIntervalService)).BeginInit();
			this.SuspendLayout();
			//
			//toolbar
			//
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bApply});
			this.toolbar.Location = new System.Drawing.Point(0, 229);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(596, 25);
			this.toolbar.TabIndex = 3;
			this.toolbar.Text = "toolStrip1";
			//
			//bApply
			//
			this.bApply.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bApply.Name = "bApply";
			this.bApply.Size = new System.Drawing.Size(42, 22);
			this.bApply.Text = "Apply";
			this.bApply.Click += new System.EventHandler(this.bApply_Click);
			//
			//grpNotification
			//
			this.grpNotification.Controls.Add(this.chkNotificationEnabled);
			this.grpNotification.Controls.Add(this.chkNotificationDontShowKnown);
			this.grpNotification.Controls.Add(this.lblShowTime);
			this.grpNotification.Controls.Add(this.numShowTime);
			this.grpNotification.Location = new System.Drawing.Point(3, 3);
			this.grpNotification.Name = "grpNotification";
			this.grpNotification.Size = new System.Drawing.Size(192, 104);
			this.grpNotification.TabIndex = 0;
			this.grpNotification.TabStop = false;
			this.grpNotification.Text = "Notification";
			//
			//chkNotificationEnabled
			//
			this.chkNotificationEnabled.Location = new System.Drawing.Point(9, 19);
			this.chkNotificationEnabled.Name = "chkNotificationEnabled";
			this.chkNotificationEnabled.Size = new System.Drawing.Size(177, 20);
			this.chkNotificationEnabled.TabIndex = 0;
			this.chkNotificationEnabled.Text = "Notify new processes";
			//
			//chkNotificationDontShowKnown
			//
			this.chkNotificationDontShowKnown.Location = new System.Drawing.Point(9, 43);
			this.chkNotificationDontShowKnown.Name = "chkNotificationDontShowKnown";
			this.chkNotificationDontShowKnown.Size = new System.Drawing.Size(177, 20);
			this.chkNotificationDontShowKnown.TabIndex = 1;
			this.chkNotificationDontShowKnown.Text = "Not for known processes";
			//
			//lblShowTime
			//
			this.lblShowTime.Location = new System.Drawing.Point(9, 72);
			this.lblShowTime.Name = "lblShowTime";
			this.lblShowTime.Size = new System.Drawing.Size(105, 18);
			this.lblShowTime.TabIndex = 2;
			this.lblShowTime.Text = "Show for (seconds):";
			//
			//numShowTime
			//
			this.numShowTime.Location = new System.Drawing.Point(120, 70);
			this.numShowTime.Maximum = new decimal(new int[] {3600, 0, 0, 0});
			this.numShowTime.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numShowTime.Name = "numShowTime";
			this.numShowTime.Size = new System.Drawing.Size(60, 20);
			this.numShowTime.TabIndex = 3;
			this.numShowTime.Value = new decimal(new int[] {10, 0, 0, 0});
			//
			//grpStartup
			//
			this.grpStartup.Controls.Add(this.chkSilentStart);
			this.grpStartup.Controls.Add(this.chkStartWithWindows);
			this.grpStartup.Controls.Add(this.chkReplaceTaskMgr);
			this.grpStartup.Location = new System.Drawing.Point(201, 3);
			this.grpStartup.Name = "grpStartup";
			this.grpStartup.Size = new System.Drawing.Size(192, 104);
			this.grpStartup.TabIndex = 1;
			this.grpStartup.TabStop = false;
			this.grpStartup.Text = "Start-up";
			//
			//chkSilentStart
			//
			this.chkSilentStart.Location = new System.Drawing.Point(9, 19);
			this.chkSilentStart.Name = "chkSilentStart";
			this.chkSilentStart.Size = new System.Drawing.Size(177, 20);
			this.chkSilentStart.TabIndex = 0;
			this.chkSilentStart.Text = "Start in the tray";
			//
			//chkStartWithWindows
			//
			this.chkStartWithWindows.Location = new System.Drawing.Point(9, 43);
			this.chkStartWithWindows.Name = "chkStartWithWindows";
			this.chkStartWithWindows.Size = new System.Drawing.Size(177, 20);
			this.chkStartWithWindows.TabIndex = 1;
			this.chkStartWithWindows.Text = "Start with Windows";
			//
			//chkReplaceTaskMgr
			//
			this.chkReplaceTaskMgr.Location = new System.Drawing.Point(9, 67);
			this.chkReplaceTaskMgr.Name = "chkReplaceTaskMgr";
			this.chkReplaceTaskMgr.Size = new System.Drawing.Size(177, 20);
			this.chkReplaceTaskMgr.TabIndex = 2;
			this.chkReplaceTaskMgr.Text = "Replace the Task Manager";
			//
			//grpInterval
			//
			this.grpInterval.Controls.Add(this.lblIntervalProcess);
			this.grpInterval.Controls.Add(this.numIntervalProcess);
			this.grpInterval.Controls.Add(this.lblIntervalService);
			this.grpInterval.Controls.Add(this.numIntervalService);
			this.grpInterval.Controls.Add(this.lblIntervalRate);
			this.grpInterval.Controls.Add(this.cbIntervalRate);
			this.grpInterval.Location = new System.Drawing.Point(399, 3);
			this.grpInterval.Name = "grpInterval";
			this.grpInterval.Size = new System.Drawing.Size(194, 104);
			this.grpInterval.TabIndex = 2;
			this.grpInterval.TabStop = false;
			this.grpInterval.Text = "Refresh";
			//
			//lblIntervalProcess
			//
			this.lblIntervalProcess.Location = new System.Drawing.Point(9, 22);
			this.lblIntervalProcess.Name = "lblIntervalProcess";
			this.lblIntervalProcess.Size = new System.Drawing.Size(105, 18);
			this.lblIntervalProcess.TabIndex = 0;
			this.lblIntervalProcess.Text = "Processes (seconds):";
			//
			//numIntervalProcess
			//
			this.numIntervalProcess.Location = new System.Drawing.Point(120, 20);
			this.numIntervalProcess.Maximum = new decimal(new int[] {3600, 0, 0, 0});
			this.numIntervalProcess.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numIntervalProcess.Name = "numIntervalProcess";
			this.numIntervalProcess.Size = new System.Drawing.Size(60, 20);
			this.numIntervalProcess.TabIndex = 1;
			this.numIntervalProcess.Value = new decimal(new int[] {3, 0, 0, 0});
			//
			//lblIntervalService
			//
			this.lblIntervalService.Location = new System.Drawing.Point(9, 48);
			this.lblIntervalService.Name = "lblIntervalService";
			this.lblIntervalService.Size = new System.Drawing.Size(105, 18);
			this.lblIntervalService.TabIndex = 2;
			this.lblIntervalService.Text = "Services (seconds):";
			//
			//numIntervalService
			//
			this.numIntervalService.Location = new System.Drawing.Point(120, 46);
			this.numIntervalService.Maximum = new decimal(new int[] {3600, 0, 0, 0});
			this.numIntervalService.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numIntervalService.Name = "numIntervalService";
			this.numIntervalService.Size = new System.Drawing.Size(60, 20);
			this.numIntervalService.TabIndex = 3;
			this.numIntervalService.Value = new decimal(new int[] {60, 0, 0, 0});
			//
			//lblIntervalRate
			//
			this.lblIntervalRate.Location = new System.Drawing.Point(9, 74);
			this.lblIntervalRate.Name = "lblIntervalRate";
			this.lblIntervalRate.Size = new System.Drawing.Size(105, 18);
			this.lblIntervalRate.TabIndex = 4;
			this.lblIntervalRate.Text = "Watch rate:";
			//
			//cbIntervalRate
			//
			this.cbIntervalRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbIntervalRate.Items.AddRange(new object[] {
			"0.5 s",
			"1 s",
			"2 s"});
			this.cbIntervalRate.Location = new System.Drawing.Point(120, 72);
			this.cbIntervalRate.Name = "cbIntervalRate";
			this.cbIntervalRate.Size = new System.Drawing.Size(60, 21);
			this.cbIntervalRate.TabIndex = 5;
			//
			//Settings
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.grpNotification);
			this.Controls.Add(this.grpStartup);
			this.Controls.Add(this.grpInterval);
			this.Controls.Add(this.toolbar);
			this.Name = "Settings";
			this.Size = new System.Drawing.Size(596, 254);
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			this.grpNotification.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numShowTime)).EndInit();
			this.grpStartup.ResumeLayout(false);
			this.grpInterval.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numIntervalProcess)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numIntervalService)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region events
		public event EventHandler ConfigApplied;
		protected void OnConfigApplied() {
			if (ConfigApplied != null)
				ConfigApplied(this, EventArgs.Empty);
		}
		#endregion

		#region public methods
		public Settings() {
			InitializeComponent();
		}
		public void Init(Config config) {
			this.Config = config;
		}
		/// <summary>
		/// Fills the controls from Config. MainForm calls it each time the panel is shown.
		/// </summary>
		public void LoadConfig() {
			chkNotificationEnabled.Checked = Config.NotificationEnabled;
			chkNotificationDontShowKnown.Checked = Config.NotificationDontShowKnown;
			numShowTime.Value = Config.NotificationShowTime;
			chkSilentStart.Checked = Config.SilentStart;
			chkStartWithWindows.Checked = Config.StartWithWindows;
			chkReplaceTaskMgr.Checked = Config.ReplaceTaskMgr;
			numIntervalProcess.Value = Config.IntervalProcess;
			numIntervalService.Value = Config.IntervalService;
			// Like MainForm.Settings_ConfigApplied, any rate other than 0 or 1 stands for 2 s.
			cbIntervalRate.SelectedIndex = (Config.IntervalRate == 0 || Config.IntervalRate == 1) ? Config.IntervalRate : 2;
		}
		#endregion

		#region private handles
		private void bApply_Click(object sender, EventArgs e) {
			Config.NotificationEnabled = chkNotificationEnabled.Checked;
			Config.NotificationDontShowKnown = chkNotificationDontShowKnown.Checked;
			Config.NotificationShowTime = (int)numShowTime.Value;
			Config.SilentStart = chkSilentStart.Checked;
			Config.StartWithWindows = chkStartWithWindows.Checked;
			Config.ReplaceTaskMgr = chkReplaceTaskMgr.Checked;
			Config.IntervalProcess = (int)numIntervalProcess.Value;
			Config.IntervalService = (int)numIntervalService.Value;
			Config.IntervalRate = cbIntervalRate.SelectedIndex;
			try {
				ApplyRegistry();
			} catch (Exception ex) {
				ErrorBox.Show(this, ex.Message);
			}
			OnConfigApplied();
		}
		/// <summary>
		/// The Run value starts the program at logon (with -silent when SilentStart, which Program
		/// reads); the Debugger value makes Windows start the program instead of taskmgr.exe.
		/// </summary>
		private void ApplyRegistry() {
			string exe = "\"" + Application.ExecutablePath + "\"";
			SetRegistryValue(Registry.CurrentUser, RUN_KEY, Application.ProductName,
				Config.StartWithWindows ? exe + (Config.SilentStart ? " -silent" : "") : null);
			SetRegistryValue(Registry.LocalMachine, TASKMGR_KEY, "Debugger", Config.ReplaceTaskMgr ? exe : null);
		}
		/// <summary>
		/// A null value removes the name; the key is only created to write a value.
		/// </summary>
		private static void SetRegistryValue(RegistryKey root, string path, string name, string value) {
			RegistryKey key = (value != null) ? root.CreateSubKey(path) : root.OpenSubKey(path, true);
			if (key == null)
				return;
			if (value != null)
				key.SetValue(name, value);
			else
				key.DeleteValue(name, false);
			key.Close();
		}
		#endregion
	}
}
