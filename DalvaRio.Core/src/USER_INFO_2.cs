namespace DalvaRio.Core {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Field order and widths must stay exactly as declared; changing one shifts every later field
    /// when marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct USER_INFO_2 {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Username;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Password;
        public int PasswordAge;
        /// <summary>
        /// WindowsUserType is int-based, so this stays a 4-byte field.
        /// </summary>
        public WindowsUserType UserType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string HomeDir;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Comment;
        public int Flags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string ScriptPath;
        public int AuthFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string FullName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string UserComment;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Params;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Workstations;
        public int LastLogon;
        public int LastLogoff;
        public int ACCTExpire;
        public int MaxStorage;
        public int UnitsPerWeek;
        /// <summary>
        /// A raw pointer, not converted like the LPWStr fields.
        /// </summary>
        public IntPtr LogonHours;
        public int BadPwdCount;
        public int NumLogons;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string LogonServer;
        public int CountryCode;
        public int CodePage;
    }
}
