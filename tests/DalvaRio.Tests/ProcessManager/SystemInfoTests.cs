using System;
using System.IO;
using System.Text.RegularExpressions;
using DalvaRio.ProcessManager.Logic.Infos;
using Xunit;

namespace DalvaRio.Tests.ProcessManager
{
    public class SystemInfoTests
    {
        private static long MemInfoKB(string key)
        {
            // meminfo gives kB. A missing key leaves the group empty, and long.Parse throws.
            // 8,000,000 kB is 8,192,000,000 bytes, past int range.
            return long.Parse(Regex.Match(File.ReadAllText("/proc/meminfo"), key + @":\s+(\d+)").Groups[1].Value);
        }

        [Fact]
        public void ReportsThisMachine()
        {
            SystemInfo info = new SystemInfo();
            try
            {
                // More than 2 GB must not overflow.
                Assert.Equal(MemInfoKB("MemTotal") * 1024, info.MemoryTotal);
                // MemoryUsed reads the "Available MBytes" counter, which moves with the machine.
                Assert.InRange(info.MemoryUsed, MemInfoKB("MemAvailable") / 1024 - 512, MemInfoKB("MemAvailable") / 1024 + 512);
            }
            finally
            {
                info.Dispose();
            }
        }
    }
}
