using System;
using System.Linq;
using DalvaRio.Core;
using Xunit;

namespace DalvaRio.Tests
{
    /// <summary>
    /// The domain calls against the stand-in domain controller that stubs/ldap/slapd.sh starts
    /// (tests/run.sh starts it before the tests) at DALVARIO_LDAP_SERVER, 127.0.0.1:10389 by default.
    /// </summary>
    public class DomainTests
    {
        /// <summary>
        /// Read on every use, so a test that changes DALDADEX_LDAP_SERVER also changes the address
        /// given to GetDomainPrinters below.
        /// </summary>
        private static string Server
        {
            get { return Environment.GetEnvironmentVariable("DALVARIO_LDAP_SERVER") ?? "127.0.0.1:10389"; }
        }

        [Fact]
        public void InDomain_FollowsTheServer_AndGetDomainListNamesTheDomain()
        {
            Assert.True(WindowsManager.InDomain);
            Assert.Equal(new[] { "CORP" }, WindowsManager.GetDomainList());

            string saved = Environment.GetEnvironmentVariable("DALVARIO_LDAP_SERVER");
            // Points the variable at an address the test expects no server at. InDomain must then
            // turn false, so it cannot be cached from the first check.
            Environment.SetEnvironmentVariable("DALVARIO_LDAP_SERVER", "127.0.0.1:1");
            try
            {
                Assert.False(WindowsManager.InDomain);
            }
            finally
            {
                // Restored in finally so a failed assert does not leave later tests on the dead
                // address. A null saved value removes the variable again.
                Environment.SetEnvironmentVariable("DALVARIO_LDAP_SERVER", saved);
            }
        }

        [Fact]
        public void GetDomainUsers_ListsBothUsers_DisabledOneMarked()
        {
            // Sorted so the asserts do not depend on the order the directory returns entries in.
            WindowsUser[] users = WindowsManager.GetDomainUsers(null).OrderBy(u => u.Login).ToArray();

            Assert.Equal(new[] { "anna", "boris" }, users.Select(u => u.Login));
            Assert.Equal(new[] { "Anna Petrova", "Boris Ivanov" }, users.Select(u => u.Name));
            Assert.Equal(new[] { "Accountant", "Left the company" }, users.Select(u => u.Description));
            Assert.Equal(new[] { false, true }, users.Select(u => u.Disabled));
        }

        [Fact]
        public void GetDomainPrinters_ReturnsThePrinterOfTheDomain()
        {
            // Unlike the user call, this one takes a full LDAP path that includes the base DN.
            WindowsPrinter printer = Assert.Single(WindowsManager.GetDomainPrinters("LDAP://" + Server + "/dc=corp,dc=test"));

            Assert.Equal("Hall LaserJet", printer.Name);
            Assert.Equal("PRN1", printer.Server);
            Assert.Equal("LPT1:", printer.Port);
            Assert.Equal(@"\\PRN1\HallLaser", printer.UNC);
            Assert.Equal("First floor, hall", printer.Location);
            Assert.Equal("Black and white laser", printer.Description);
        }
    }
}
