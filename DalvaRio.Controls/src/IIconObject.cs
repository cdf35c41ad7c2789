/*
 * Lets list items supply an icon, either directly or as an index into an image list.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DalvaRio.Controls {
    public interface IIconObject {
        Icon Icon { get; set; }
    }
    public interface IImageIndexObject {
        int ImageIndex { get; set; }
        ImageList ImageList { get; set; }
    }
}
