namespace DalvaRio.Core {
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct LUID {
        /// <summary>
        /// Sequential layout keeps both 32-bit fields in declared order, giving 8 bytes.
        /// </summary>
        public uint LowPart;
        public int HighPart;
    }
}
