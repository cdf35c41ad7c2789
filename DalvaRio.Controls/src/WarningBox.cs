/*
 * Static shortcuts for warning message boxes with the exclamation icon, asking either yes or no,
 * or yes, no or cancel, and returning the chosen button as a DialogResult. Each set has four
 * overloads: with or without an owner window, and with a given title or DefaultTitle, a public
 * static field shared by every call that omits a title.
 */
using System.Windows.Forms;

namespace DalvaRio.Controls {
    public class WarningBox  {
        public static string DefaultTitle = "Warning";

        #region Show Yes No
        public static DialogResult ShowYesNo(IWin32Window owner, string msg) {
            return MessageBox.Show(owner, msg, DefaultTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
        }
        public static DialogResult ShowYesNo(IWin32Window owner, string msg, string title) {
            return MessageBox.Show(owner, msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
        }
        public static DialogResult ShowYesNo(string msg) {
            return MessageBox.Show(msg, DefaultTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
        }
        public static DialogResult ShowYesNo(string msg, string title) {
            return MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
        }
        #endregion

        #region Show Yes No Cancel
        /// <summary>
        /// Adds a Cancel button, so callers must handle DialogResult.Cancel as a third outcome
        /// besides Yes and No.
        /// </summary>
        public static DialogResult ShowYesNoCancel(IWin32Window owner, string msg) {
            return MessageBox.Show(owner, msg, DefaultTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
        }
        public static DialogResult ShowYesNoCancel(IWin32Window owner, string msg, string title) {
            return MessageBox.Show(owner, msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
        }
        public static DialogResult ShowYesNoCancel(string msg) {
            return MessageBox.Show(msg, DefaultTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
        }
        public static DialogResult ShowYesNoCancel(string msg, string title) {
            return MessageBox.Show(msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
        }
        #endregion


    }
}
