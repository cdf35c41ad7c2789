using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DalvaRio.Utils;
using DalvaRio.ProcessManager.Logic.Persistence;
using DalvaRio.ProcessManager.Logic.Processes;
using DalvaRio.ProcessManager.Logic.Profils;

namespace DalvaRio.ProcessManager.IO.Persistence
{
    /// <summary>
    /// Saves every field of a Config to one XML file and loads it back into the same Config.
    /// </summary>
    public class ConfigIO
    {
        public const string XMLNAME = "pmconfig";
        public const string XMLNAME_KNOWN = "knownprocesses";
        public const string XMLNAME_ORDERS = "columnorders";
        public const string XMLNAME_FILES = "lastfiles";
        public const string XMLNAME_FILE = "file";
        public const string XMLNAME_SETTINGS = "settings";
        public const string FILENAME = "config.xml";

        private string path;
        private Config config;

        public ConfigIO()
        {
        }

        /// <summary>
        /// An empty path means FILENAME in this program's folder of the user's application data.
        /// </summary>
        public void Init(string path, Config config)
        {
            // Only an empty string is replaced. A null path is stored as it is.
            if (path == "")
            {
                // The file lands in a folder named after Application.ProductName, under the
                // roaming application data folder.
                path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName), FILENAME);
            }
            this.path = path;
            this.config = config;
        }

        /// <summary>
        /// A missing file leaves Config as it is. Otherwise Config's lists and profiles are
        /// emptied and refilled in place, so objects already handed out stay the same objects.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(this.path))
            {
                return;
            }
            XmlElement root = XmlUtil.Load(this.path, XMLNAME);
            // Clear runs only after XmlUtil.Load has returned, so a load that throws before this
            // point leaves Config as it was.
            this.config.Clear();

            ArrayList known = new ArrayList();
            // GetElementsByTagName matches at any depth, so an element with this name inside
            // another section is also read here. The same holds for every lookup below.
            foreach (XmlElement xel in root.GetElementsByTagName(KnownProcess.XMLNAME))
            {
                known.Add(new KnownProcess(xel));
            }
            this.config.KnownProcesses.Init(known);

            // Emptied before refilling so that a second Load does not duplicate the orders.
            this.config.ColumnOrders.Clear();
            foreach (XmlElement xel in root.GetElementsByTagName(GridColumnOrder.XMLNAME))
            {
                this.config.ColumnOrders.Add(new GridColumnOrder(xel));
            }

            foreach (XmlElement xel in root.GetElementsByTagName(XMLNAME_FILE))
            {
                // A file element without a path attribute adds an empty string.
                this.config.LastExecutedFiles.Add(XmlUtil.GetAttributeValue(xel, "path", ""));
            }

            XmlNodeList tmp = root.GetElementsByTagName(ProfilManager.XMLNAME);
            // Only the first profile element is read. Without one, FromXml is not called.
            if (tmp.Count > 0)
            {
                this.config.ProfilManager.FromXml((XmlElement)tmp[0]);
            }

            // A missing attribute keeps the value Config already holds.
            tmp = root.GetElementsByTagName(XMLNAME_SETTINGS);
            if (tmp.Count > 0)
            {
                XmlElement set = (XmlElement)tmp[0];
                this.config.NotificationEnabled = ReadBool(set, "notification", this.config.NotificationEnabled);
                this.config.NotificationDontShowKnown = ReadBool(set, "dontshowknown", this.config.NotificationDontShowKnown);
                this.config.NotificationShowTime = ReadInt(set, "showtime", this.config.NotificationShowTime);
                this.config.SilentStart = ReadBool(set, "silentstart", this.config.SilentStart);
                this.config.IntervalProcess = ReadInt(set, "intervalprocess", this.config.IntervalProcess);
                this.config.IntervalService = ReadInt(set, "intervalservice", this.config.IntervalService);
                this.config.IntervalRate = ReadInt(set, "intervalrate", this.config.IntervalRate);
                this.config.StartWithWindows = ReadBool(set, "startwithwindows", this.config.StartWithWindows);
                this.config.ReplaceTaskMgr = ReadBool(set, "replacetaskmgr", this.config.ReplaceTaskMgr);
            }
        }

        /// <summary>
        /// Creates the file's folder when it is missing. Each column order must have been given
        /// its grid (GridColumnOrder.Init), which ToXml reads.
        /// </summary>
        public void Save()
        {
            // Load finds each section by tag name, so the order of the sections written here does
            // not matter to it.
            XmlElement root = XmlUtil.CreateElement(XMLNAME);

            XmlElement xel = XmlUtil.CreateElement(XMLNAME_KNOWN);
            foreach (KnownProcess kp in this.config.KnownProcesses)
            {
                xel.AppendChild(kp.ToXml());
            }
            root.AppendChild(xel);

            xel = XmlUtil.CreateElement(XMLNAME_ORDERS);
            foreach (GridColumnOrder order in this.config.ColumnOrders)
            {
                xel.AppendChild(order.ToXml());
            }
            root.AppendChild(xel);

            xel = XmlUtil.CreateElement(XMLNAME_FILES);
            foreach (string file in this.config.LastExecutedFiles)
            {
                xel.AppendChild(XmlUtil.CreateElement(XMLNAME_FILE, XmlUtil.CreateAttribute("path", file)));
            }
            root.AppendChild(xel);

            root.AppendChild(this.config.ProfilManager.ToXml());

            xel = XmlUtil.CreateElement(XMLNAME_SETTINGS);
            // bool.ToString writes "True" or "False", which ReadBool reads back.
            xel.Attributes.Append(XmlUtil.CreateAttribute("notification", this.config.NotificationEnabled.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("dontshowknown", this.config.NotificationDontShowKnown.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("showtime", this.config.NotificationShowTime.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("silentstart", this.config.SilentStart.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("intervalprocess", this.config.IntervalProcess.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("intervalservice", this.config.IntervalService.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("intervalrate", this.config.IntervalRate.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("startwithwindows", this.config.StartWithWindows.ToString()));
            xel.Attributes.Append(XmlUtil.CreateAttribute("replacetaskmgr", this.config.ReplaceTaskMgr.ToString()));
            root.AppendChild(xel);

            // GetFullPath resolves a bare name first. Path.GetDirectoryName("config.xml") alone
            // gives "", and CreateDirectory("") throws.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(this.path)));
            XmlUtil.Save(root, this.path);
        }

        private static bool ReadBool(XmlElement xel, string name, bool def)
        {
            // Text other than "true" or "false" (in any case) throws FormatException out of Load,
            // after the lists above have been refilled.
            return Convert.ToBoolean(XmlUtil.GetAttributeValue(xel, name, def.ToString()));
        }

        private static int ReadInt(XmlElement xel, string name, int def)
        {
            // A value that is not an integer throws FormatException, and one outside the int range
            // throws OverflowException, both after the lists have been refilled.
            return Convert.ToInt32(XmlUtil.GetAttributeValue(xel, name, def.ToString()));
        }
    }
}
