namespace DalvaRio.Core {
    using System.Runtime.InteropServices;

    /// <summary>
    /// CharSet.Unicode marshals both string fields as UTF-16 pointers; declaration order fixes the
    /// native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WNDCLASSEX {
        private uint cbSize;
        private uint style;
        private nint lpfnWndProc;
        private int cbClsExtra;
        private int cbWndExtra;
        private nint hInstance;
        private nint hIcon;
        private nint hCursor;
        private nint hbrBackground;
        private string lpszMenuName;
        private string lpszClassName;
        private nint hIconSm;
    }
}
