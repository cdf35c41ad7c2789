/*
 * Tooltip that always paints itself: an optional background image or the standard background, an
 * optional icon at the top-left, a border, a bold title and the tip text below it. The OwnerDraw,
 * IsBalloon and ToolTipIcon members are hidden by versions whose getters report fixed values and
 * whose setters do nothing.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace DalvaRio.Controls {
    public class DALDADEXTooltip : ToolTip {
        private Brush txtBrush;
        private Image background, icon;

        public Image Background {
            get { return background; }
            set { background = value; }
        }

        public Image Icon {
            get { return icon; }
            set { icon = value; }
        }

        public new bool OwnerDraw { get { return true; } set { } }
        public new bool IsBalloon { get { return false; } set { } }
        public new ToolTipIcon ToolTipIcon { get { return ToolTipIcon.None; } set { } }

        public DALDADEXTooltip() : base() { Init(); }
        public DALDADEXTooltip(IContainer cont) : base(cont) { Init(); }

        private void Init() {
            this.txtBrush = new SolidBrush(Color.Black);
            this.Draw += new DrawToolTipEventHandler(this.DALDADEXTooltip_Draw);
            // Owner drawing on the base is what makes the Draw event fire, so DALDADEXTooltip_Draw
            // does the painting.
            base.OwnerDraw = true;
            base.IsBalloon = false;
            base.ToolTipIcon = ToolTipIcon.Info;
        }

        private void DALDADEXTooltip_Draw(object sender, DrawToolTipEventArgs e) {
            if (this.background != null) {
                e.Graphics.DrawImage(this.background, e.Bounds);
            } else {
                e.DrawBackground();
            }

            if (this.icon != null) {
                e.Graphics.DrawImageUnscaled(this.icon, new Point(5, 5));
            }
            e.DrawBorder();
            // Tip text is laid out in a box 10 pixels in and 30 down, leaving the top strip for
            // the icon and title.
            Rectangle r = new Rectangle(e.Bounds.X+10, e.Bounds.Y+30, e.Bounds.Width-10, e.Bounds.Height-30);
            e.Graphics.DrawString(e.ToolTipText, e.Font, txtBrush, r);
            // The title sits after the icon when there is one; the bold font is made and disposed
            // on each draw.
            Point p = new Point((icon == null ? 5 : 28), 7);
            Font f = new Font(e.Font, FontStyle.Bold);
            e.Graphics.DrawString(this.ToolTipTitle, f, txtBrush, p);
            f.Dispose();
        }
    }
}
