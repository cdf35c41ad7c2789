/*
 * Scrollable control that lays out every image of an ImageList in a grid of equal tiles, left to
 * right and then down, and lets a click select one tile. Columns come from control width over tile
 * width, rows from image count over columns, and ResizeOccurs turns that into AutoScrollMinSize so
 * the grid scrolls vertically. Painting shifts each tile by the scroll position and passes those
 * meeting the clip rectangle to OnDrawItem.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DalvaRio.Controls {
    public class ImageBox : ScrollableControl {
        private Brush BackBrush, ForeBrush;
        private ImageList il;
        private Rectangle bnd;
        private Size ts;
        private int selIdx = -1;

        public ImageBox()
            : base() {
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
            // Tiles start at 20 by 20; assigning an ImageList can only enlarge them.
            this.ts = new Size(20, 20);
            // These brushes come from the initial colours; setting BackColor below raises
            // OnBackColorChanged when the colour differs, which replaces BackBrush.
            this.BackBrush = new SolidBrush(this.BackColor);
            this.ForeBrush = new SolidBrush(this.ForeColor);
            this.bnd = new Rectangle(0, 0, this.Width, this.Height);

            BackColor = SystemColors.Window;
            this.AutoScroll = true;
            this.AutoScrollMinSize = this.Size;
        }

        public ImageList ImageList {
            get { return this.il; }
            set {
                this.il = value;
                // Tiles grow to hold the images but never shrink: a 20 by 20 tile with 32 by 16
                // images becomes 32 by 20.
                if (this.il != null && (this.il.ImageSize.Width > this.ts.Width || this.il.ImageSize.Height > this.ts.Height)) {
                    this.ts = new Size(
                        Math.Max(this.ts.Width, this.il.ImageSize.Width),
                        Math.Max(this.ts.Height, this.il.ImageSize.Height));
                }
                this.ResizeOccurs();
                this.Refresh();
            }
        }

        public Rectangle InnerBounds { get { return this.bnd; } }

        public Size TileSize {
            get { return this.ts; }
            set {
                // Unlike the ImageList setter, this takes the size as given, even when smaller
                // than the images.
                this.ts = value;
                this.ResizeOccurs();
                this.Refresh();
            }
        }

        public int SelectedIndex {
            get { return this.selIdx; }
            set {
                // Values below -1 become -1, meaning no selection; the control redraws at once.
                this.selIdx = value < -1 ? -1 : value;
                this.Refresh();
            }
        }

        public override bool AutoScroll {
            get { return base.AutoScroll; }
            set { base.AutoScroll = value; this.Refresh(); }
        }

        protected override void OnMouseClick(MouseEventArgs e) {
            int x, y, cols, imageCol, imageRow, imageIndex;
            x = e.X;
            y = e.Y;
            // AutoScrollPosition is zero or negative when scrolled, so subtracting it turns client
            // coordinates into grid coordinates.
            x -= this.AutoScrollPosition.X;
            y -= this.AutoScrollPosition.Y;
            cols = this.GetColumnsCount()-1;
            // Width 117 with AutoScroll and 20-pixel tiles gives 5 columns (cols is 4); a click at
            // (50, 10) scrolled down by 100 gives x 50, y 110, column 2, row 5, index 27. Clicks
            // right of the last column count as that column.
            imageCol = Math.Min((int)Math.Floor((float)x / ts.Width),cols);
            imageRow = (int)Math.Floor((float)y / ts.Height);
            imageIndex = imageRow * (cols+1) + imageCol;

            // A click past the last image, or with no ImageList, leaves the selection unchanged.
            if (this.ImageList != null && imageIndex < this.ImageList.Images.Count && imageIndex > -1) {
                this.SelectedIndex = imageIndex;
            }

            base.OnMouseClick(e);
        }

        protected override void OnResize(EventArgs e) {
            this.ResizeOccurs();
            base.OnResize(e);
        }

        protected override void OnSizeChanged(EventArgs e) {
            this.ResizeOccurs();
            base.OnSizeChanged(e);
        }

        private void ResizeOccurs() {
            this.bnd = new Rectangle(0, 0, this.Width, this.Height);

            int cols = this.GetColumnsCount();
            int rows = this.GetRowsCount();

            Size s;
            // With AutoScroll, 17 pixels of width are set aside for the vertical scroll bar,
            // matching GetColumnsCount; the height is the taller of the control and rows times
            // tile height, so 9 images in 4 columns of 20-pixel tiles need 60.
            if (this.AutoScroll)
                s = new Size(this.Width - 17, Math.Max(this.Height, rows * this.ts.Height));
            else
                s = new Size(this.Width, Math.Max(this.Height, rows * this.ts.Height));
            this.AutoScrollMinSize = s;
        }

        protected override void OnBackColorChanged(EventArgs e) {
            // The old brush is disposed before its replacement is made, so one brush per colour is
            // held.
            this.BackBrush.Dispose();
            this.BackBrush = new SolidBrush(this.BackColor);
            this.Refresh();
            base.OnBackColorChanged(e);
        }

        protected override void OnForeColorChanged(EventArgs e) {
            this.ForeBrush.Dispose();
            this.ForeBrush = new SolidBrush(this.ForeColor);
            this.Refresh();
            base.OnForeColorChanged(e);
        }


        protected override void OnPaintBackground(PaintEventArgs e) {
            e.Graphics.FillRectangle(this.BackBrush, e.ClipRectangle);
        }

        protected override void OnPaint(PaintEventArgs e) {
            if (this.il != null) {
                for (int i = 0; i < this.il.Images.Count; i++) {
                    Rectangle ir = this.GetItemBounds(i);
                    Rectangle dr = e.ClipRectangle;
                    // Grid positions are shifted by the scroll offset so the bounds match the
                    // screen before the clip test.
                    ir.X = ir.X + this.AutoScrollPosition.X;
                    ir.Y = ir.Y + this.AutoScrollPosition.Y;
                    if (IsVisible(ir, dr)) {
                        this.OnDrawItem(new ImageBoxDrawItemEventArgs(i, e.Graphics, (i == this.selIdx), ir));
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses can override this to draw tiles differently; the base version highlights the
        /// selected tile and then draws the image centred in it.
        /// </summary>
        protected virtual void OnDrawItem(ImageBoxDrawItemEventArgs e) {
            if (e.Selected) {
                e.DrawBackGround();
            }
            e.Graphics.DrawImage(this.il.Images[e.Index], GetImagePosition(e.Bounds));
        }

        /// <summary>
        /// Two rectangles overlap if a corner of either lies inside the other, edges inclusive so
        /// touching counts; the last two tests catch a cross shape, where one rectangle is wider
        /// and the other taller and no corner falls inside.
        /// </summary>
        private bool IsVisible(Rectangle ItemBnd, Rectangle Clip) {
            Rectangle r;
            Point[] p;

            r = ItemBnd;
            p = new Point[] { r.Location, new Point(r.Right, r.Location.Y), new Point(r.Location.X, r.Bottom), new Point(r.Right, r.Bottom) };
            foreach (Point pt in p) {
                if (pt.X >= Clip.Left && pt.X <= Clip.Right && pt.Y >= Clip.Top && pt.Y <= Clip.Bottom)
                    return true;
            }

            r = Clip;
            p = new Point[] { r.Location, new Point(r.Right, r.Location.Y), new Point(r.Location.X, r.Bottom), new Point(r.Right, r.Bottom) };
            foreach (Point pt in p) {
                if (pt.X >= ItemBnd.Left && pt.X <= ItemBnd.Right && pt.Y >= ItemBnd.Top && pt.Y <= ItemBnd.Bottom)
                    return true;
            }

            if (ItemBnd.Left > Clip.Left && ItemBnd.Left < Clip.Right && Clip.Top > ItemBnd.Top && Clip.Top < ItemBnd.Bottom)
                return true;
            if (Clip.Left > ItemBnd.Left && Clip.Left < ItemBnd.Right && ItemBnd.Top > Clip.Top && ItemBnd.Top < Clip.Bottom)
                return true;

            return false;
        }

        #region Calculate
        private int GetColumnsCount() {
            int cols;
            if (this.AutoScroll) {
                // Width 100 with AutoScroll and 20-pixel tiles gives 83 / 20 = 4.15, so 4 columns.
                cols = Floor((float)(this.Width - 17) / (float)this.ts.Width);
            } else {
                cols = Floor((float)this.Width / (float)this.ts.Width);
            }
            // A control narrower than one tile still shows one column.
            return Math.Max(cols, 1);
        }
        private int GetRowsCount() {
            int cols = this.GetColumnsCount();
            if (this.il == null)
                return 0;
            // Rounds up so a partial last row counts: 7 images in 3 columns need 3 rows; with no
            // ImageList there are none.
            int rows = Ceil((float)this.il.Images.Count / (float)cols);
            return rows;
        }

        private Rectangle GetItemBounds(int idx) {
            // Index 7 in 3 columns falls in row 2, column 1, so with 20-pixel tiles its tile
            // starts at (20, 40).
            int x = this.GetImageCol(idx) * this.ts.Width;
            int y = this.GetImageRow(idx) * this.ts.Height;

            Rectangle r = new Rectangle(new Point(x, y), this.ts);
            return r;
        }

        private int GetImageRow(int idx) {
            int cols = this.GetColumnsCount();
            int row = Floor((float)idx / (float)cols);
            return row;
        }
        private int GetImageCol(int idx) {
            int cols = this.GetColumnsCount();
            int col = idx % cols;
            return col;
        }

        private Point GetImagePosition(Rectangle itemBound) {
            // Centres the image in its tile: a 32-pixel tile with a 16-pixel image puts it 8
            // pixels in from each edge.
            Point p = new Point(
                (this.ts.Width - this.il.ImageSize.Width) / 2 + itemBound.X,
                (this.ts.Height - this.il.ImageSize.Height) / 2 + itemBound.Y
                );
            return p;
        }

        /// <summary>
        /// Subtracting the fractional part and casting gives the same as a plain int cast, which
        /// truncates toward zero: 4.15 gives 4 and -0.5 gives 0.
        /// </summary>
        private int Floor(float f) {
            float d = f - (int)f;
            int i = (int)(f - d);
            return i;
        }
        /// <summary>
        /// Adds one whenever a fractional part remains: 2.33 gives 3 and 2.0 stays 2.
        /// </summary>
        private int Ceil(float f) {
            float d = f - (int)f;
            int i = (int)(f - d);
            if (d == 0.0f) {
                return i;
            }
            return i + 1;
        }

        #endregion
    }

    /// <summary>
    /// Carries one tile's index, graphics, selection state and on-screen bounds to OnDrawItem; all
    /// values are fixed at construction.
    /// </summary>
    public class ImageBoxDrawItemEventArgs : EventArgs {
        private Rectangle bnd;
        private int idx;
        private bool sel;
        private Graphics g;

        public int Index { get { return this.idx; } }
        public Graphics Graphics { get { return this.g; } }
        public bool Selected { get { return this.sel; } }
        public Rectangle Bounds { get { return this.bnd; } }

        public ImageBoxDrawItemEventArgs(int index, Graphics graphics, bool selected, Rectangle itemBnd) {
            idx = index;
            g = graphics;
            sel = selected;
            bnd = itemBnd;
        }

        public void DrawBackGround() {
            g.FillRectangle(SystemBrushes.Highlight, bnd);
        }
    }
}
