/*
 * Holds one process excluded from a profile, identified by its executable's full path and carrying
 * its icon. It round-trips through an "exprocess" element whose "icon" attribute is the string
 * form produced by IconCache. Equality and hashing use FullPath only, and a plain path string
 * compares equal. Clone goes through the copy constructor.
 */
using System;
using System.Xml;
using DalvaRio.Utils;

namespace DalvaRio.ProcessManager.Logic.Profils
{
    public class ExcludedProcess:ICloneable
    {
        public const string XMLNAME = "exprocess";
        public string FullPath = "";
        public System.Drawing.Icon Icon;

        public ExcludedProcess()
        { 
        }

        public ExcludedProcess(ExcludedProcess basepro)
        {
            this.FullPath = basepro.FullPath;
            // Only the reference is copied, so the clone and the source share one Icon object.
            this.Icon = basepro.Icon;
        }

        public ExcludedProcess(XmlElement xel)
        {
            FromXml(xel);
        }

        public XmlElement ToXml()
        {
            XmlElement xel = XmlUtil.CreateElement(XMLNAME);
            XmlAttribute attfullpath = XmlUtil.CreateAttribute("path", this.FullPath);
            // The icon is stored as text and turned back into an Icon by DeserializeIcon in
            // FromXml.
            XmlAttribute atticon = XmlUtil.CreateAttribute("icon", DalvaRio.Core.IconCache.SerializeIcon(this.Icon));
            xel.Attributes.Append(attfullpath);
            xel.Attributes.Append(atticon);
            return xel;
        }

        public void FromXml(XmlElement item)
        {
            this.FullPath = XmlUtil.GetAttributeValue(item, "path", "");
            this.Icon = DalvaRio.Core.IconCache.DeserializeIcon(XmlUtil.GetAttributeValue(item, "icon", ""));
        }

        public override bool Equals(object obj)
        {
            // string.Equals is ordinal and case-sensitive, so "C:\A.exe" and "c:\a.exe" are
            // different entries.
            if (!(obj is ExcludedProcess) && !(obj is string))
                return false;
            else
                return (obj.ToString().Equals(ToString()));
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return this.FullPath;
        }

        public object Clone()
        {
            ExcludedProcess pro = new ExcludedProcess(this);
            return pro;
        }
    }
}
