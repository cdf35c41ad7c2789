/*
 * Event data for a profile activation that records whether it was raised from a worker thread, and
 * lets each named source switch that answer off for itself.
 */
using System;
using DalvaRio.ProcessManager.Logic.Interfaces;
using System.Collections;

namespace DalvaRio.ProcessManager.Logic.Profils
{
    public class ProfilActivatedEventArgs : EventArgs, IThreadedEventArgs
    {
        public static ProfilActivatedEventArgs GetEmpty(bool fromThread)
        {
            return new ProfilActivatedEventArgs(fromThread);
        }

        bool ft;
        Hashtable srcList = new Hashtable();

        public ProfilActivatedEventArgs(bool fromThread)
        {
            this.ft = fromThread;
        }


        public bool FromThread
        {
            get { return this.ft; }
        }


        /// <summary>
        /// When raised on a thread, the first query for a source stores and returns true; after
        /// CancelFromThread for that source it returns false.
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

        public void CancelFromThread(string srcName)
        {
            srcList[srcName] = false;
        }
    }


}
