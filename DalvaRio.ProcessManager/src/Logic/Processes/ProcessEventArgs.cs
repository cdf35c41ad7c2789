using System;
using System.Collections;
using DalvaRio.ProcessManager.Logic.Interfaces;

namespace DalvaRio.ProcessManager.Logic.Processes
{
    /// <summary>
    /// Carries one process, or only its id and name when the process has already ended.
    /// </summary>
    public class ProcessEventArgs : EventArgs, IThreadedEventArgs
    {
        bool ft;
        Hashtable srcList = new Hashtable();
        DALDADEXProcess process;
        int pid;
        string name;

        public ProcessEventArgs(bool fromThread, DALDADEXProcess pro)
        {
            this.ft = fromThread;
            this.process = pro;
            this.pid = pro.ID;
            this.name = pro.ProcessName;
        }

        public ProcessEventArgs(bool fromThread, int pid, string name)
        {
            this.ft = fromThread;
            this.pid = pid;
            this.name = name;
        }

        /// <summary>
        /// Null when the ended process was not found; PID and Name keep the values given.
        /// </summary>
        public DALDADEXProcess Process
        {
            get { return this.process; }
            set { this.process = value; }
        }

        public int PID
        {
            get { return this.pid; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public bool FromThread
        {
            get { return this.ft; }
        }

        /// <summary>
        /// When not raised from a thread, this always returns false. Otherwise a source's first
        /// call records true, and later calls return its recorded value.
        /// </summary>
        public bool IsFromThread(string srcName)
        {
            if (!ft)
                return false;
            if (srcList.ContainsKey(srcName))
                return (bool)srcList[srcName];
            srcList[srcName] = ft;

            return this.ft;

        }

        /// <summary>
        /// This works before or after the source's first query, and every later query from it then
        /// returns false.
        /// </summary>
        public void CancelFromThread(string srcName)
        {
            srcList[srcName] = false;
        }
    }
}
