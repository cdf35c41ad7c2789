/*
 * Holds application settings as one object: static display colors shared by every grid and list,
 * plus per-instance fields for known processes, column orders, recent files, profiles, startup,
 * notifications and polling intervals. The constructor creates empty known-process and recent-file
 * lists. Init then swaps in objects built elsewhere, so the config and its caller share the same
 * instances. Clear empties those shared objects in place rather than replacing them.
 */
using System;
using System.Collections;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Profils;
using DalvaRio.ProcessManager.Logic.Infos;
using System.Drawing;

namespace DalvaRio.ProcessManager.Logic.Persistence
{
	/// <summary>
	/// For serializing settings in Config.cs
	/// </summary>
	public class Config
	{
		//please set default values at init

        //colors
        public static Color AlternateCellBackColor = Color.WhiteSmoke;
        public static Color CellBackColor = Color.White;
        public static Color CellSelectionForeColor = Color.White;
        public static Color CellSelectionBackColor = Color.CornflowerBlue;
        public static Color CellForeColor = Color.Black;
        public static Color KnownProcessColor = Color.DarkGreen;
        public static Color UnknownProcessColor = Color.Black;
        public static Color ServiceProcessColor = Color.DarkBlue;
        public static Color DesactivatedServiceColor = Color.Gray;
        public static Color ActivatedServiceColor = Color.Black;
        public static Color StartServiceColor = Color.DarkGreen;
        public static Color StopServiceColor = Color.Maroon;
        public static Color TempStatusServiceColor = Color.Orange;
        
		public KnownProcessList KnownProcesses;
        /// <summary>
        /// GetGridColumnOrder casts the entries of this list to GridColumnOrder, so anything else
        /// stored here fails that cast.
        /// </summary>
        public ArrayList ColumnOrders=new ArrayList();
		
		//Misc
		public ArrayList LastExecutedFiles;
        public ProfilManager ProfilManager; 
		public bool StartWithWindows;
        public bool ReplaceTaskMgr;

        //Notification
        public bool NotificationEnabled=true;
        public bool NotificationDontShowKnown = true;
        public int NotificationShowTime = 10;

        //strartup
        public bool SilentStart=true;

        //interval
        public int IntervalProcess=3;
        public int IntervalService = 60;
        public int IntervalRate = 1;

		/// <summary>
		/// Starts with empty known-process and recent-file lists and keeps the given profile
		/// manager reference as passed.
		/// </summary>
		public Config(ServiceInfo si, ProfilManager pm){
			this.KnownProcesses=new KnownProcessList();
			this.LastExecutedFiles=new ArrayList();
			this.ProfilManager=pm;
		}
		/// <summary>
		/// Init required in MainForm admin mode to pass things in from "outside"	
		/// </summary>
		/// <param name="spl"></param>
		/// <param name="pm"></param>
        public void Init(KnownProcessList spl, ProfilManager pm, ArrayList lef)
		{
			this.KnownProcesses=spl;
			this.ProfilManager=pm;
            this.LastExecutedFiles = lef;
		}

        /// <summary>
        /// Empties the current objects in place. Because Init may have handed in shared instances,
        /// the caller's lists and profile manager are emptied too. Column orders and the option
        /// fields are left as they are.
        /// </summary>
        public void Clear()
        {
            this.LastExecutedFiles.Clear();
            this.KnownProcesses.KnownProcessInternalList.Clear();
            this.ProfilManager.Clear();
        }

        public GridColumnOrder GetGridColumnOrder(string name)
        {
            // ArrayList.Contains and IndexOf compare each element's Equals against name. The
            // matching entry is cast to GridColumnOrder, and null is returned when there is no
            // match.
            if (this.ColumnOrders.Contains(name))
            {
                return (GridColumnOrder)this.ColumnOrders[this.ColumnOrders.IndexOf(name)];
            }
            return null;
        }
	}
}
