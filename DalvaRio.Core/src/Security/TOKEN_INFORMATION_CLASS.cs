namespace DalvaRio.Core.Security {
    /// <summary>
    /// Values as in WINNT.H; they start at 1.
    /// </summary>
    public enum TOKEN_INFORMATION_CLASS {
        TokenUser = 1,
        TokenGroups,
        TokenPrivileges,
        TokenOwner,
        TokenPrimaryGroup,
        TokenDefaultDacl,
        TokenSource,
        TokenType,
        TokenImpersonationLevel,
        TokenStatistics
    }
}
