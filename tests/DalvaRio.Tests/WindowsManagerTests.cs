using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using DalvaRio.Core;
using DalvaRio.Core.Security;
using Xunit;

namespace DalvaRio.Tests
{
    /// <summary>
    /// The user and privilege jobs of DalvaRio.Core, through the advapi32, kernel32, netapi32 and winsta
    /// stand-ins (stubs/native/bin on LD_LIBRARY_PATH).
    /// </summary>
    public class WindowsManagerTests
    {
        [Fact]
        public void GetLocalUsers_ListsThePasswdAccounts()
        {
            // Blank lines are skipped. The users must come back in passwd order.
            string[][] passwd = File.ReadAllLines("/etc/passwd").Where(l => l != "").Select(l => l.Split(':')).ToArray();
            // Without /etc/shadow, the disabled and no-password flags go unchecked.
            string[] shadow = File.Exists("/etc/shadow") ? File.ReadAllLines("/etc/shadow") : new string[0];

            WindowsUser[] users = WindowsManager.GetLocalUsers(@"\\" + WindowsManager.MachineName);

            Assert.Equal(passwd.Select(p => p[0]), users.Select(u => u.Login));
            for (int i = 0; i < users.Length; i++)
            {
                // The display name is the first comma-separated part of the comment field. A uid
                // of 0 means Administrator.
                Assert.Equal(passwd[i][4].Split(',')[0], users[i].Name);
                Assert.Equal(passwd[i][2] == "0" ? WindowsUserType.Administrator : WindowsUserType.User, users[i].Type);
                string pass = shadow.Select(l => l.Split(':')).Where(s => s[0] == users[i].Login).Select(s => s[1]).FirstOrDefault();
                if (pass != null)
                {
                    // A password starting with ! or * marks a disabled account. An empty one means
                    // no password.
                    Assert.Equal(pass.StartsWith("!") || pass.StartsWith("*"), users[i].Disabled);
                    Assert.Equal(pass == "", users[i].NoPassword);
                }
            }
            Assert.Equal(WindowsUserType.Administrator, users.First(u => u.Login == "root").Type);
        }

        [Fact]
        public void GetUserNameByProcessId_OwnProcessAndSystem()
        {
            Process self = Process.GetCurrentProcess();
            long start = self.StartTime.ToFileTime();
            // FILETIME holds the 64-bit time as two 32-bit halves, and the int casts keep the low
            // bits. So 0x01D9000080000000 gives low -2147483648 and high 0x01D90000.
            FILETIME time = new FILETIME { dwLowDateTime = (int)start, dwHighDateTime = (int)(start >> 32) };
            string name, domain;

            WindowsUser.GetUserNameByProcessId(self.Id, time, out name, out domain);
            Assert.Equal(Environment.UserName, name);
            Assert.Equal(Environment.MachineName, domain);

            // PID 0 reports the SYSTEM account of NT AUTHORITY.
            WindowsUser.GetUserNameByProcessId(0, time, out name, out domain);
            Assert.Equal("SYSTEM", name);
            Assert.Equal("NT AUTHORITY", domain);
        }

        [Fact]
        public void GetUserNameByProcessHandle_GivesTheOwner()
        {
            // Mono's Process.Handle is no Windows handle; the process pseudo-handle is what the
            // token call resolves.
            Process self = Process.GetCurrentProcess();
            Assert.Equal(Environment.UserName, WindowsUser.GetUserNameByProcessHandle(self.Threads, Win32.GetCurrentProcess(), self.Id));
        }

        [Fact]
        public void GetUserNameByProcessIdWMI_NamesOwnerOfOwnProcess()
        {
            string name, domain;
            WindowsUser.GetUserNameByProcessIdWMI(Process.GetCurrentProcess().Id, out name, out domain);

            Assert.Equal(Environment.UserName, name);
            Assert.Equal(Environment.MachineName, domain);
        }
    }
}
