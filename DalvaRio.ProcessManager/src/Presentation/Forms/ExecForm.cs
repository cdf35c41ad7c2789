using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DalvaRio.Controls;
using DalvaRio.Core;

namespace DalvaRio.ProcessManager.Presentation.Forms {
	/// <summary>
	/// The run dialog. MainForm calls Init once with Config.LastExecutedFiles and then reuses the
	/// form with ShowDialog; Run starts the command line and keeps it first in that list.
	/// </summary>
	public class ExecForm : Form {
		//Components
		private System.ComponentModel.IContainer components = null;
		private Label lblCommand;
		private ComboBoxEx cbCommand;
		private ToolStrip toolbar;
		private ToolStripButton bBrowse;
		private ToolStripButton bCancel;
		private ToolStripButton bRun;
		private OpenFileDialog ofd;

		//Attributes
		private ArrayList LastExecutedFiles;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form
		private void InitializeComponent() {
			this.lblCommand = new System.Windows.Forms.Label();
			this.cbCommand = new DalvaRio.Controls.ComboBoxEx();
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.bBrowse = new System.Windows.Forms.ToolStripButton();
			this.bCancel = new System.Windows.Forms.ToolStripButton();
			this.bRun = new System.Windows.Forms.ToolStripButton();
			this.ofd = new System.Windows.Forms.OpenFileDialog();
			this.toolbar.SuspendLayout();
			this.SuspendLayout();
			//
			//lblCommand
			//
			this.lblCommand.AutoSize = true;
			this.lblCommand.Location = new System.Drawing.Point(12, 12);
			this.lblCommand.Name = "lblCommand";
			this.lblCommand.TabIndex = 0;
			this.lblCommand.Text = "Type the program to run, followed by its arguments:";
			//
			//cbCommand
			//
			this.cbCommand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cbCommand.ItemHeight = 16;
			this.cbCommand.Location = new System.Drawing.Point(12, 32);
			this.cbCommand.Name = "cbCommand";
			this.cbCommand.Size = new System.Drawing.Size(376, 22);
			this.cbCommand.TabIndex = 1;
			//
			//toolbar
			//
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bBrowse,
			this.bCancel,
			this.bRun});
			this.toolbar.Location = new System.Drawing.Point(0, 68);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(400, 25);
			this.toolbar.TabIndex = 2;
			this.toolbar.Text = "toolStrip1";
			//
			//bBrowse
			//
			this.bBrowse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bBrowse.Name = "bBrowse";
			this.bBrowse.Size = new System.Drawing.Size(57, 22);
			this.bBrowse.Text = "Browse...";
			this.bBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			//
			//bCancel
			//
			this.bCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.bCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(47, 22);
			this.bCancel.Text = "Cancel";
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			//
			//bRun
			//
			this.bRun.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.bRun.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bRun.Name = "bRun";
			this.bRun.Size = new System.Drawing.Size(32, 22);
			this.bRun.Text = "Run";
			this.bRun.Click += new System.EventHandler(this.bRun_Click);
			//
			//ofd
			//
			this.ofd.Filter = "Programs (*.exe)|*.exe|All files (*.*)|*.*";
			//
			//ExecForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(400, 93);
			this.Controls.Add(this.lblCommand);
			this.Controls.Add(this.cbCommand);
			this.Controls.Add(this.toolbar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExecForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Run";
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region public methods
		public ExecForm() {
			InitializeComponent();
		}
		/// <summary>
		/// Keeps the caller's list, not a copy: Run changes it in place, so Config saves it.
		/// </summary>
		public void Init(ArrayList lastExecutedFiles) {
			this.LastExecutedFiles = lastExecutedFiles;
			FillList();
		}
		#endregion

		#region private methods
		private void FillList() {
			cbCommand.Items.Clear();
			foreach (string line in LastExecutedFiles)
				cbCommand.Items.Add(new CommandLine(line));
			if (cbCommand.Items.Count > 0)
				cbCommand.SelectedIndex = 0;
		}
		/// <summary>
		/// A quoted program runs to its closing quote; an unquoted one to the first space. The
		/// rest of the line is returned in args.
		/// </summary>
		private static string SplitCommandLine(string line, out string args) {
			string file;
			if (line.StartsWith("\"")) {
				file = DALDADEXCommandLineParser.GetFileName(line);
				args = line.Substring(Math.Min(file.Length + 2, line.Length)).Trim();
			} else {
				int i = line.IndexOf(' ');
				file = (i < 0) ? line : line.Substring(0, i);
				args = (i < 0) ? "" : line.Substring(i + 1).Trim();
			}
			return file;
		}
		#endregion

		#region private handles
		private void bBrowse_Click(object sender, EventArgs e) {
			if (ofd.ShowDialog(this) == DialogResult.OK) {
				cbCommand.Text = (ofd.FileName.IndexOf(' ') < 0) ? ofd.FileName : "\"" + ofd.FileName + "\"";
			}
		}
		private void bCancel_Click(object sender, EventArgs e) {
			Close();
		}
		private void bRun_Click(object sender, EventArgs e) {
			string line = cbCommand.Text.Trim();
			if (line == "") {
				ErrorBox.Show(this, "Type the program to run.");
				return;
			}
			string args;
			string file = SplitCommandLine(line, out args);
			try {
				Process.Start(new ProcessStartInfo(file, args));
			} catch (Exception ex) {
				ErrorBox.Show(this, "Cannot run \"" + line + "\": " + ex.Message);
				return;
			}
			LastExecutedFiles.Remove(line);
			LastExecutedFiles.Insert(0, line);
			FillList();
			Close();
		}
		#endregion

		/// <summary>
		/// A combo item: the command line with the icon of its program.
		/// </summary>
		private class CommandLine : IIconObject {
			private string line;
			private Icon icon;
			public CommandLine(string line) {
				string args;
				this.line = line;
				this.icon = Program.IconCache.GetIcon(SplitCommandLine(line, out args));
			}
			public Icon Icon {
				get { return icon; }
				set { icon = value; }
			}
			public override string ToString() {
				return line;
			}
		}
	}
}
