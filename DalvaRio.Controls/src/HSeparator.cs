/*
 * Horizontal separator two pixels high: a dark line on top and a light line beneath, drawn across
 * the full width, give an etched look.
 */
using System;
using System.Windows.Forms;

namespace DalvaRio.Controls {
    public class HSeparator : Control {
        public HSeparator() : base() {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.Size = new System.Drawing.Size(200, 2);
        }

        protected override void OnPaint(PaintEventArgs e) {
            System.Drawing.Graphics g = e.Graphics;
            g.DrawLine(System.Drawing.SystemPens.ControlDark, 0, 0, this.Width, 0);
            g.DrawLine(System.Drawing.SystemPens.ControlLightLight, 0, 1, this.Width, 1);
        }

        protected override void OnResize(EventArgs e) {
            // Only the width may change; any height set by a caller or a layout is put back to 2
            // here and in OnSizeChanged.
            this.Size = new System.Drawing.Size(this.Size.Width, 2);
            base.OnResize(e);
        }

        protected override void OnSizeChanged(EventArgs e) {
            this.Size = new System.Drawing.Size(this.Size.Width, 2);
            base.OnSizeChanged(e);
        }
    }
}
