namespace DalvaRio.Core {
    /// <summary>
    /// Values rise from least to most capability, so numeric comparisons follow that order.
    /// </summary>
    public enum ImpersonationLevel {
        SecurityAnonymous   = 0x00000000,       //SEE WINNT.H
        SecurityIdentification  = 0x00000001,   //SEE WINNT.H
        SecurityImpersonation   = 0x00000002,   //SEE WINNT.H
        SecurityDelegation  = 0x00000003        //SEE WINNT.H
    }
}
