/*
 * Holds one service excluded from a profile, identified by its service name with a display name
 * for showing. It round-trips through an "exservice" element with "name" and "display" attributes.
 * Equality and hashing use ServiceName only, so a plain name string matches too. Clone goes
 * through the copy constructor.
 */
using System;
using System.Xml;
using DalvaRio.Utils;

namespace DalvaRio.ProcessManager.Logic.Profils
{
    public class ExcludedService:ICloneable
    {
        public const string XMLNAME = "exservice";
        /// <summary>
        /// Kept in memory only: ToXml, FromXml and the copy constructor leave it untouched, so
        /// clones and reloaded entries hold its default value.
        /// </summary>
        public ExcludedServiceState InitialState;

        public ExcludedService()
        { 
        }

        public ExcludedService(ExcludedService baseser)
        {
            this.ServiceName = baseser.ServiceName;
            this.DisplayName = baseser.DisplayName;
        }

        public ExcludedService(XmlElement xel)
        {
            FromXml(xel);
        }

        public XmlElement ToXml()
        {
            XmlElement xel = XmlUtil.CreateElement(XMLNAME);
            XmlAttribute attname = XmlUtil.CreateAttribute("name", this.ServiceName);
            XmlAttribute attdisplay = XmlUtil.CreateAttribute("display", this.DisplayName);

            xel.Attributes.Append(attname);
            xel.Attributes.Append(attdisplay);
            return xel;
        }

        public void FromXml(XmlElement item)
        {
            this.ServiceName = XmlUtil.GetAttributeValue(item, "name", "");
            this.DisplayName = XmlUtil.GetAttributeValue(item, "display", "");
        }

        public string ServiceName = "";
        public string DisplayName = "";

        public override bool Equals(object obj)
        {
            // Compares ServiceName ordinally and case-sensitively, whatever the display names.
            if (!(obj is ExcludedService) && !(obj is string))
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
            return ServiceName;
        }

        public object Clone()
        {
            ExcludedService ser = new ExcludedService(this);
            return ser;
        }
    }
}
