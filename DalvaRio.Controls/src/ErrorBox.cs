/*
 * Static shortcuts for an error message box with a single OK button and the hand icon. Overloads
 * without a title use DefaultTitle, a public static field any caller can change for all later
 * calls; overloads with an owner show the box modal to that window.
 */
using System.Windows.Forms;

namespace DalvaRio.Controls {
    public class ErrorBox {
        public static string DefaultTitle = "Error";

        #region Show
        public static DialogResult Show(IWin32Window owner, string msg) {
            return MessageBox.Show(owner, msg, DefaultTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static DialogResult Show(IWin32Window owner, string msg, string title) {
            return MessageBox.Show(owner, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static DialogResult Show(string msg) {
            return MessageBox.Show(msg, DefaultTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static DialogResult Show(string msg, string title) {
            return MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        #endregion

    }
}
