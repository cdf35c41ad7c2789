using System;
using System.Collections;

namespace DalvaRio.ProcessManager.Logic.Processes
{
    /// <summary>
    /// Carries several processes, for example those hosting the selected services.
    /// </summary>
    public class ProcessesEventArgs : EventArgs
    {
        ArrayList processes;

        public ProcessesEventArgs(ArrayList processes)
        {
            this.processes = processes;
        }

        /// <summary>
        /// An ArrayList of DALDADEXProcess.
        /// </summary>
        public ArrayList Processes
        {
            get { return this.processes; }
        }
    }
}
