namespace DalvaRio.Core {
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct USER_INFO_0 {
        /// <summary>
        /// LPWStr makes this a UTF-16 string pointer, so the struct is one pointer wide.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Username;
    }
}
