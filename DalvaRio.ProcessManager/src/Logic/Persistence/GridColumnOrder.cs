/*
 * Saves and restores the display order of a named DataGridView's columns as a "gridorder" XML
 * element with "name" and "indexes" attributes. Init must attach the grid before ToXml or
 * ApplyIndexes, since both read Grid. FromXml only loads the stored positions into Indexes, and
 * ApplyIndexes later pushes them onto the attached grid. Equality and hashing go by name alone, so
 * an instance also matches a plain string equal to its name.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using DalvaRio.Utils;

namespace DalvaRio.ProcessManager.Logic.Persistence
{
    // Cette classe conserve l'ordre des colonnes dans les grilles où cela est possible
    public class GridColumnOrder
    {
        public const string XMLNAME = "gridorder";
        DataGridView Grid;
        /// <summary>
        /// Boxed ints where position i is column i's saved DisplayIndex.
        /// </summary>
        ArrayList Indexes = new ArrayList();
        string name;
        public string Name { get { return name; } }

        public GridColumnOrder(string name)
        {
            this.name = name;
        }

        public GridColumnOrder(XmlElement xel)
        {
            this.FromXml(xel);
        }

        public void Init(DataGridView grid)
        {
            Grid = grid;
        }

        public override bool Equals(object obj)
        {
            // Accepting a string lets a list of orders be searched by grid name, and it stays
            // consistent with GetHashCode, which also hashes the name.
            if (!(obj is string) && !(obj is GridColumnOrder))
                return false;
            else
                return name.Equals(obj.ToString());
        }

        public override string ToString()
        {
            return name;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public XmlElement ToXml()
        {
            XmlElement xel = XmlUtil.CreateElement(XMLNAME);
            XmlAttribute attname = XmlUtil.CreateAttribute("name", name);

            // Enregistrement de l'ordre des colonnes
            string sindex = "";
            // Columns are read in collection order, so a grid showing its three columns as 2, 0, 1
            // gives "2;0;1;" with a trailing separator.
            foreach (DataGridViewColumn col in Grid.Columns)
                sindex += col.DisplayIndex + ";";

            XmlAttribute attindex = XmlUtil.CreateAttribute("indexes", sindex);
            xel.Attributes.Append(attname);
            xel.Attributes.Append(attindex);
            return xel;
        }

        public void FromXml(XmlElement item)
        {
            this.name = XmlUtil.GetAttributeValue(item, "name", "");
            string sindexes = XmlUtil.GetAttributeValue(item, "indexes", "");
            // Conversion en indexes d'ordre
            Indexes.Clear();
            // RemoveEmptyEntries drops the empty piece after the trailing ';', and a missing
            // attribute yields no indexes; a non-numeric piece makes Convert.ToInt32 throw.
            foreach (string s in sindexes.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                Indexes.Add(Convert.ToInt32(s));
        }

        public void ApplyIndexes()
        {
            // Only as many columns as stored entries are touched, and Columns[i] throws if the
            // grid now has fewer columns than that.
            for (int i = 0; i < Indexes.Count; i++)
            {
                this.Grid.Columns[i].DisplayIndex = (int)Indexes[i];
            }
        }
    }
}
