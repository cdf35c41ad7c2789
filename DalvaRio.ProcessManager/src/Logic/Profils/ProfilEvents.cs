/*
 * Delegate signatures for handlers receiving the sender with ProfilActivatedEventArgs or
 * ProfilDesactivatedEventArgs.
 */
namespace DalvaRio.ProcessManager.Logic.Profils
{
    public delegate void ProfilActivatedEventHandler(object sender, ProfilActivatedEventArgs e);

    public delegate void ProfilDesactivatedEventHandler(object sender, ProfilDesactivatedEventArgs e);
}
