using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Presentation.Forms;

namespace DalvaRio.ProcessManager.Presentation.Controls {
	/// <summary>
	/// The panel shown by the About button: the program's name and version.
	/// </summary>
	public class About : UserControl {
		//Components
		private System.ComponentModel.IContainer components = null;
		private Label lblName;
		private Label lblVersion;
		private Label lblDescription;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants
		private void InitializeComponent() {
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			//lblName
			//
			this.lblName.AutoSize = true;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblName.Location = new System.Drawing.Point(16, 16);
			this.lblName.Name = "lblName";
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Process Manager";
			//
			//lblVersion
			//
			this.lblVersion.AutoSize = true;
			this.lblVersion.Location = new System.Drawing.Point(18, 48);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.TabIndex = 1;
			this.lblVersion.Text = "Version";
			//
			//lblDescription
			//
			this.lblDescription.AutoSize = true;
			this.lblDescription.Location = new System.Drawing.Point(18, 72);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.TabIndex = 2;
			this.lblDescription.Text = "Shows and controls the processes and services of this computer.";
			//
			//About
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblDescription);
			this.Name = "About";
			this.Size = new System.Drawing.Size(596, 254);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region public methods
		public About() {
			InitializeComponent();
			// The designer text is only a placeholder; the shown name always comes from
			// Application.ProductName.
			lblName.Text = Application.ProductName;
			// The version is formatted with the invariant culture, so 2.5 becomes "Version 2.50"
			// with a dot on every system locale.
			lblVersion.Text = "Version " + MainForm.VERSION.ToString("0.00", CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
