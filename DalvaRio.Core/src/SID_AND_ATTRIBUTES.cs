namespace DalvaRio.Core {
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct SID_AND_ATTRIBUTES {
        /// <summary>
        /// Pointer-sized, so the struct is 8 bytes in 32-bit processes and 16 in 64-bit ones.
        /// </summary>
        public IntPtr Sid;
        public int Attributes;
    }
}
