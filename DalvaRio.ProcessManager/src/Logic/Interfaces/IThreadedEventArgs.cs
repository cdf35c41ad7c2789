/*
 * Event-argument contract tracking thread origin, queried and cancelled per source name.
 */
namespace DalvaRio.ProcessManager.Logic.Interfaces
{
    public interface IThreadedEventArgs
    {
        bool FromThread { get; }
        bool IsFromThread(string srcName);
        void CancelFromThread(string srcName);
    }
}
