namespace DalvaRio.Core {
    using System;

    /// <summary>
    /// Flags combine with OR; SMTO_NORMAL is zero, so HasFlag(SMTO_NORMAL) always returns true.
    /// </summary>
    [Flags]
    public enum SendMessageTimeoutFlags: uint {
        SMTO_NORMAL = 0x00000000,
        SMTO_BLOCK = 0x00000001,
        SMTO_ABORTIFHUNG = 0x00000002,
        SMTO_NOTIMEOUTIFNOTHUNG = 0x00000008
    }
}
