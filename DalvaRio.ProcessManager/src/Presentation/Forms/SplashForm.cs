using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DalvaRio.ProcessManager.Presentation.Forms {
	/// <summary>
	/// The borderless start-up window with the program's name and version. Program shows it on
	/// its own thread until the main form runs.
	/// </summary>
	public class SplashForm : Form {
		//Components
		private System.ComponentModel.IContainer components = null;
		private Label lblName;
		private Label lblVersion;
		private Label lblLoading;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form
		private void InitializeComponent() {
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblLoading = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			//lblName
			//
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblName.ForeColor = System.Drawing.Color.White;
			this.lblName.Location = new System.Drawing.Point(12, 20);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(336, 36);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Process Manager";
			//
			//lblVersion
			//
			this.lblVersion.ForeColor = System.Drawing.Color.White;
			this.lblVersion.Location = new System.Drawing.Point(14, 60);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(334, 18);
			this.lblVersion.TabIndex = 1;
			this.lblVersion.Text = "Version";
			//
			//lblLoading
			//
			this.lblLoading.ForeColor = System.Drawing.Color.Gainsboro;
			this.lblLoading.Location = new System.Drawing.Point(14, 106);
			this.lblLoading.Name = "lblLoading";
			this.lblLoading.Size = new System.Drawing.Size(334, 18);
			this.lblLoading.TabIndex = 2;
			this.lblLoading.Text = "Loading...";
			//
			//SplashForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(95)))), ((int)(((byte)(145)))));
			this.ClientSize = new System.Drawing.Size(360, 140);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblLoading);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashForm";
			this.ResumeLayout(false);

		}
		#endregion

		#region public methods
		public SplashForm() {
			InitializeComponent();
			lblName.Text = Application.ProductName;
			// Invariant culture keeps "." as the separator and two decimals whatever the user's
			// locale, so 1.5 shows "Version 1.50".
			lblVersion.Text = "Version " + MainForm.VERSION.ToString("0.00", CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
