namespace DalvaRio.ProcessManager.Logic.Profils
{
    /// <summary>
    /// represent the expected 
    /// state of a ExcludedService element.
    /// </summary>
    public enum ExcludedServiceState
    {
        /// <summary>
        /// The expected state is unknow
        /// </summary>
        Unknow = 0,
        /// <summary>
        /// The expected state is Started.
        /// </summary>
        Started,
        /// <summary>
        /// The expected state is Stopped.
        /// </summary>
        Stopped,
        /// <summary>
        /// The expected state is Paused.
        /// </summary>
        Paused

    }
}
