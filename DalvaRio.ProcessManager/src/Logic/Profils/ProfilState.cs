namespace DalvaRio.ProcessManager.Logic.Profils
{
    /// <summary>
    /// represent the state of a Profil.
    /// </summary>
    public enum ProfilState
    {
        /// <summary>
        /// the Profil is active.
        /// </summary>
        Active = 0,
        /// <summary>
        /// the Profil is activating.
        /// </summary>
        Activation,
        /// <summary>
        /// the Profil is not active.
        /// </summary>
        Inactive,
        /// <summary>
        /// the Profil is desactivating.
        /// </summary>
        Desactivation
    }
}
