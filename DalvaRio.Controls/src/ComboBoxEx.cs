/*
 * Combo box that draws each item itself so an item can show a small icon before its text. Items
 * implementing IImageIndexObject take their picture from an image list, items implementing
 * IIconObject from an icon, and all others draw as text only. Two helpers find items by the text
 * their ToString returns.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DalvaRio.Controls {
    /// <summary>
    /// Pro combobox
    /// </summary>
    public class ComboBoxEx : ComboBox {
        public ComboBoxEx()
            : base() {
            // Fixed owner-draw mode is what makes Windows Forms call OnDrawItem for every item at
            // ItemHeight.
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e) {
            object itemObj = null;
            Image icon = null;
            int top = e.Bounds.Top;
            Graphics g = e.Graphics;
            // The index is -1 when the edit area is drawn with no item, so only an in-range index
            // yields an item and icon.
            if (e.Index >= 0 && e.Index < this.Items.Count) {
                itemObj = this.Items[e.Index];
                if (itemObj is IImageIndexObject) {
                    IImageIndexObject imgio = (IImageIndexObject)itemObj;
                    if (imgio.ImageList != null && imgio.ImageIndex >= 0 && imgio.ImageIndex < imgio.ImageList.Images.Count) {
                        icon = imgio.ImageList.Images[imgio.ImageIndex];
                    }
                } else if (itemObj is IIconObject) {
                    if (((IIconObject)itemObj).Icon != null)
                        icon = ((IIconObject)itemObj).Icon.ToBitmap();
                }
            }

            e.DrawBackground();
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus) {
                e.DrawFocusRectangle();
            }
            int left = 0;
            if (icon != null) {
                // The icon fills a square ItemHeight on each side at the item's left edge, and the
                // text then starts ItemHeight plus two pixels in.
                g.DrawImage(icon,
                    new Rectangle(new Point(e.Bounds.Location.X, e.Bounds.Location.Y),
                    new Size(this.ItemHeight, this.ItemHeight)));
                left += this.ItemHeight;
                icon.Dispose();
            }
            if (itemObj != null) {
                // Centres the text line: a 20-pixel item with a 13-pixel font gives 3.5, truncated
                // to 3.
                top = top + (int)((e.Bounds.Height - this.Font.Height) / 2.0f);
                SolidBrush b;
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
                    b = new SolidBrush(Color.White);
                } else {
                    b = new SolidBrush(this.ForeColor);
                }
                g.DrawString(itemObj.ToString(), this.Font, b, new Point(left + 2, top));
                b.Dispose();
            }
        }

        #region Manipulate DataSource Items
        /// <summary>
        /// Picks the first item whose ToString equals text exactly and case-sensitively; with no
        /// match, or null text, the selection is cleared to -1.
        /// </summary>
        public void SetSelectedByText(string text) {
            for (int i = 0; i < this.Items.Count; i++) {
                if (this.Items[i].ToString().Equals(text)) {
                    this.SelectedIndex = i;
                    return;
                }
            }
            this.SelectedIndex = -1;
        }

        public bool ContainText(string text) {
            for (int i = 0; i < this.Items.Count; i++) {
                if (this.Items[i].ToString().Equals(text)) {
                    return true;
                }
            }
            return false;
        }

        #endregion

    }
}
