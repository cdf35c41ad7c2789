namespace DalvaRio.Core.Security {
    /// <summary>
    /// WELL_KNOWN_SID_TYPE values as in WINNT.H.
    /// </summary>
    public enum WellKnownSIDType {
        WinLocalSystemSid = 22,
        WinLocalServiceSid = 23,
        WinNetworkServiceSid = 24
    }
}
