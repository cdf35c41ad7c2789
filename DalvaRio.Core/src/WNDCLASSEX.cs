namespace DalvaRio.Core {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// CharSet.Unicode marshals both string fields as UTF-16 pointers; declaration order fixes the
    /// native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WNDCLASSEX {
        private uint cbSize;
        private uint style;
        private IntPtr lpfnWndProc;
        private int cbClsExtra;
        private int cbWndExtra;
        private IntPtr hInstance;
        private IntPtr hIcon;
        private IntPtr hCursor;
        private IntPtr hbrBackground;
        private string lpszMenuName;
        private string lpszClassName;
        private IntPtr hIconSm;
    }
}
