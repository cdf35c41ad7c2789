using System;
using System.Xml;
using DalvaRio.Utils;

namespace DalvaRio.ProcessManager.Logic.Processes
{
    /// <summary>
    /// A process the user trusts, identified by its name and the folder of its executable.
    /// </summary>
    public class KnownProcess
    {
        /// <summary>
        /// Element name used when saving. FromXml does not check it, so any element with these
        /// attributes loads.
        /// </summary>
        public const string XMLNAME = "knownprocess";
        public string Name = "";
        public string Path = "";

        public KnownProcess(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }

        public KnownProcess(XmlElement xel)
        {
            FromXml(xel);
        }

        /// <summary>
        /// Writes the same "name" and "path" attribute names that FromXml reads, so renaming one
        /// side alone breaks loading saved entries.
        /// </summary>
        public XmlElement ToXml()
        {
            XmlElement xel = XmlUtil.CreateElement(XMLNAME);
            XmlAttribute attname = XmlUtil.CreateAttribute("name", this.Name);
            XmlAttribute attpath = XmlUtil.CreateAttribute("path", this.Path);
            xel.Attributes.Append(attname);
            xel.Attributes.Append(attpath);
            return xel;
        }

        public void FromXml(XmlElement item)
        {
            // Missing attributes become empty strings.
            this.Name = XmlUtil.GetAttributeValue(item, "name", "");
            this.Path = XmlUtil.GetAttributeValue(item, "path", "");
        }
    }
}
