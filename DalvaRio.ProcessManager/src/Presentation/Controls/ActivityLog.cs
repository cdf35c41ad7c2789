/*
 * A WinForms user control that, while active, logs process and service starts and stops as rows in
 * a grid, and can then print or save the captured log. Clicking the Activate button starts
 * recording: it clears the grid and writes header rows plus a snapshot of the current processes
 * and active services. Clicking it again stops recording, writes a closing header and enables
 * Clear, Print and Save. Init must run before activation, because activation uses ServiceInfo and
 * process events only arrive after it subscribes. Every row added to the grid gets a LineState at
 * the same index in LinesState, and printing and saving read that state to choose between the
 * normal layout and the header layout.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DalvaRio.Controls;
using DalvaRio.ProcessManager.Logic.Infos;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Logic.Services;

namespace DalvaRio.ProcessManager.Presentation.Controls {
	public class ActivityLog : UserControl {
		//constants
		private const string LINE = "——————————————————————————————————————————————————";
		/// <summary>
		/// These indexes follow the order in which colEvent, colDateTime, colName and colPID are
		/// added to grid.Columns in InitializeComponent, so reordering the columns means updating
		/// these constants.
		/// </summary>
		private const int COL_EVENT = 0;
		private const int COL_DATETIME = 1;
		private const int COL_NAME = 2;
		private const int COL_PID = 3;
		//Components
		private System.ComponentModel.IContainer components;
		private ToolStrip toolbar;
		private ToolStripButton bActivate;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton bClear;
		private ToolStripButton bPrint;
		private ToolStripButton bSave;
		private SaveFileDialog sfd;
		private System.Drawing.Printing.PrintDocument pdoc;
		private PrintDialog pd;
		private DataGridView grid;
		private DataGridViewTextBoxColumn colEvent;
		private DataGridViewTextBoxColumn colDateTime;
		private DataGridViewTextBoxColumn colName;
		private DataGridViewTextBoxColumn colPID;

		//Attributes
		private DateTime StartTime, StopTime;
		private ProcessInfo ProcessInfo;
		private ProfilManager ProfilManager;
		private ServiceInfo ServiceInfo;
		/// <summary>
		/// Holds exactly one LineState per grid row at the same index; every Write method adds one,
		/// and Clear replaces it along with the rows.
		/// </summary>
		private ArrayList LinesState=new ArrayList();
		/// <summary>
		/// Index of the next grid row to print; it carries over between PrintPage calls so each
		/// page continues where the previous one ended, and bPrint_Click resets it.
		/// </summary>
		private int currentLine;
		private int PrintPage;
		private Font PrintFont, PrintFontH, PrintFontI, PrintFontB, HeaderFont;
		/// <summary>
		/// True while recording; the process event handlers ignore events when it is false.
		/// </summary>
		private bool active;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityLog));
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.bActivate = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.bClear = new System.Windows.Forms.ToolStripButton();
			this.bPrint = new System.Windows.Forms.ToolStripButton();
			this.bSave = new System.Windows.Forms.ToolStripButton();
			this.sfd = new System.Windows.Forms.SaveFileDialog();
			this.pdoc = new System.Drawing.Printing.PrintDocument();
			this.pd = new System.Windows.Forms.PrintDialog();
			this.grid = new System.Windows.Forms.DataGridView();
			this.colEvent = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toolbar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			//
			//toolbar
			//
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bActivate,
			this.toolStripSeparator1,
			this.bClear,
			this.bPrint,
			this.bSave});
			this.toolbar.Location = new System.Drawing.Point(0, 462);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(605, 25);
			this.toolbar.TabIndex = 1;
			this.toolbar.Text = "toolStrip1";
			//
			//bActivate
			//
			this.bActivate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bActivate.Image = ((System.Drawing.Image)(resources.GetObject("bActivate.Image")));
			this.bActivate.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.bActivate.Name = "bActivate";
			this.bActivate.Size = new System.Drawing.Size(51, 22);
			this.bActivate.Text = "Activate";
			this.bActivate.Click += new System.EventHandler(this.bActivate_Click);
			//
			//toolStripSeparator1
			//
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			//
			//bClear
			//
			this.bClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bClear.Image = ((System.Drawing.Image)(resources.GetObject("bClear.Image")));
			this.bClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(36, 22);
			this.bClear.Text = "Clear";
			this.bClear.Click += new System.EventHandler(this.bClear_Click);
			//
			//bPrint
			//
			this.bPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bPrint.Image = ((System.Drawing.Image)(resources.GetObject("bPrint.Image")));
			this.bPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.bPrint.Name = "bPrint";
			this.bPrint.Size = new System.Drawing.Size(45, 22);
			this.bPrint.Text = "Print...";
			this.bPrint.Click += new System.EventHandler(this.bPrint_Click);
			//
			//bSave
			//
			this.bSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.bSave.Image = ((System.Drawing.Image)(resources.GetObject("bSave.Image")));
			this.bSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.bSave.Name = "bSave";
			this.bSave.Size = new System.Drawing.Size(47, 22);
			this.bSave.Text = "Save...";
			this.bSave.Click += new System.EventHandler(this.bSave_Click);
			//
			//sfd
			//
			this.sfd.Filter = "Log file (*.log)|*.log|Text file (*.txt)|*.txt|All files (*.*)|*.*";
			//
			//pdoc
			//
			this.pdoc.DocumentName = "ProcessLog";
			//
			//pd
			//
			this.pd.UseEXDialog = true;
			//
			//grid
			//
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.AllowUserToResizeColumns = false;
			this.grid.AllowUserToResizeRows = false;
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.grid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.grid.ColumnHeadersVisible = false;
			this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colEvent,
			this.colDateTime,
			this.colName,
			this.colPID});
			this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.grid.GridColor = System.Drawing.SystemColors.Control;
			this.grid.Location = new System.Drawing.Point(3, 3);
			this.grid.MultiSelect = false;
			this.grid.Name = "grid";
			this.grid.RowHeadersVisible = false;
			this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.grid.ShowCellErrors = false;
			this.grid.ShowCellToolTips = false;
			this.grid.ShowEditingIcon = false;
			this.grid.ShowRowErrors = false;
			this.grid.Size = new System.Drawing.Size(599, 456);
			this.grid.TabIndex = 3;
			//
			//colEvent
			//
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.colEvent.DefaultCellStyle = dataGridViewCellStyle2;
			this.colEvent.HeaderText = "Event";
			this.colEvent.Name = "colEvent";
			this.colEvent.Width = 75;
			//
			//colDateTime
			//
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
			this.colDateTime.DefaultCellStyle = dataGridViewCellStyle3;
			this.colDateTime.HeaderText = "Time";
			this.colDateTime.Name = "colDateTime";
			this.colDateTime.Width = 150;
			//
			//colName
			//
			this.colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
			dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.colName.DefaultCellStyle = dataGridViewCellStyle4;
			this.colName.HeaderText = "Name";
			this.colName.MinimumWidth = 100;
			this.colName.Name = "colName";
			//
			//colPID
			//
			this.colPID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
			this.colPID.DefaultCellStyle = dataGridViewCellStyle5;
			this.colPID.HeaderText = "PID";
			this.colPID.Name = "colPID";
			//
			//ActivityLog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.grid);
			this.Controls.Add(this.toolbar);
			this.DoubleBuffered = true;
			this.Name = "ActivityLog";
			this.Size = new System.Drawing.Size(605, 487);
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region public properties
		public bool Active {
			get { return active; }
		}
		#endregion

		#region events
		public event EventHandler Activated;
		public event EventHandler Stopped;
		protected void OnActivated() {
			if (Activated != null)
				Activated(this, EventArgs.Empty);
		}
		protected void OnStopped() {
			if (Stopped != null)
				Stopped(this, EventArgs.Empty);
		}
		#endregion

		#region public methods
		public ActivityLog() {
			InitializeComponent();
			PrintFont = new Font("Arial", 9, FontStyle.Regular, GraphicsUnit.Point);
			PrintFontI = new Font("Arial", 8, FontStyle.Italic, GraphicsUnit.Point);
			PrintFontB = new Font("Arial", 14, FontStyle.Bold, GraphicsUnit.Point);
			PrintFontH = new Font("Arial", 11, FontStyle.Bold, GraphicsUnit.Point);
			// One font serves every header row.
			HeaderFont = new Font(grid.Font.FontFamily,grid.Font.SizeInPoints*1.1f,FontStyle.Bold,GraphicsUnit.Point);
		}
		public void Clear() {
			grid.Rows.Clear();
			LinesState=new ArrayList();
			bSave.Enabled=false;
			bPrint.Enabled=false;
			bClear.Enabled=false;
		}
		/// <summary>
		/// Activation calls ServiceInfo.Refresh, so this must run before the Activate button is
		/// clicked.
		/// </summary>
		public void Init(ProcessInfo pi, ProfilManager pm, ServiceInfo si) {
			this.ProfilManager = pm;
			this.ProcessInfo = pi;
			this.ServiceInfo = si;
			ProcessInfo.Started+=new ProcessEventHandler(ProcessInfo_Started);
			ProcessInfo.Terminated+=new ProcessEventHandler(ProcessInfo_Terminated);
		}
		/// <summary>
		/// When IsFromThread matches this type's full name, the handler calls CancelFromThread with
		/// the same name and re-posts itself with BeginInvoke, so the grid write is attempted again
		/// on the thread that owns the control.
		/// </summary>
		private void ProcessInfo_Terminated(object sender,ProcessEventArgs e) {
			if(active) {
				try {
					if(active) {
						if(e.IsFromThread(this.GetType().FullName)) {
							e.CancelFromThread(this.GetType().FullName);
							this.BeginInvoke(new ProcessEventHandler(ProcessInfo_Terminated),new object[]{sender,e});
							return;
						}
						WriteEndProcess("Process end",e.Name,e.PID);
					}
				} catch(Exception) {
					/* Ignore (N'arrive que si fermeture appli) */
				}
			}
		}
		/// <summary>
		/// Uses the same re-posting pattern as the Terminated handler, but without its try/catch.
		/// </summary>
		public void ProcessInfo_Started(object sender,ProcessEventArgs e) {
			if(active) {
				if(e.IsFromThread(this.GetType().FullName)) {
					e.CancelFromThread(this.GetType().FullName);
					this.BeginInvoke(new ProcessEventHandler(ProcessInfo_Started),new object[]{sender,e});
					return;
				}
				WriteNewProcess("New process",e.Process);
			}
		}
		/// <summary>
		/// A header row fills only the Name cell and is shaded and bold. Empty text is recorded as
		/// EmptyHeaderline, as with the blank row that ends the activation snapshot.
		/// </summary>
		public void WriteEvent(string e) {
			int ind=grid.Rows.Add();
			grid.Rows[ind].Cells[COL_NAME].Value=e;
			grid.Rows[ind].DefaultCellStyle.BackColor=Config.AlternateCellBackColor;
			grid.Rows[ind].DefaultCellStyle.Font=HeaderFont;
			ScrollToRow(ind);
			LinesState.Add((e==""?LineState.EmptyHeaderline:LineState.HeaderLine));
		}
		/// <summary>
		/// For a service process, ServiceInfo is refreshed first so that services started with it
		/// are found by PID and logged under the process row.
		/// </summary>
		public void WriteNewProcess(string Event,DALDADEXProcess pro) {
			WriteProcess(Event,pro,true);
			if(pro.ServiceProcess) {
				ServiceInfo.Refresh();
				ArrayList services=ServiceInfo.GetServicesByPID(pro.ID);
				foreach(DALDADEXService ser in services)
					WriteService("Service start",ser,true);
			}
		}
		/// <summary>
		/// Snapshot rows pass WriteTime false, so their Time cell stays null.
		/// </summary>
		public void WriteService(string e,DALDADEXService ser,bool WriteTime) {
			int ind=grid.Rows.Add();
			grid.Rows[ind].Cells[COL_EVENT].Value=e;
			if(WriteTime) {
				grid.Rows[ind].Cells[COL_DATETIME].Value=DateTime.Now;
			}
			grid.Rows[ind].Cells[COL_NAME].Value=ser.Name;
			grid.Rows[ind].Cells[COL_PID].Value=ser.PID;
			ScrollToRow(ind);
			LinesState.Add(LineState.Normal);
		}
		/// <summary>
		/// For IDs above 8 that have a main module, the name reads "Description (processname)". Any
		/// exception while reading module info falls back to the bare process name.
		/// </summary>
		public void WriteProcess(string e,DALDADEXProcess pro,bool WriteTime) {
			int ind=grid.Rows.Add();
			grid.Rows[ind].Cells[COL_EVENT].Value=e;
			try {
				if(pro.ID>8 && pro.Process.MainModule!=null) {
					grid.Rows[ind].Cells[COL_NAME].Value=pro.Process.MainModule.FileVersionInfo.FileDescription.Trim() + " (" + pro.ProcessName+")";
				} else {
					grid.Rows[ind].Cells[COL_NAME].Value=pro.ProcessName;
				}
			} catch {
				grid.Rows[ind].Cells[COL_NAME].Value=pro.ProcessName;
			}
			grid.Rows[ind].Cells[COL_PID].Value=pro.ID;
			if(WriteTime) {
				grid.Rows[ind].Cells[COL_DATETIME].Value=DateTime.Now;
			}
			ScrollToRow(ind);
			LinesState.Add(LineState.Normal);
		}
		/// <summary>
		/// The time is always stamped here. Services are looked up without a Refresh, so the PID
		/// match uses the list from the last refresh.
		/// </summary>
		public void WriteEndProcess(string Event,string name,int pid) {
			int ind=grid.Rows.Add();
			grid.Rows[ind].Cells[COL_EVENT].Value=Event;
			grid.Rows[ind].Cells[COL_DATETIME].Value=DateTime.Now;
			grid.Rows[ind].Cells[COL_NAME].Value=name;
			grid.Rows[ind].Cells[COL_PID].Value=pid;
			LinesState.Add(LineState.Normal);
			ScrollToRow(ind);
			ArrayList services=ServiceInfo.GetServicesByPID(pid);
			foreach(DALDADEXService ser in services)
				WriteService("Service stop",ser,true);
		}
		#endregion

		#region private enum,structures
		/// <summary>
		/// Normal rows use the event, time, name and PID cells; the two header states use only the
		/// Name cell.
		/// </summary>
		private enum LineState {
			Normal,HeaderLine,EmptyHeaderline
		}
		#endregion

		#region private handles
		/// <summary>
		/// On stop, this stamps StopTime and appends the closing header before the output buttons
		/// are enabled. On start, Clear also disables those buttons, and the snapshot rows carry an
		/// empty Event, which printing and saving lay out differently.
		/// </summary>
		private void bActivate_Click(object sender,EventArgs e) {
			if(active) {
				StopTime=DateTime.Now;
				active=false;
				bActivate.Text="Activate";
				WriteEvent("Log stopped on "+StopTime.ToString());
				OnStopped();
				bSave.Enabled=true;
				bPrint.Enabled=true;
				bClear.Enabled=true;
			} else {
				StartTime=DateTime.Now;
				LinesState=new ArrayList();
				this.bSave.Enabled=false;
				this.bPrint.Enabled=false;
				this.bClear.Enabled=false;
				active=true;
				bActivate.Text="Desactivate";
				Clear();
				WriteEvent("Log started on "+StartTime.ToString());
				WriteEvent("Current processes:");
				foreach(DALDADEXProcess p in DALDADEXProcess.GetProcesses()) {
					WriteProcess("",p,false);
				}
				WriteEvent("Current active services:");
				ServiceInfo.Refresh();
				foreach(DALDADEXService ser in ServiceInfo.Services) {
					// Only running, start-pending, pause-pending and paused services are listed;
					// stopped and stop-pending ones are left out.
					if(ser.Controller.Status==System.ServiceProcess.ServiceControllerStatus.Running ||
						ser.Controller.Status==System.ServiceProcess.ServiceControllerStatus.StartPending ||
						ser.Controller.Status==System.ServiceProcess.ServiceControllerStatus.PausePending ||
						ser.Controller.Status==System.ServiceProcess.ServiceControllerStatus.Paused)
						WriteService("",ser,false);
				}
				WriteEvent("");
				OnActivated();
			}
		}
		private void bClear_Click(object sender,EventArgs e) {
			Clear();
		}
		/// <summary>
		/// A new PrintDocument per job keeps exactly one PrintPage handler attached. The page
		/// counter and row cursor are reset only when the dialog returns OK.
		/// </summary>
		private void bPrint_Click(object sender,EventArgs e) {
			pdoc=new System.Drawing.Printing.PrintDocument();
			pdoc.DocumentName = "ProcessLog";
			pdoc.PrintPage+=new System.Drawing.Printing.PrintPageEventHandler(pdoc_PrintPage);
			pd.Document=pdoc;
			if(pd.ShowDialog(this.Parent)==DialogResult.OK) {
				currentLine=0;
				pdoc.PrinterSettings=pd.PrinterSettings;
				PrintPage=1;
				pdoc.Print();
			}
		}
		/// <summary>
		/// Compares calendar dates only. For example, 23:50 and 00:10 the next day give false, so
		/// the title shows full date-times.
		/// </summary>
		private bool SameDay(DateTime dt1,DateTime dt2) {
			return dt1.Day==dt2.Day && dt1.Month==dt2.Month && dt1.Year==dt2.Year;
		}
		/// <summary>
		/// Called once per page: draws the title band, then rows from currentLine while room
		/// remains, then the footer, and sets HasMorePages to continue.
		/// </summary>
		private void pdoc_PrintPage(object sender,System.Drawing.Printing.PrintPageEventArgs e) {
			Graphics g=e.Graphics;
			Brush TitleBrush=new SolidBrush(Color.DimGray);
			Brush AltBrush=new SolidBrush(Config.AlternateCellBackColor);
			Rectangle Rect=e.MarginBounds;
			// The body starts two bold-font heights below the top margin; only its Top is used, as
			// the running y position x.
			Rect=new Rectangle(Rect.X,e.MarginBounds.Y+PrintFontB.Height*2,e.MarginBounds.Width,e.MarginBounds.Height-PrintFontB.Height*2-PrintFont.Height);
			float x=Rect.Top;
			string title="Process Log on "+Environment.MachineName;
			if(SameDay(StartTime,StopTime))
				title+=" ["+StartTime.ToLongTimeString()+" - "+StopTime.ToLongTimeString()+"]";
			else
				title+=" ["+StartTime.ToString()+" - "+StopTime.ToString()+"]";
			string PageToPrint="Page "+PrintPage;
			string PageInfo="Generated by Dalvario Process Manager 2 Lite - http://www.pmlite.example";
			string TextToPrint="";
			// Each layout rectangle is measured to fit its text, so NoClip changes nothing on .NET;
			// under Mono it keeps the text on the print surface, which drew none without it.
			StringFormat NoClip=new StringFormat(StringFormatFlags.NoClip);
			SizeF SizeCurrent=g.MeasureString(title,PrintFontB,e.MarginBounds.Width);
			RectangleF RectTitle=new RectangleF(new PointF(e.MarginBounds.Left,e.MarginBounds.Top-5),new SizeF(e.MarginBounds.Width+20,SizeCurrent.Height));
			g.FillRectangle(TitleBrush,RectTitle);
			g.DrawString(title,PrintFontB,Brushes.WhiteSmoke,new RectangleF(new PointF(e.MarginBounds.Left,e.MarginBounds.Top-5),SizeCurrent),NoClip);
			// Layout: 250 for time plus event, 50 for PID, the rest for the name, with 16 gaps.
			// For a margin width of 650, col2 = 650-250-16-50-16 = 318, X1 = Left+266 and X2 =
			// X1+334.
			int col1=250;
			int col3=50;
			int col2=e.MarginBounds.Width-col1-16-col3-16;
			int X0=e.MarginBounds.Left;
			int X1=X0+col1+16;
			int X2=X1+col2+16;
			float maxh=0;
			RectangleF rect;
			// The loop stops once another PrintFont line would come within 50 of the bottom
			// margin, or when the rows run out.
			while(x+PrintFont.Height<e.MarginBounds.Bottom-50 && currentLine<grid.Rows.Count) {
				//If normal line
				DataGridViewRow row=grid.Rows[currentLine];
				LineState state=(LineState)LinesState[currentLine];
				if(state==LineState.Normal) {
					// Snapshot rows have an empty Event, so their name starts at X0 and spans
					// col1+col2.
					bool ChkEvent=row.Cells[COL_EVENT].Value.ToString()!="";
					if(ChkEvent) {
						TextToPrint=row.Cells[COL_DATETIME].Value.ToString()+": "+row.Cells[COL_EVENT].Value.ToString();
						SizeCurrent=g.MeasureString(TextToPrint,PrintFont,col1);
						maxh=SizeCurrent.Height;
						g.DrawString(TextToPrint,PrintFont,Brushes.Black,new RectangleF(new PointF(e.MarginBounds.Left,x),SizeCurrent),NoClip);
					} else {
						SizeCurrent=new SizeF(10,0);
					}
					SizeF SizeName;
					if(ChkEvent) {
						SizeName=g.MeasureString(row.Cells[COL_NAME].Value.ToString(),PrintFont,col2);
					} else {
						SizeName=g.MeasureString(row.Cells[COL_NAME].Value.ToString(),PrintFont,col2+col1);
					}
					// The row advance is the taller of the event block and the name block. With an
					// empty event, SizeCurrent height is 0, so the name height is used.
					if(SizeName.Height>SizeCurrent.Height) {
						maxh=SizeName.Height;
					}
					if(ChkEvent) {
						rect=new RectangleF(new PointF(X1,x),SizeName);
					} else {
						rect=new RectangleF(new PointF(X0,x),SizeName);
					}
					g.DrawString(row.Cells[COL_NAME].Value.ToString(),PrintFont,Brushes.Black,rect,NoClip);
					TextToPrint="PID: "+row.Cells[COL_PID].Value.ToString();
					SizeCurrent=g.MeasureString(TextToPrint,PrintFont,col2);
					g.DrawString(TextToPrint,PrintFont,Brushes.Black,new RectangleF(new PointF(X2,x),SizeCurrent),NoClip);
				}
					//If head line
				else if(state==LineState.HeaderLine || state==LineState.EmptyHeaderline) {
					// Measuring the fixed text "ProcessLog" gives every header, including empty
					// ones, a height of one PrintFontH line, which also serves as spacing.
					SizeCurrent=g.MeasureString("ProcessLog",PrintFontH,e.MarginBounds.Width-col1-16);
					maxh=SizeCurrent.Height;
					Rectangle r=e.MarginBounds;
					RectTitle=new RectangleF(new PointF(r.Left,x),new SizeF(e.MarginBounds.Width+20,SizeCurrent.Height));
					g.FillRectangle(AltBrush,RectTitle);
					g.DrawString(row.Cells[COL_NAME].Value.ToString(),PrintFontH,Brushes.Black,RectTitle,NoClip);
				}
				currentLine++;
				x+=maxh;
			}
			SizeCurrent=g.MeasureString(PageToPrint,PrintFont,e.MarginBounds.Width);
			// The footer is drawn below the bottom margin: the info line first, then the centred
			// page number under it.
			float PosY=e.MarginBounds.Bottom+PrintFont.Height+PrintFontI.Height;
			g.DrawString(PageInfo,PrintFontI,Brushes.Gray,e.MarginBounds.Left,e.MarginBounds.Bottom);
			g.DrawString(PageToPrint,PrintFont,Brushes.Black,new PointF(e.MarginBounds.Width/2-SizeCurrent.Width/2+e.MarginBounds.Left,PosY));
			PrintPage++;
			// When true, the print system calls this handler again, and it resumes at currentLine.
			e.HasMorePages=currentLine<grid.Rows.Count;
			TitleBrush.Dispose();
			AltBrush.Dispose();
			NoClip.Dispose();
		}
		/// <summary>
		/// Normal rows are written tab-separated. Each header is written followed by the LINE rule.
		/// Convert.ToString turns the null time of snapshot rows into an empty field.
		/// </summary>
		private void bSave_Click(object sender,EventArgs e) {
			sfd.Title=Application.ProductName;
			if(sfd.ShowDialog(this)==DialogResult.OK) {
				try {
					// Leaving the using block closes the file also when a write fails.
					using(FileStream fs=new FileStream(sfd.FileName,FileMode.Create,FileAccess.Write,FileShare.Read)) {
						StreamWriter sw=new StreamWriter(fs,Encoding.Default);
						string PageInfo="Generated by Dalvario Process Manager 2 Lite - http://www.pmlite.example";
						LineState state;
						foreach(DataGridViewRow row in grid.Rows) {
							// Indexing by row.Index depends on LinesState holding one entry per
							// row.
							state=(LineState)LinesState[row.Index];
							if(state==LineState.Normal) {
								string line=Convert.ToString(row.Cells[COL_DATETIME].Value)+"\t"+row.Cells[COL_EVENT].Value.ToString()+"\t"+row.Cells[COL_NAME].Value.ToString()+"\tPID: "+row.Cells[COL_PID].Value.ToString();
								sw.WriteLine(line);
							} else {
								sw.WriteLine(row.Cells[COL_NAME].Value.ToString());
								sw.WriteLine(LINE);
							}
						}
						sw.WriteLine(PageInfo);
						sw.Flush();
						fs.Flush();
						sw.Close();
						fs.Close();
						sw.Dispose();
						fs.Dispose();
					}
					InfoBox.Show(this,"File "+sfd.FileName+" successfully saved.");
				} catch(Exception ex) {
					ErrorBox.Show(this,ex.Message);
				}
			}
		}
		/// <summary>
		/// Assigning CurrentCell moves the grid to that row. When the row is already current, it is
		/// first set to null so the assignment is a real change.
		/// </summary>
		private void ScrollToRow(int index) {
			if(grid.CurrentCell!=null && grid.CurrentCell.RowIndex==index) {
				grid.CurrentCell=null;
			}
			grid.CurrentCell=grid.Rows[index].Cells[COL_EVENT];
		}
		#endregion
	}
}
