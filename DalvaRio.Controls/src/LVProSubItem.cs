using System.Windows.Forms;

namespace DalvaRio.Controls {
    /// <summary>
    /// Custom ListViewSubItem for ListViewPro
    /// </summary>
    public class LVProSubItem : ListViewItem.ListViewSubItem {
        /// <summary>
        /// Holds the value shown by this subitem; the displayed string is always this object's
        /// ToString result.
        /// </summary>
        private object obj;

        /// <summary>
        /// Creates a new Subitem based on specified object
        /// </summary>
        /// <param name="o">The object which represents the new subitem</param>
        public LVProSubItem(object o) {
            // o must not be null, since its ToString sets the initial text.
            this.obj = o;
            base.Text = obj.ToString();
        }

        /// <summary>
        /// Gets or sets the text which representt this subItem
        /// </summary>
        public object Text {
            get { return this.obj; }
            set { this.obj = value; base.Text = obj.ToString(); }
        }

        public override string ToString() {
            return this.obj.ToString();
        }
    }
}
