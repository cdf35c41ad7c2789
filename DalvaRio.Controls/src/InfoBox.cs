using System.Windows.Forms;

namespace DalvaRio.Controls {
    /// <summary>
    /// Static helpers for information messages with only an OK button and the Information icon.
    /// </summary>
    public class InfoBox {
        /// <summary>
        /// This is a shared static title, read at each call of the overloads that take no title.
        /// </summary>
        public static string DefaultTitle = "Information";

        #region Show
        public static DialogResult Show(IWin32Window owner, string msg) {
            return MessageBox.Show(owner, msg, DefaultTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion

    }
}
