namespace DalvaRio.ProcessManager.Logic.Services
{
    /// <summary>
    /// Numbers follow Windows service start types, so a raw value 0 casts to None.
    /// </summary>
    public enum ServiceStartMode
    {
        None = 0,
        Automatic = 2, //Started automatically by the operating system, during system startup.
        Manual = 3, //Started only manually, by a user (using the Services Control Manager) or by an application. 
        Desactivated = 4 //Cannot be started, either manually or by an application.
    }
}
