using System;
using System.Drawing;
using System.Windows.Forms;
using DalvaRio.Controls;

namespace DalvaRio.Examples {
    /// <summary>
    /// A ComboBoxEx item that draws an icon beside its text.
    /// </summary>
    class IconItem : IIconObject {
        private Icon icon;
        private string text;

        public IconItem(string text, Icon icon) { this.text = text; this.icon = icon; }

        public Icon Icon {
            get { return icon; }
            set { icon = value; }
        }

        public override string ToString() { return text; }
    }

    /// <summary>
    /// One form that shows each control of DalvaRio.Controls once.
    /// </summary>
    class ExampleForm : Form {
        private Label status = new Label();

        public ExampleForm() {
            this.Text = "DalvaRio.Controls example";
            this.ClientSize = new Size(440, 400);

            // ComboBoxEx: items carry icons; SetSelectedByText picks one by its text.
            ComboBoxEx combo = new ComboBoxEx();
            combo.SetBounds(10, 10, 200, 21);
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Items.Add(new IconItem("Information", SystemIcons.Information));
            combo.Items.Add(new IconItem("Warning", SystemIcons.Warning));
            combo.Items.Add(new IconItem("Error", SystemIcons.Error));
            combo.SetSelectedByText("Warning");

            // DALDADEXTooltip: a title and an icon, on the combo box.
            DALDADEXTooltip tip = new DALDADEXTooltip();
            tip.ToolTipTitle = "ComboBoxEx";
            tip.Icon = SystemIcons.Information.ToBitmap();
            tip.SetToolTip(combo, "Items implement IIconObject.");
            // ShowAlways: without a window manager (Xvfb) the form is never active.
            tip.ShowAlways = true;

            // LVPro: Details view with LVProSubItem cells and a context menu.
            LVPro lv = new LVPro();
            lv.SetBounds(10, 45, 420, 120);
            lv.View = View.Details;
            lv.Columns.Add("Name", 140);
            lv.Columns.Add("Id", 80);
            lv.Columns.Add("Memory (KB)", 120);
            string[] names = { "init", "shell", "editor" };
            for (int i = 0; i < names.Length; i++) {
                ListViewItem li = new ListViewItem(names[i]);
                li.SubItems.Add(new LVProSubItem(i + 1));
                li.SubItems.Add(new LVProSubItem((i + 1) * 1024));
                lv.Items.Add(li);
            }
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Remove", null, delegate {
                foreach (ListViewItem li in lv.SelectedItems)
                    lv.Items.Remove(li);
            });
            lv.ContextMenuStrip = menu;
            lv.MouseClick += delegate(object s, MouseEventArgs e) {
                status.Text = "LVPro column at x=" + e.X + ": " + lv.GetColumnAt(e.X);
            };

            // ImageBox over an ImageList; a click moves SelectedIndex.
            ImageList il = new ImageList();
            il.ColorDepth = ColorDepth.Depth32Bit;
            il.ImageSize = new Size(32, 32);
            foreach (Icon ico in new Icon[] { SystemIcons.Application, SystemIcons.Asterisk, SystemIcons.Error,
                SystemIcons.Exclamation, SystemIcons.Hand, SystemIcons.Question, SystemIcons.Warning, SystemIcons.WinLogo })
                il.Images.Add(ico);
            ImageBox box = new ImageBox();
            box.SetBounds(10, 175, 200, 100);
            box.ImageList = il;
            box.SelectedIndex = 0;
            box.MouseClick += delegate {
                status.Text = "ImageBox SelectedIndex: " + box.SelectedIndex;
            };

            HSeparator sep = new HSeparator();
            sep.SetBounds(10, 290, 420, 2);

            // Buttons that open the message boxes.
            Button info = new Button();
            info.SetBounds(10, 305, 100, 25);
            info.Text = "InfoBox";
            info.Click += delegate { InfoBox.Show(this, "InfoBox.Show"); };
            Button warn = new Button();
            warn.SetBounds(120, 305, 100, 25);
            warn.Text = "WarningBox";
            warn.Click += delegate {
                status.Text = "WarningBox.ShowYesNo: " + WarningBox.ShowYesNo(this, "Continue?");
            };
            Button err = new Button();
            err.SetBounds(230, 305, 100, 25);
            err.Text = "ErrorBox";
            err.Click += delegate { ErrorBox.Show(this, "ErrorBox.Show"); };

            status.SetBounds(10, 345, 420, 20);
            status.Text = "Click the list or the images.";

            this.Controls.AddRange(new Control[] { combo, lv, box, sep, info, warn, err, status });
        }
    }

    static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
