using System;
using System.Diagnostics;
using DalvaRio.Core;
using Xunit;

namespace DalvaRio.Tests
{
    public class WmiOwnerTests
    {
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
