/*
 * Delegate signatures pairing a sender with ProcessEventArgs or ProcessesEventArgs payloads.
 */
namespace DalvaRio.ProcessManager.Logic.Processes
{
    public delegate void ProcessEventHandler(object sender, ProcessEventArgs e);

    public delegate void ProcessesEventHandler(object sender, ProcessesEventArgs e);
}
