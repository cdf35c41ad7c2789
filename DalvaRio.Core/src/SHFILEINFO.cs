namespace DalvaRio.Core {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// CharSet.Auto must match SHGetFileInfo's declaration: the two names are MAX_PATH and 80
    /// characters of that character set, inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SHFILEINFO {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
