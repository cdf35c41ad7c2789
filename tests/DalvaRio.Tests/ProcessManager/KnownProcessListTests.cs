using System.Diagnostics;
using DalvaRio.ProcessManager.Logic.Processes;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class KnownProcessListTests
    {
        [Fact]
        public void Add_IsSafe_Remove_WithoutDuplicates()
        {
            DALDADEXProcess pro = DALDADEXProcess.GetProcessByID(Process.GetCurrentProcess().Id);
            KnownProcessList list = new KnownProcessList();
            // A new list knows only the low ids, so the test process starts out unknown.
            Assert.False(list.IsSafe(pro));

            list.Add(pro);
            // Added twice, but the list must still hold the process only once.
            list.Add(pro);
            Assert.True(list.IsSafe(pro));
            Assert.Single(list.KnownProcessInternalList);

            list.Remove(pro);
            Assert.False(list.IsSafe(pro));
            // Ids up to 8 are always known.
            Assert.True(list.IsSafe(DALDADEXProcess.GetProcessByID(1)));
        }
    }
}
