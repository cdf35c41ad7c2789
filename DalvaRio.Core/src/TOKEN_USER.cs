namespace DalvaRio.Core {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The only field is SID_AND_ATTRIBUTES, so both structs have the same layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TOKEN_USER {
        public SID_AND_ATTRIBUTES User;
    }
}
