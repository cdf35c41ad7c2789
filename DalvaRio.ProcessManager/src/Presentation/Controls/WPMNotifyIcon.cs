using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Presentation.Forms;

namespace DalvaRio.ProcessManager.Presentation.Controls {
	/// <summary>
	/// The tray icon MainForm shows while it is minimised, with the program's icon and name.
	/// </summary>
	public class WPMNotifyIcon : Component {
		//Components
		private System.ComponentModel.IContainer components;
		private NotifyIcon notifyIcon;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			// The program's icon is the main form's, so both come from the same resource.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			//
			//notifyIcon
			//
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.notifyIcon.Text = Application.ProductName;
			this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);

		}
		#endregion

		#region public properties
		public bool Visible {
			get { return notifyIcon.Visible; }
			set { notifyIcon.Visible = value; }
		}
		public ContextMenuStrip ContextMenu {
			get { return notifyIcon.ContextMenuStrip; }
			set { notifyIcon.ContextMenuStrip = value; }
		}
		public ContextMenu ContextMenuClassic {
			get { return notifyIcon.ContextMenu; }
			set { notifyIcon.ContextMenu = value; }
		}
		#endregion

		#region events
		public event EventHandler Click;
		#endregion

		#region public methods
		public WPMNotifyIcon() {
			InitializeComponent();
		}
		#endregion

		#region private handles
		private void notifyIcon_Click(object sender, EventArgs e) {
			if (Click != null)
				Click(this, EventArgs.Empty);
		}
		#endregion
	}
}
