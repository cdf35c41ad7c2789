namespace DalvaRio.Core.Security {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Windows declares one inline LUID_AND_ATTRIBUTES (ANYSIZE_ARRAY), so only the first array
    /// entry is marshalled and the struct is 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TOKEN_PRIVILEGES {
        public uint PrivilegeCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public LUID_AND_ATTRIBUTES[] Privileges;
    }
}
