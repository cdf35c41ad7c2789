using System.Drawing;
using System.Resources;
using DalvaRio.Core;
using Microsoft.Win32;
using Xunit;

namespace DalvaRio.Tests
{
    /// <summary>
    /// Icon jobs of DalvaRio.Core through the shell32 and user32 stand-ins.
    /// </summary>
    public class IconCacheShellTests
    {
        /// <summary>
        /// Serializes the icon the library ships in its own resources, so the tests compare icons
        /// by content and not by reference.
        /// </summary>
        internal static string Default(string name)
        {
            ResourceManager resources = new ResourceManager("DalvaRio.Core.Resources", typeof(IconCache).Assembly);
            return IconCache.SerializeIcon((Icon)resources.GetObject(name));
        }

        [Fact]
        public void GetIcon_OtherFiles_DefaultIconCachedPerExtension()
        {
            IconCache cache = new IconCache();
            Icon icon = cache.GetIcon("/etc/host.conf");

            Assert.Equal(Default("defaultIcon"), IconCache.SerializeIcon(icon));
            // The cache key is the extension, without regard to case. So .conf and .CONF share one
            // Icon object, and a file without an extension gets a different one.
            Assert.Same(icon, cache.GetIcon("/tmp/other.CONF"));
            Assert.NotSame(icon, cache.GetIcon("/etc/hostname"));
        }

        [Fact]
        public void GetIcon_MissingExe_DefaultExeIconCachedPerPath()
        {
            IconCache cache = new IconCache();
            Icon icon = cache.GetIcon("/nonexistent/tool.exe");

            Assert.Equal(Default("defaultExeIcon"), IconCache.SerializeIcon(icon));
            // For .exe files the key is the whole path, so two executables never share an entry. A
            // missing file falls back to defaultExeIcon.
            Assert.Same(icon, cache.GetIcon("/nonexistent/tool.exe"));
            Assert.NotSame(icon, cache.GetIcon("/nonexistent/other.exe"));
        }

        /// <summary>
        /// Mono's registry lets closing one handle of a key end every other handle of it, so the
        /// test holds none while CleanShellIconCache closes its own.
        /// </summary>
        [Fact]
        public void CleanShellIconCache_LeavesShellIconSizeAsItWas()
        {
            const string path = "Control Panel\\Desktop\\WindowMetrics";
            RegistryKey key = Registry.CurrentUser.CreateSubKey(path);
            object before = key.GetValue("Shell Icon Size");
            // A value that is not the default, so it only survives if the cleanup puts back
            // exactly what it found.
            key.SetValue("Shell Icon Size", "48");
            key.Close();
            try
            {
                IconCache.CleanShellIconCache(100);
                key = Registry.CurrentUser.OpenSubKey(path);
                Assert.Equal("48", key.GetValue("Shell Icon Size"));
                key.Close();
            }
            finally
            {
                // CreateSubKey reopens the key writable, while OpenSubKey above opens it
                // read-only.
                key = Registry.CurrentUser.CreateSubKey(path);
                // With false, DeleteValue does not throw if the value is gone. A value that was
                // absent before the test is left absent again.
                if (before == null) key.DeleteValue("Shell Icon Size", false);
                else key.SetValue("Shell Icon Size", before);
                key.Close();
            }
        }
    }
}
