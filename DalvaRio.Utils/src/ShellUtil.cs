/*
 * Wraps a few user32.dll window calls and starts Explorer to show a file selected in its folder.
 * RefreshSystemTray finds the taskbar window by its class name and asks it to update, and does
 * nothing when no such window is found.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace DalvaRio.Utils
{
    public static class ShellUtil
    {
        /// <summary>
        /// 刷新系统托盘图标
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public extern static IntPtr SendMessage(
        IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public static void ShowFileInShell(string filename)
        {
            // Double quotes are stripped from the name before it is wrapped in quotes, so the name
            // cannot end the quoted argument early; a null name becomes an empty path.
            System.Diagnostics.ProcessStartInfo psi =
                new System.Diagnostics.ProcessStartInfo("explorer.exe", "/select,\"" + (filename ?? "").Replace("\"", "") + "\"");
            psi.UseShellExecute = false;
            Process.Start(psi);
        }

        public static void RefreshSystemTray()
        {
            IntPtr hWnd = FindWindow("Shell_TrayWnd", "");
            if (hWnd != IntPtr.Zero)
            {
                ShellUtil.UpdateWindow(hWnd);
            }
        }

    }
}
