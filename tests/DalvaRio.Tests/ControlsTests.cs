using System.Drawing;
using System.Windows.Forms;
using DalvaRio.Controls;
using Xunit;

namespace DalvaRio.Tests
{
    public class ControlsTests
    {
        /// <summary>Lets a test click an ImageBox at a point.</summary>
        class ClickableImageBox : ImageBox
        {
            public void ClickAt(int x, int y)
            {
                OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }
        }

        static ImageList Images(int count, int width, int height)
        {
            ImageList il = new ImageList();
            il.ImageSize = new Size(width, height);
            for (int i = 0; i < count; i++)
                il.Images.Add(new Bitmap(width, height));
            return il;
        }

        [Fact]
        public void ImageBox_TileSize_GrowsToFitImagesButNeverShrinks()
        {
            ImageBox box = new ImageBox();
            box.ImageList = Images(1, 32, 16);
            Assert.Equal(new Size(32, 20), box.TileSize);
            box.ImageList = Images(1, 16, 16);
            Assert.Equal(new Size(32, 20), box.TileSize);
        }

        [Fact]
        public void ImageBox_Click_SelectsTheTileRowByRow()
        {
            // 200 px wide less 17 for the scroll bar over 32x20 tiles gives 5 columns.
            ClickableImageBox box = new ClickableImageBox();
            box.Size = new Size(200, 100);
            box.ImageList = Images(12, 32, 16);

            box.ClickAt(40, 25);
            Assert.Equal(6, box.SelectedIndex);
            // Right of the last full column lands in the last column.
            box.ClickAt(195, 5);
            Assert.Equal(4, box.SelectedIndex);
            // Past the last image keeps the selection.
            box.ClickAt(100, 45);
            Assert.Equal(4, box.SelectedIndex);

            // Narrower than one tile, it still lays the images out in one column and paints.
            box.Size = new Size(30, 100);
            box.DrawToBitmap(new Bitmap(30, 100), new Rectangle(0, 0, 30, 100));
            box.ClickAt(5, 45);
            Assert.Equal(2, box.SelectedIndex);
        }

        [Fact]
        public void LVPro_ColumnMaths_CountsWidthsInOrder()
        {
            LVPro lv = new LVPro();
            lv.View = View.Details;
            lv.Columns.Add("a", 50);
            lv.Columns.Add("b", 80);

            Assert.Equal(0, lv.GetColumnAt(0));
            Assert.Equal(0, lv.GetColumnAt(49));
            Assert.Equal(1, lv.GetColumnAt(50));
            Assert.Equal(1, lv.GetColumnAt(129));
            Assert.Equal(-1, lv.GetColumnAt(130));
            Assert.Equal(-1, lv.GetColumnAt(-1));
            Assert.Equal(60, lv.GetColumnPosLeft(1, 10));
            // The column count gives the right edge of the last column.
            Assert.Equal(140, lv.GetColumnPosLeft(2, 10));
            Assert.Throws<System.IndexOutOfRangeException>(() => lv.GetColumnPosLeft(3, 0));
        }

        [Fact]
        public void ComboBoxEx_SetSelectedByText_FirstExactMatchOrNone()
        {
            ComboBoxEx combo = new ComboBoxEx();
            combo.Items.AddRange(new object[] { "Alpha", "Beta", "Beta" });

            combo.SetSelectedByText("Beta");
            Assert.Equal(1, combo.SelectedIndex);
            // The compare is case-sensitive; no match clears the selection.
            combo.SetSelectedByText("alpha");
            Assert.Equal(-1, combo.SelectedIndex);
        }
    }
}
