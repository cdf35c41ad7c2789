using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DalvaRio.Controls;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;

namespace DalvaRio.ProcessManager.Presentation.Controls {
	public class ProcessList : UserControl {
		//constants
		private const int COL_ICON = 0;
		/// <summary>
		/// These index cells by the order of the AddRange in InitializeComponent, which stays fixed
		/// when the user drags columns, so they must follow that list rather than the shown order.
		/// </summary>
		private const int COL_NAME = 1;
		private const int COL_PID = 2;
		private const int COL_DESCRIPTION = 3;
		private const int COL_PATH = 4;
		private const int COL_SERVICES = 5;
		//Components
		private System.ComponentModel.IContainer components;
		private ToolStrip toolbar;
		private ToolStripButton bKill;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton bKnown;
		private ToolStripButton bUnknown;
		private Timer timerRefresh;
		private DataGridView grid;
		private DataGridViewImageColumn colIcon;
		private DataGridViewTextBoxColumn colName;
		private DataGridViewTextBoxColumn colPID;
		private DataGridViewTextBoxColumn colDescription;
		private DataGridViewTextBoxColumn colPath;
		private DataGridViewTextBoxColumn colServices;

		//Attributes
		private ProcessInfo ProcessInfo;
		private KnownProcessList KnownProcesses;
		private ServiceInfo ServiceInfo;
		private GridColumnOrder columnOrder;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.bKill = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.bKnown = new System.Windows.Forms.ToolStripButton();
			this.bUnknown = new System.Windows.Forms.ToolStripButton();
			this.timerRefresh = new System.Windows.Forms.Timer(this.components);
			this.grid = new System.Windows.Forms.DataGridView();
			this.colIcon = new System.Windows.Forms.DataGridViewImageColumn();
			this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colServices = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toolbar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			//
			//toolbar
			//
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bKill,
			this.toolStripSeparator1,
			this.bKnown,
			this.bUnknown});
			this.toolbar.Location = new System.Drawing.Point(0, 462);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(605, 25);
			this.toolbar.TabIndex = 1;
			this.toolbar.Text = "toolStrip1";
			//
			//bKill
			//
			this.bKill.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bKill.Name = "bKill";
			this.bKill.Size = new System.Drawing.Size(30, 22);
			this.bKill.Text = "Kill";
			this.bKill.Click += new System.EventHandler(this.bKill_Click);
			//
			//toolStripSeparator1
			//
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			//
			//bKnown
			//
			this.bKnown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bKnown.Name = "bKnown";
			this.bKnown.Size = new System.Drawing.Size(45, 22);
			this.bKnown.Text = "Known";
			this.bKnown.Click += new System.EventHandler(this.bKnown_Click);
			//
			//bUnknown
			//
			this.bUnknown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bUnknown.Name = "bUnknown";
			this.bUnknown.Size = new System.Drawing.Size(60, 22);
			this.bUnknown.Text = "Unknown";
			this.bUnknown.Click += new System.EventHandler(this.bUnknown_Click);
			//
			//timerRefresh
			//
			this.timerRefresh.Interval = 3000;
			this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
			//
			//grid
			//
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.AllowUserToOrderColumns = true;
			this.grid.AllowUserToResizeRows = false;
			this.grid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colIcon,
			this.colName,
			this.colPID,
			this.colDescription,
			this.colPath,
			this.colServices});
			this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.GridColor = System.Drawing.SystemColors.Control;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.Name = "grid";
			this.grid.RowHeadersVisible = false;
			this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.grid.ShowCellErrors = false;
			this.grid.ShowEditingIcon = false;
			this.grid.ShowRowErrors = false;
			this.grid.Size = new System.Drawing.Size(605, 462);
			this.grid.TabIndex = 0;
			//
			//colIcon
			//
			this.colIcon.HeaderText = "";
			this.colIcon.Name = "colIcon";
			this.colIcon.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
			this.colIcon.Width = 22;
			//
			//colName
			//
			this.colName.HeaderText = "Name";
			this.colName.Name = "colName";
			this.colName.Width = 110;
			//
			//colPID
			//
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.colPID.DefaultCellStyle = dataGridViewCellStyle2;
			this.colPID.HeaderText = "PID";
			this.colPID.Name = "colPID";
			this.colPID.Width = 50;
			//
			//colDescription
			//
			this.colDescription.HeaderText = "Description";
			this.colDescription.Name = "colDescription";
			this.colDescription.Width = 150;
			//
			//colPath
			//
			this.colPath.HeaderText = "Path";
			this.colPath.Name = "colPath";
			this.colPath.Width = 200;
			//
			//colServices
			//
			this.colServices.HeaderText = "Services";
			this.colServices.Name = "colServices";
			this.colServices.Width = 150;
			//
			//ProcessList
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.grid);
			this.Controls.Add(this.toolbar);
			this.DoubleBuffered = true;
			this.Name = "ProcessList";
			this.Size = new System.Drawing.Size(605, 487);
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region public properties
		/// <summary>
		/// The setter hands the grid to the order and applies its saved display indexes; the getter
		/// returns the same object, which then reads the current order when it is saved.
		/// </summary>
		public GridColumnOrder ColumnOrder {
			get { return columnOrder; }
			set {
				columnOrder = value;
				if(columnOrder!=null) {
					columnOrder.Init(grid);
					columnOrder.ApplyIndexes();
				}
			}
		}
		#endregion

		#region events
		/// <summary>
		/// Raised on the control's thread for every started process, also while the list is hidden
		/// or paused.
		/// </summary>
		public event ProcessEventHandler ProcessStarted;
		public event ProcessEventHandler ProcessEnded;
		protected void OnProcessStarted(ProcessEventArgs e) {
			if (ProcessStarted != null)
				ProcessStarted(this, e);
		}
		protected void OnProcessEnded(ProcessEventArgs e) {
			if (ProcessEnded != null)
				ProcessEnded(this, e);
		}
		#endregion

		#region public methods
		public ProcessList() {
			InitializeComponent();
			ApplyColors();
		}
		/// <summary>
		/// Fills the grid from a new snapshot and starts the periodic refresh, since the process list
		/// is the panel shown first.
		/// </summary>
		public void Init(ProcessInfo pi, KnownProcessList kpl, ServiceInfo si) {
			this.ProcessInfo = pi;
			this.KnownProcesses = kpl;
			this.ServiceInfo = si;
			// Each call subscribes again, so a second Init would handle and re-raise every watcher
			// event twice.
			ProcessInfo.Started+=new ProcessEventHandler(ProcessInfo_Started);
			ProcessInfo.Terminated+=new ProcessEventHandler(ProcessInfo_Terminated);
			// Subscribing before the first snapshot means a process starting in between is seen by
			// the event or by the snapshot, and FindRow keeps it to one row.
			RefreshList();
			timerRefresh.Start();
		}
		public void ApplyConfig(Config config) {
			// The setting is in seconds: 3 gives the designer's 3000 ms. Zero or less makes the
			// Interval setter throw.
			timerRefresh.Interval=config.IntervalProcess*1000;
			ApplyColors();
			// Row colors were written per row from the old settings, so each row is colored again.
			foreach(DataGridViewRow row in grid.Rows)
				SetRowColor(row);
		}
		public void Pause() {
			timerRefresh.Stop();
		}
		public void Resume() {
			// Refreshing first shows the current list at once instead of after a full interval.
			RefreshList();
			timerRefresh.Start();
		}
		/// <summary>
		/// Selects the rows of these processes by PID and scrolls to the first one found.
		/// </summary>
		public void SetSelectedProcesses(ArrayList processes) {
			grid.ClearSelection();
			bool first=true;
			foreach(DALDADEXProcess pro in processes) {
				DataGridViewRow row=FindRow(pro.ID);
				if(row==null)
					continue;
				if(first) {
					// Setting the current cell selects its row alone, so it comes before the others.
					grid.CurrentCell=row.Cells[COL_NAME];
					grid.FirstDisplayedScrollingRowIndex=row.Index;
					first=false;
				}
				row.Selected=true;
			}
		}
		#endregion

		#region private methods
		private void ApplyColors() {
			grid.DefaultCellStyle.BackColor=Config.CellBackColor;
			grid.DefaultCellStyle.ForeColor=Config.CellForeColor;
			grid.DefaultCellStyle.SelectionBackColor=Config.CellSelectionBackColor;
			grid.DefaultCellStyle.SelectionForeColor=Config.CellSelectionForeColor;
			grid.AlternatingRowsDefaultCellStyle.BackColor=Config.AlternateCellBackColor;
		}
		/// <summary>
		/// Takes a new snapshot: rows of ended processes go, rows of known ones are updated and new
		/// processes get a row. This also catches what the watcher's events missed.
		/// </summary>
		private void RefreshList() {
			DALDADEXProcess.RefreshProcesses();
			// Keyed by PID; a repeated ID keeps the last process read.
			Hashtable procs=new Hashtable();
			foreach(DALDADEXProcess pro in DALDADEXProcess.GetProcesses())
				procs[pro.ID]=pro;
			// Walks backwards so RemoveAt does not shift rows still to visit.
			for(int i=grid.Rows.Count-1;i>=0;i--) {
				DataGridViewRow row=grid.Rows[i];
				// A missing PID gives null from the Hashtable, which marks the row of an ended
				// process.
				DALDADEXProcess pro=(DALDADEXProcess)procs[(int)row.Cells[COL_PID].Value];
				if(pro==null) {
					grid.Rows.RemoveAt(i);
				} else {
					pro.KnownProcess=KnownProcesses.IsSafe(pro);
					// Only Tag, services and color follow the new snapshot; icon, name,
					// description and path keep what AddProcess wrote.
					row.Tag=pro;
					row.Cells[COL_SERVICES].Value=ServiceInfo.GetServiceName(pro.ID);
					SetRowColor(row);
					// Matched entries leave the table, so only new processes remain for the loop
					// below.
					procs.Remove(pro.ID);
				}
			}
			foreach(DALDADEXProcess pro in procs.Values)
				AddProcess(pro);
		}
		private DataGridViewRow AddProcess(DALDADEXProcess pro) {
			pro.KnownProcess=KnownProcesses.IsSafe(pro);
			int ind=grid.Rows.Add();
			DataGridViewRow row=grid.Rows[ind];
			row.Tag=pro;
			row.Cells[COL_ICON].Value=pro.ProcessIcon.ToBitmap();
			row.Cells[COL_NAME].Value=pro.ProcessName;
			row.Cells[COL_PID].Value=pro.ID;
			row.Cells[COL_DESCRIPTION].Value=GetDescription(pro);
			row.Cells[COL_PATH].Value=pro.CompleteProcessPath;
			row.Cells[COL_SERVICES].Value=ServiceInfo.GetServiceName(pro.ID);
			SetRowColor(row);
			return row;
		}
		/// <summary>
		/// Reads the description as ActivityLog.WriteProcess does; processes with ID 8 or less, an
		/// empty description and any failure give the process name.
		/// </summary>
		private static string GetDescription(DALDADEXProcess pro) {
			try {
				if(pro.ID>8 && pro.Process.MainModule!=null) {
					string desc=pro.Process.MainModule.FileVersionInfo.FileDescription.Trim();
					if(desc!="")
						return desc;
				}
			} catch {
			}
			return pro.ProcessName;
		}
		private void SetRowColor(DataGridViewRow row) {
			// Tag must be set before this is called. A service process gets the service color even
			// when it is known.
			DALDADEXProcess pro=(DALDADEXProcess)row.Tag;
			if(pro.ServiceProcess)
				row.DefaultCellStyle.ForeColor=Config.ServiceProcessColor;
			else if(pro.KnownProcess)
				row.DefaultCellStyle.ForeColor=Config.KnownProcessColor;
			else
				row.DefaultCellStyle.ForeColor=Config.UnknownProcessColor;
		}
		private DataGridViewRow FindRow(int pid) {
			foreach(DataGridViewRow row in grid.Rows) {
				if((int)row.Cells[COL_PID].Value==pid)
					return row;
			}
			return null;
		}
		#endregion

		#region private handles
		/// <summary>
		/// Started and Terminated arrive on the watcher's thread and are re-posted to the control's
		/// thread as in ActivityLog. A failed post (no handle yet, or closing) drops the event; the
		/// next refresh picks up the row.
		/// </summary>
		private void ProcessInfo_Started(object sender,ProcessEventArgs e) {
			try {
				if(e.IsFromThread(this.GetType().FullName)) {
					e.CancelFromThread(this.GetType().FullName);
					// CancelFromThread comes first, so the re-posted call, with the same args,
					// runs the body instead of posting again.
					this.BeginInvoke(new ProcessEventHandler(ProcessInfo_Started),new object[]{sender,e});
					return;
				}
			} catch(Exception) {
				return;
			}
			DALDADEXProcess pro=e.Process;
			DataGridViewRow row=FindRow(pro.ID);
			// RefreshList may have added the row already; then only its process and color change.
			if(row==null) {
				AddProcess(pro);
			} else {
				pro.KnownProcess=KnownProcesses.IsSafe(pro);
				row.Tag=pro;
				SetRowColor(row);
			}
			OnProcessStarted(new ProcessEventArgs(false,pro));
		}
		private void ProcessInfo_Terminated(object sender,ProcessEventArgs e) {
			try {
				if(e.IsFromThread(this.GetType().FullName)) {
					e.CancelFromThread(this.GetType().FullName);
					this.BeginInvoke(new ProcessEventHandler(ProcessInfo_Terminated),new object[]{sender,e});
					return;
				}
			} catch(Exception) {
				return;
			}
			// Listeners get new args built from PID and name; the process is copied on its own and
			// may be null.
			ProcessEventArgs ex=new ProcessEventArgs(false,e.PID,e.Name);
			ex.Process=e.Process;
			DataGridViewRow row=FindRow(e.PID);
			if(row!=null) {
				// A process the snapshot no longer holds still has the one its row shows.
				if(ex.Process==null)
					ex.Process=(DALDADEXProcess)row.Tag;
				// The row goes before ProcessEnded is raised, so listeners see the list without
				// it.
				grid.Rows.Remove(row);
			}
			OnProcessEnded(ex);
		}
		private void timerRefresh_Tick(object sender,EventArgs e) {
			RefreshList();
		}
		private void bKill_Click(object sender,EventArgs e) {
			if(grid.SelectedRows.Count==0)
				return;
			string names="";
			// The refresh may change the selection while the confirmation is open, so exactly the
			// processes named in it are killed.
			ArrayList processes=new ArrayList();
			foreach(DataGridViewRow row in grid.SelectedRows) {
				processes.Add(row.Tag);
				names+="\n"+((DALDADEXProcess)row.Tag).ProcessName+" ("+((DALDADEXProcess)row.Tag).ID+")";
			}
			if(WarningBox.ShowYesNo(this,"Do you really want to kill these processes?"+names)!=DialogResult.Yes)
				return;
			foreach(DALDADEXProcess pro in processes) {
				try {
					// Each kill has its own try, so one failure does not stop the rest. Rows go
					// with the Terminated event or the next refresh.
					pro.Kill();
				} catch(Exception ex) {
					ErrorBox.Show(this,"Cannot kill "+pro.ProcessName+" ("+pro.ID+"): "+ex.Message);
				}
			}
		}
		private void bKnown_Click(object sender,EventArgs e) {
			foreach(DataGridViewRow row in grid.SelectedRows) {
				DALDADEXProcess pro=(DALDADEXProcess)row.Tag;
				KnownProcesses.Add(pro);
				pro.KnownProcess=true;
				SetRowColor(row);
			}
		}
		private void bUnknown_Click(object sender,EventArgs e) {
			foreach(DataGridViewRow row in grid.SelectedRows) {
				DALDADEXProcess pro=(DALDADEXProcess)row.Tag;
				KnownProcesses.Remove(pro);
				// Ids up to 8 and the idle and system names stay known.
				pro.KnownProcess=KnownProcesses.IsSafe(pro);
				SetRowColor(row);
			}
		}
		#endregion
	}
}
