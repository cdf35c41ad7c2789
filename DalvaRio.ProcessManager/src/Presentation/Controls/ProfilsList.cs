using System;
using System.Drawing;
using System.Windows.Forms;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Profils;

namespace DalvaRio.ProcessManager.Presentation.Controls {
	/// <summary>
	/// The profiles panel: the profiles with their comment and state. Selecting one makes it the
	/// selected profil, and Activate / Desactivate act on that one.
	/// </summary>
	public class ProfilsList : UserControl {
		//constants
		private const int COL_STATE = 2;
		//Components
		private System.ComponentModel.IContainer components = null;
		private ListView list;
		private ColumnHeader colName;
		private ColumnHeader colComment;
		private ColumnHeader colState;
		private ToolStrip toolbar;
		private ToolStripButton bActivate;
		private ToolStripButton bDesactivate;

		//Attributes
		private ProfilManager ProfilManager;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants
		private void InitializeComponent() {
			this.list = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colComment = new System.Windows.Forms.ColumnHeader();
			this.colState = new System.Windows.Forms.ColumnHeader();
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.bActivate = new System.Windows.Forms.ToolStripButton();
			this.bDesactivate = new System.Windows.Forms.ToolStripButton();
			this.toolbar.SuspendLayout();
			this.SuspendLayout();
			//
			//list
			//
			this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colName,
			this.colComment,
			this.colState});
			this.list.FullRowSelect = true;
			this.list.HideSelection = false;
			this.list.Location = new System.Drawing.Point(3, 3);
			this.list.MultiSelect = false;
			this.list.Name = "list";
			this.list.Size = new System.Drawing.Size(590, 222);
			this.list.TabIndex = 0;
			this.list.UseCompatibleStateImageBehavior = false;
			this.list.View = System.Windows.Forms.View.Details;
			this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
			//
			//colName
			//
			this.colName.Text = "Profile";
			this.colName.Width = 150;
			//
			//colComment
			//
			this.colComment.Text = "Comment";
			this.colComment.Width = 330;
			//
			//colState
			//
			this.colState.Text = "State";
			this.colState.Width = 90;
			//
			//toolbar
			//
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bActivate,
			this.bDesactivate});
			this.toolbar.Location = new System.Drawing.Point(0, 228);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(596, 25);
			this.toolbar.TabIndex = 1;
			this.toolbar.Text = "toolStrip1";
			//
			//bActivate
			//
			this.bActivate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bActivate.Enabled = false;
			this.bActivate.Name = "bActivate";
			this.bActivate.Size = new System.Drawing.Size(51, 22);
			this.bActivate.Text = "Activate";
			this.bActivate.Click += new System.EventHandler(this.bActivate_Click);
			//
			//bDesactivate
			//
			this.bDesactivate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bDesactivate.Enabled = false;
			this.bDesactivate.Name = "bDesactivate";
			this.bDesactivate.Size = new System.Drawing.Size(67, 22);
			this.bDesactivate.Text = "Desactivate";
			this.bDesactivate.Click += new System.EventHandler(this.bDesactivate_Click);
			//
			//ProfilsList
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.list);
			this.Controls.Add(this.toolbar);
			this.Name = "ProfilsList";
			this.Size = new System.Drawing.Size(596, 253);
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region public methods
		public ProfilsList() {
			InitializeComponent();
		}
		public void Init(ProfilManager pm, ServiceInfo si) {
			this.ProfilManager = pm;
			ProfilManager.ProfilActivated += new ProfilActivatedEventHandler(ProfilManager_ProfilActivated);
			ProfilManager.ProfilDesactivated += new ProfilDesactivatedEventHandler(ProfilManager_ProfilDesactivated);
			foreach (Profil pro in ProfilManager.Profils) {
				// The empty third text gives each item the state subitem that ShowStates writes
				// into at COL_STATE.
				ListViewItem item = new ListViewItem(new string[] { pro.Name, pro.Comment, "" });
				item.Tag = pro;
				// Restores the manager's selected profile in the list.
				item.Selected = pro.Equals(ProfilManager.SelectedProfil);
				list.Items.Add(item);
			}
			// Both buttons start disabled; ShowStates sets them and the list lock from the current
			// state.
			ShowStates();
		}
		#endregion

		#region private handles
		/// <summary>
		/// Writes each profile's state and enables the buttons for the selected one. The
		/// selection cannot change while the selected profile is not inactive, so the list is
		/// locked then.
		/// </summary>
		private void ShowStates() {
			foreach (ListViewItem item in list.Items)
				item.SubItems[COL_STATE].Text = ((Profil)item.Tag).State.ToString();
			list.Enabled = ProfilManager.SelectedProfilState == ProfilState.Inactive;
			bActivate.Enabled = ProfilManager.SelectedProfil != null && ProfilManager.SelectedProfilState == ProfilState.Inactive;
			bDesactivate.Enabled = ProfilManager.SelectedProfilState == ProfilState.Active;
		}
		private void list_SelectedIndexChanged(object sender, EventArgs e) {
			// A ListView raises this when an item is deselected too, with nothing selected, so
			// null is passed as a normal value.
			ProfilManager.SetSelectedProfil(list.SelectedItems.Count > 0 ? (Profil)list.SelectedItems[0].Tag : null);
			ShowStates();
		}
		private void bActivate_Click(object sender, EventArgs e) {
			ProfilManager.ActivateSelectedProfil();
			// The profile works on a worker thread; ProfilActivated shows the new state.
			bActivate.Enabled = false;
			list.Enabled = false;
		}
		private void bDesactivate_Click(object sender, EventArgs e) {
			ProfilManager.DesactivateSelectedProfil();
			// The list stays locked; ProfilDesactivated calls ShowStates, which unlocks it once
			// the profile is inactive.
			bDesactivate.Enabled = false;
		}
		/// <summary>
		/// Raised on the profile's worker thread: re-posted once to the control's thread, as
		/// ActivityLog does.
		/// </summary>
		private void ProfilManager_ProfilActivated(object sender, ProfilActivatedEventArgs e) {
			if (e.IsFromThread(this.GetType().FullName)) {
				e.CancelFromThread(this.GetType().FullName);
				this.BeginInvoke(new ProfilActivatedEventHandler(ProfilManager_ProfilActivated), new object[] { sender, e });
				return;
			}
			ShowStates();
		}
		private void ProfilManager_ProfilDesactivated(object sender, ProfilDesactivatedEventArgs e) {
			if (e.IsFromThread(this.GetType().FullName)) {
				e.CancelFromThread(this.GetType().FullName);
				this.BeginInvoke(new ProfilDesactivatedEventHandler(ProfilManager_ProfilDesactivated), new object[] { sender, e });
				return;
			}
			ShowStates();
		}
		#endregion
	}
}
