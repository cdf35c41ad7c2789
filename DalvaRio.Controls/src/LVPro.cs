/*
 * List view that keeps full-row selection and double buffering on, maps horizontal positions to
 * columns, and repaints the first row whenever it gains or loses the first selected position. A
 * right click with nothing selected selects the item under the pointer, but only when a context
 * menu is attached.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.ComponentModel.Design;

namespace DalvaRio.Controls {
    public class LVPro : ListView {
        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;

        StringFormat sf;
        SolidBrush backBrush, backBrush2;
        int lastSelected = -1;

        public LVPro()
            : base() {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.DoubleBuffered = true;
            StringFormatFlags flgs = new StringFormatFlags();
            flgs |= StringFormatFlags.NoWrap;
            sf = new StringFormat(flgs);
            base.FullRowSelect = true;
            backBrush = new SolidBrush(Color.FromArgb(96, SystemColors.Highlight));
            backBrush2 = new SolidBrush(Color.FromArgb(128, SystemColors.InactiveBorder));
        }


        /// <summary>
        /// The getter reports the base value, which the constructor set to true, and the setter
        /// ignores assignments.
        /// </summary>
        public new bool FullRowSelect {
            get { return base.FullRowSelect; }
            set { }
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
        }

        /// <summary>
        /// Walks columns in collection order adding widths, with x measured from the first column's
        /// left edge: with widths 50 and 80, x 60 gives 1, while x 130 or a negative x gives -1.
        /// </summary>
        public int GetColumnAt(int x) {
            int i = 0, t = 0;
            for (; i < this.Columns.Count; i++) {
                if (x >= t && x < t + this.Columns[i].Width)
                    break;
                t += this.Columns[i].Width;
            }
            if (i < this.Columns.Count)
                return i;
            return -1;
        }


        public int GetColumnPosLeft(int index, int start) {
            // index may equal the column count, yielding the right edge of the last column: start
            // 0, widths 50 and 80 and index 2 give 130.
            if (index > this.Columns.Count)
                throw new IndexOutOfRangeException("Column does not exist");

            int pos = start;
            for (int i = 0; i < index; i++)
                pos += this.Columns[i].Width;
            return pos;
        }

        protected override void OnSelectedIndexChanged(EventArgs e) {
            if (this.SelectedIndices.Count > 0) {
                int index = this.SelectedIndices[0];
                // Row 0 is invalidated when it becomes the first selected row or stops being one;
                // lastSelected holds the previous first selection, -1 for none.
                if (index == 0 || lastSelected == 0) {
                    this.Invalidate(this.GetItemRect(0));
                }
                lastSelected = index;
            } else {
                if (lastSelected == 0) {
                    this.Invalidate(this.GetItemRect(0));
                }
                lastSelected = -1;
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnMouseClick(MouseEventArgs e) {
            if (e.Button == MouseButtons.Right && this.SelectedItems.Count == 0) {

                if (this.ContextMenuStrip != null || this.ContextMenu != null) {
                    ListViewItem li = this.GetItemAt(e.X, e.Y);
                    if (li != null) {
                        li.Selected = true;
                    }
                }
            }
            base.OnMouseClick(e);
        }
    }
}
