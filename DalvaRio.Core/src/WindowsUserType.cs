namespace DalvaRio.Core {
    /// <summary>
    /// USER_INFO_2.UserType is marshalled as this enum's int value, so keep these values explicit.
    /// </summary>
    public enum WindowsUserType {
        Guest = 0x0,
        User = 0x1,
        Administrator = 0x2,
        ActiveDirectoryUser = 0x3
    }
}
