/*
 * Keeps per-id start times for measuring elapsed time, and writes text lines to one shared log
 * file that is appended to. All state is static and process-wide. InitTimeMeasure must come before
 * GetTimeMeasure for an id, and InitLogFile must run before WriteLine has any effect.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;




namespace DalvaRio.Core.Debuging
{
	public class DALDADEXDebugger
	{
        /// <summary>
        /// Maps each integer id to the DateTime of its latest InitTimeMeasure call. Entries are
        /// overwritten but never removed.
        /// </summary>
        private static Hashtable times = new Hashtable();

        public static FileStream LogFile = null;

        public static void InitTimeMeasure( int id)
        {
            if (times.ContainsKey(id))
            {
                times[id] = DateTime.Now;
            }
            else
            {
                times.Add(id, DateTime.Now);
            }
        }

        public static TimeSpan GetTimeMeasure(int id)
        {
            if (!times.ContainsKey(id))
            {
                return TimeSpan.Zero;
            }
            DateTime t2 = DateTime.Now;
            // Elapsed time is measured from the stored start, so repeated calls keep measuring
            // from the same start until InitTimeMeasure resets it.
            return new TimeSpan(t2.Ticks - ((DateTime)times[id]).Ticks);
        }

        public static void InitLogFile()
        {
            Assembly callingAppAssembly = Assembly.GetCallingAssembly();            
            // The log sits next to the assembly that called InitLogFile, which need not be this
            // one.
            string logFileName = Path.GetDirectoryName(callingAppAssembly.Location) + @"\wksapplog.log";
            if (LogFile != null)
            {
                LogFile.Flush();
                LogFile.Close();
                LogFile.Dispose();
            }
            LogFile = new FileStream(logFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
            // Seeking to the end makes each session append after earlier content, marked off by a
            // dashed separator.
            LogFile.Seek(0, SeekOrigin.End);
            WriteLog("-------------------------------------" + "\n");
        }

        public static void CloseLogFile()
        {
            if (LogFile != null)
            {
                LogFile.Flush();
                LogFile.Close();
                // LogFile is reset to null, so a later WriteLine after closing writes nothing.
                LogFile.Dispose();
                LogFile = null;
            }
        }

        private static void WriteLog(String s)
        {
            if (LogFile != null)
            {
                // Text is encoded with the system default code page.
                byte[] bytearr = System.Text.Encoding.Default.GetBytes(s.ToCharArray());
                LogFile.Write(bytearr, 0, bytearr.Length);
            }

        }

        public static void WriteLine(Object o)
        {
            if (LogFile != null)
            {
                WriteLog(o.ToString() + "\r\n" );                
            }
            
        }
    }
}
