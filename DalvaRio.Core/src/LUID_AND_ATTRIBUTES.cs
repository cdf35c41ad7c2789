namespace DalvaRio.Core {
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct LUID_AND_ATTRIBUTES {
        /// <summary>
        /// Attributes must follow Luid directly; with 4-byte alignment the struct is 12 bytes.
        /// </summary>
        public LUID Luid;
        public uint Attributes;
    }
}
