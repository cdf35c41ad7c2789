using System;
using System.Drawing;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Processes;

namespace DalvaRio.ProcessManager.Presentation.Forms.Notification {
	/// <summary>
	/// The small topmost popup MainForm shows for a new process, at the bottom right of the
	/// working area and above the notifications still open. It closes itself after the time given
	/// to Init. MainForm keeps these forms in an ArrayList and finds them by process id or by
	/// reference, so Equals matches both.
	/// </summary>
	public class ProcessNotificationForm : Form {
		//Components
		private System.ComponentModel.IContainer components;
		private PictureBox pbIcon;
		private Label lblName;
		private Label lblPath;
		private LinkLabel lnkShow;
		private Label lblState;
		private Timer tmClose;

		//Attributes
		private DALDADEXProcess Process;
		private int PID;
		private bool killed, killedByProfil;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lblName = new System.Windows.Forms.Label();
			this.lblPath = new System.Windows.Forms.Label();
			this.lnkShow = new System.Windows.Forms.LinkLabel();
			this.lblState = new System.Windows.Forms.Label();
			this.tmClose = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
			this.SuspendLayout();
			//
			//pbIcon
			//
			this.pbIcon.Location = new System.Drawing.Point(8, 8);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(32, 32);
			this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbIcon.TabIndex = 0;
			this.pbIcon.TabStop = false;
			//
			//lblName
			//
			this.lblName.AutoEllipsis = true;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblName.Location = new System.Drawing.Point(48, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(212, 16);
			this.lblName.TabIndex = 1;
			//
			//lblPath
			//
			this.lblPath.AutoEllipsis = true;
			this.lblPath.Location = new System.Drawing.Point(48, 26);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(212, 28);
			this.lblPath.TabIndex = 2;
			//
			//lnkShow
			//
			this.lnkShow.AutoSize = true;
			this.lnkShow.Location = new System.Drawing.Point(48, 58);
			this.lnkShow.Name = "lnkShow";
			this.lnkShow.TabIndex = 3;
			this.lnkShow.TabStop = true;
			this.lnkShow.Text = "Show process";
			this.lnkShow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkShow_LinkClicked);
			//
			//lblState
			//
			this.lblState.ForeColor = System.Drawing.Color.Maroon;
			this.lblState.Location = new System.Drawing.Point(136, 58);
			this.lblState.Name = "lblState";
			this.lblState.Size = new System.Drawing.Size(124, 16);
			this.lblState.TabIndex = 4;
			this.lblState.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//
			//tmClose
			//
			this.tmClose.Tick += new System.EventHandler(this.tmClose_Tick);
			//
			//ProcessNotificationForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Info;
			this.ClientSize = new System.Drawing.Size(268, 80);
			this.Controls.Add(this.pbIcon);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblPath);
			this.Controls.Add(this.lnkShow);
			this.Controls.Add(this.lblState);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ProcessNotificationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "New process";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region public properties
		/// <summary>
		/// Set when the process has ended while the notification is open.
		/// </summary>
		public bool Killed {
			get { return killed; }
			set { killed = value; ShowState(); }
		}
		/// <summary>
		/// Set when the selected profile ended the process.
		/// </summary>
		public bool KilledByProfil {
			get { return killedByProfil; }
			set { killedByProfil = value; ShowState(); }
		}
		#endregion

		#region events
		public event ProcessEventHandler LabelClicked;
		public event ProcessEventHandler NotifyFormClosed;
		protected void OnLabelClicked() {
			if (LabelClicked != null)
				LabelClicked(this, new ProcessEventArgs(false, Process));
		}
		protected void OnNotifyFormClosed() {
			if (NotifyFormClosed != null)
				NotifyFormClosed(this, new ProcessEventArgs(false, Process));
		}
		#endregion

		#region public methods
		public ProcessNotificationForm() {
			InitializeComponent();
		}
		/// <summary>
		/// Must run before Show: the form closes itself the given milliseconds after it is shown.
		/// </summary>
		public void Init(DALDADEXProcess process, int milliseconds) {
			this.Process = process;
			this.PID = process.ID;
			pbIcon.Image = process.ProcessIcon.ToBitmap();
			lblName.Text = process.ProcessName + " (PID " + process.ID + ")";
			lblPath.Text = process.CompleteProcessPath;
			tmClose.Interval = milliseconds;
		}
		/// <summary>
		/// An int matches the notified process's id, so a list of these forms can be searched by
		/// PID; anything else matches only this form itself.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is int)
				return PID == (int)obj;
			return base.Equals(obj);
		}
		public override int GetHashCode() {
			return PID;
		}
		#endregion

		#region overridden methods
		protected override bool ShowWithoutActivation {
			get { return true; }
		}
		/// <summary>
		/// Placed at the bottom right of the working area, or above the highest notification still
		/// open; when that leaves the screen it starts again at the bottom.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			Rectangle wa = Screen.PrimaryScreen.WorkingArea;
			int top = wa.Bottom - Height;
			foreach (Form f in Application.OpenForms) {
				if (f is ProcessNotificationForm && f != this && f.Top - Height < top)
					top = f.Top - Height;
			}
			if (top < wa.Top)
				top = wa.Bottom - Height;
			Location = new Point(wa.Right - Width, top);
			tmClose.Start();
			base.OnLoad(e);
		}
		protected override void OnFormClosed(FormClosedEventArgs e) {
			tmClose.Stop();
			base.OnFormClosed(e);
			OnNotifyFormClosed();
		}
		#endregion

		#region private handles
		private void ShowState() {
			lblState.Text = killedByProfil ? "Ended by the profile" : killed ? "Process ended" : "";
			// An ended process can no longer be shown in the process list.
			lnkShow.Enabled = !killed;
		}
		private void lnkShow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			OnLabelClicked();
		}
		private void tmClose_Tick(object sender, EventArgs e) {
			Close();
		}
		#endregion
	}
}
