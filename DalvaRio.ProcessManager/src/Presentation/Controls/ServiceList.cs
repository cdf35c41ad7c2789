using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DalvaRio.Controls;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Services;

namespace DalvaRio.ProcessManager.Presentation.Controls {
	public class ServiceList : UserControl {
		//constants
		private const int COL_ICON = 0;
		/// <summary>
		/// Cell indexes follow the AddRange order in InitializeComponent, not the shown order.
		/// COL_SERVICENAME is the key RefreshList matches rows on.
		/// </summary>
		private const int COL_NAME = 1;
		private const int COL_SERVICENAME = 2;
		private const int COL_STATUS = 3;
		private const int COL_STARTMODE = 4;
		private const int COL_TYPE = 5;
		private const int COL_PID = 6;
		private const int COL_DESCRIPTION = 7;
		private const int COL_PATH = 8;
		//Components
		private System.ComponentModel.IContainer components;
		private ToolStrip toolbar;
		private ToolStripButton bStart;
		private ToolStripButton bStop;
		private ToolStripButton bRestart;
		private ToolStripButton bPause;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton bShowProcess;
		/// <summary>
		/// Fully named because System.Threading also has a Timer.
		/// </summary>
		private System.Windows.Forms.Timer timerRefresh;
		private DataGridView grid;
		private DataGridViewImageColumn colIcon;
		private DataGridViewTextBoxColumn colName;
		private DataGridViewTextBoxColumn colServiceName;
		private DataGridViewTextBoxColumn colStatus;
		private DataGridViewTextBoxColumn colStartMode;
		private DataGridViewTextBoxColumn colType;
		private DataGridViewTextBoxColumn colPID;
		private DataGridViewTextBoxColumn colDescription;
		private DataGridViewTextBoxColumn colPath;

		//Attributes
		private ServiceInfo ServiceInfo;
		private GridColumnOrder columnOrder;
		/// <summary>
		/// Carries the action's error text back to the control's thread; null means it succeeded.
		/// </summary>
		private delegate void ServiceActionDoneHandler(string error);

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
			this.bStart = new System.Windows.Forms.ToolStripButton();
			this.bStop = new System.Windows.Forms.ToolStripButton();
			this.bRestart = new System.Windows.Forms.ToolStripButton();
			this.bPause = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.bShowProcess = new System.Windows.Forms.ToolStripButton();
			this.timerRefresh = new System.Windows.Forms.Timer(this.components);
			this.grid = new System.Windows.Forms.DataGridView();
			this.colIcon = new System.Windows.Forms.DataGridViewImageColumn();
			this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colServiceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colStartMode = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toolbar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			//
			//toolbar
			//
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bStart,
			this.bStop,
			this.bRestart,
			this.bPause,
			this.toolStripSeparator1,
			this.bShowProcess});
			this.toolbar.Location = new System.Drawing.Point(0, 462);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(605, 25);
			this.toolbar.TabIndex = 1;
			this.toolbar.Text = "toolStrip1";
			//
			//bStart
			//
			this.bStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bStart.Name = "bStart";
			this.bStart.Size = new System.Drawing.Size(35, 22);
			this.bStart.Text = "Start";
			this.bStart.Click += new System.EventHandler(this.bStart_Click);
			//
			//bStop
			//
			this.bStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bStop.Name = "bStop";
			this.bStop.Size = new System.Drawing.Size(33, 22);
			this.bStop.Text = "Stop";
			this.bStop.Click += new System.EventHandler(this.bStop_Click);
			//
			//bRestart
			//
			this.bRestart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bRestart.Name = "bRestart";
			this.bRestart.Size = new System.Drawing.Size(47, 22);
			this.bRestart.Text = "Restart";
			this.bRestart.Click += new System.EventHandler(this.bRestart_Click);
			//
			//bPause
			//
			this.bPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bPause.Name = "bPause";
			this.bPause.Size = new System.Drawing.Size(40, 22);
			this.bPause.Text = "Pause";
			this.bPause.Click += new System.EventHandler(this.bPause_Click);
			//
			//toolStripSeparator1
			//
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			//
			//bShowProcess
			//
			this.bShowProcess.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bShowProcess.Name = "bShowProcess";
			this.bShowProcess.Size = new System.Drawing.Size(80, 22);
			this.bShowProcess.Text = "Show process";
			this.bShowProcess.Click += new System.EventHandler(this.bShowProcess_Click);
			//
			//timerRefresh
			//
			this.timerRefresh.Interval = 60000;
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
			this.colServiceName,
			this.colStatus,
			this.colStartMode,
			this.colType,
			this.colPID,
			this.colDescription,
			this.colPath});
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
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
			this.colName.Width = 150;
			//
			//colServiceName
			//
			this.colServiceName.HeaderText = "Service name";
			this.colServiceName.Name = "colServiceName";
			this.colServiceName.Width = 100;
			//
			//colStatus
			//
			this.colStatus.HeaderText = "Status";
			this.colStatus.Name = "colStatus";
			this.colStatus.Width = 70;
			//
			//colStartMode
			//
			this.colStartMode.HeaderText = "Start mode";
			this.colStartMode.Name = "colStartMode";
			this.colStartMode.Width = 75;
			//
			//colType
			//
			this.colType.HeaderText = "Type";
			this.colType.Name = "colType";
			this.colType.Width = 110;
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
			this.colDescription.Width = 200;
			//
			//colPath
			//
			this.colPath.HeaderText = "Path";
			this.colPath.Name = "colPath";
			this.colPath.Width = 200;
			//
			//ServiceList
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.grid);
			this.Controls.Add(this.toolbar);
			this.DoubleBuffered = true;
			this.Name = "ServiceList";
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
		/// As ProcessList.ColumnOrder: the setter hands the grid to the order and applies it.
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
		public event ProcessesEventHandler ShowProcesses;
		protected void OnShowProcesses(ProcessesEventArgs e) {
			if (ShowProcesses != null)
				ShowProcesses(this, e);
		}
		#endregion

		#region public methods
		public ServiceList() {
			InitializeComponent();
			ApplyColors();
		}
		/// <summary>
		/// Fills the grid; the periodic refresh starts with Resume, when the panel is shown.
		/// </summary>
		public void Init(ServiceInfo si) {
			this.ServiceInfo = si;
			RefreshList();
		}
		public void ApplyConfig(Config config) {
			// In seconds: 60 gives the designer's 60000 ms. Zero or less makes the Interval setter
			// throw.
			timerRefresh.Interval=config.IntervalService*1000;
			ApplyColors();
			foreach(DataGridViewRow row in grid.Rows)
				SetRowColor(row);
		}
		public void Pause() {
			timerRefresh.Stop();
		}
		public void Resume() {
			RefreshList();
			timerRefresh.Start();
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
		/// Reads every service again: rows are updated in place, rows of removed services go and
		/// new services get a row.
		/// </summary>
		private void RefreshList() {
			ServiceInfo.Refresh();
			Hashtable services=new Hashtable();
			foreach(DALDADEXService ser in ServiceInfo.Services)
				services[ser.ServiceName]=ser;
			for(int i=grid.Rows.Count-1;i>=0;i--) {
				DALDADEXService ser=(DALDADEXService)services[grid.Rows[i].Cells[COL_SERVICENAME].Value];
				if(ser==null) {
					grid.Rows.RemoveAt(i);
				} else {
					SetRow(grid.Rows[i],ser);
					services.Remove(ser.ServiceName);
				}
			}
			foreach(DALDADEXService ser in services.Values) {
				DataGridViewRow row=grid.Rows[grid.Rows.Add()];
				// The icon is written only when the row is made; SetRow leaves it.
				row.Cells[COL_ICON].Value=ser.ServiceIcon.ToBitmap();
				SetRow(row,ser);
			}
		}
		private void SetRow(DataGridViewRow row,DALDADEXService ser) {
			row.Tag=ser;
			row.Cells[COL_NAME].Value=ser.Name;
			row.Cells[COL_SERVICENAME].Value=ser.ServiceName;
			row.Cells[COL_STATUS].Value=ser.GetStatusString();
			row.Cells[COL_STARTMODE].Value=ser.StartMode.ToString();
			row.Cells[COL_TYPE].Value=ser.GetTypeString().Trim();
			row.Cells[COL_PID].Value=ser.PID;
			row.Cells[COL_DESCRIPTION].Value=ser.Description;
			row.Cells[COL_PATH].Value=ser.Path;
			SetRowColor(row);
		}
		private void SetRowColor(DataGridViewRow row) {
			DALDADEXService ser=(DALDADEXService)row.Tag;
			if(ser.StartMode==ServiceStartMode.Desactivated)
				row.DefaultCellStyle.ForeColor=Config.DesactivatedServiceColor;
			else
				row.DefaultCellStyle.ForeColor=Config.ActivatedServiceColor;
			// The status cell gets its own color over the row's start-mode color. Every pending or
			// paused state shares TempStatusServiceColor.
			switch(ser.Controller.Status) {
				case System.ServiceProcess.ServiceControllerStatus.Running:
					row.Cells[COL_STATUS].Style.ForeColor=Config.StartServiceColor;
					break;
				case System.ServiceProcess.ServiceControllerStatus.Stopped:
					row.Cells[COL_STATUS].Style.ForeColor=Config.StopServiceColor;
					break;
				default:
					row.Cells[COL_STATUS].Style.ForeColor=Config.TempStatusServiceColor;
					break;
			}
		}
		/// <summary>
		/// The DALDADEXService actions wait up to TimeOut, so each selected service runs its action on
		/// a thread of its own and the row is updated on the control's thread when it is done.
		/// </summary>
		private void RunAction(string action) {
			// Services come from row.Tag at click time, so a refresh during the actions does not
			// change which ones run. No selection starts nothing.
			foreach(DataGridViewRow row in grid.SelectedRows) {
				Thread th=new Thread(new ParameterizedThreadStart(DoAction));
				// Background, so a thread still waiting does not keep the application running at
				// exit.
				th.IsBackground=true;
				// The array order, action then service, must match the casts in DoAction.
				th.Start(new object[]{action,row.Tag});
			}
		}
		private void DoAction(object args) {
			string action=(string)((object[])args)[0];
			DALDADEXService ser=(DALDADEXService)((object[])args)[1];
			string error=null;
			try {
				// The strings must match those of the click handlers; any other does nothing and
				// reports no error.
				switch(action) {
					case "Start":
						ser.Start();
						break;
					case "Stop":
						ser.Stop();
						break;
					case "Restart":
						ser.Restart();
						break;
					case "Pause":
						// Pause only sends the request, so the row waits for its outcome as for the others.
						ser.Pause();
						ser.Controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Paused,DALDADEXService.TimeOut);
						break;
				}
			} catch(Exception ex) {
				// The actions run through DynamicInvoke, which wraps the real exception.
				while(ex.InnerException!=null)
					ex=ex.InnerException;
				// For example "Stop Abc: message", built from the action and the display name.
				error=action+" "+ser.Name+": "+ex.Message;
			}
			try {
				// The grid may only be touched on its own thread, so the result is posted there.
				this.BeginInvoke(new ServiceActionDoneHandler(ActionDone),new object[]{error});
			} catch(Exception) {
				/* Ignore (only when the application closes) */
			}
		}
		/// <summary>
		/// ServiceInfo.RefreshService only re-links a service whose cached status changes into
		/// Running, and the action's own waits have already refreshed it, so the list is read again
		/// for every status and PID.
		/// </summary>
		private void ActionDone(string error) {
			// Runs once per service acted on: two selected rows give two refreshes and up to two
			// error boxes.
			RefreshList();
			if(error!=null)
				ErrorBox.Show(this,error);
		}
		#endregion

		#region private handles
		private void timerRefresh_Tick(object sender,EventArgs e) {
			RefreshList();
		}
		private void bStart_Click(object sender,EventArgs e) {
			RunAction("Start");
		}
		private void bStop_Click(object sender,EventArgs e) {
			RunAction("Stop");
		}
		private void bRestart_Click(object sender,EventArgs e) {
			RunAction("Restart");
		}
		private void bPause_Click(object sender,EventArgs e) {
			RunAction("Pause");
		}
		private void bShowProcess_Click(object sender,EventArgs e) {
			ArrayList procs=new ArrayList();
			foreach(DataGridViewRow row in grid.SelectedRows) {
				DALDADEXService ser=(DALDADEXService)row.Tag;
				// Services with no process or a PID of 0 or less are left out; ShowProcesses is
				// raised even when none remain.
				if(ser.AssociatedProcess!=null && ser.PID>0)
					procs.Add(ser.AssociatedProcess);
			}
			OnShowProcesses(new ProcessesEventArgs(procs));
		}
		#endregion
	}
}
