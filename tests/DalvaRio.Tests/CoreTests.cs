using System.Drawing;
using System.IO;
using System.Threading;
using DalvaRio.Core;
using DalvaRio.Core.Debuging;
using Xunit;

namespace DalvaRio.Tests
{
    public class CoreTests
    {
        [Fact]
        public void IconCache_SerializeImage_RoundTripsEveryPixel()
        {
            Bitmap bitmap = new Bitmap(3, 2);
            // A half-transparent pixel checks that alpha survives, not just colour.
            bitmap.SetPixel(0, 0, Color.FromArgb(128, 10, 20, 30));
            bitmap.SetPixel(2, 1, Color.Red);

            Bitmap back = IconCache.DeserializeImage(IconCache.SerializeImage(bitmap));

            Assert.Equal(new Size(3, 2), back.Size);
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 3; x++)
                    Assert.Equal(bitmap.GetPixel(x, y).ToArgb(), back.GetPixel(x, y).ToArgb());
            // Null serializes to an empty string, and an empty string deserializes to null.
            Assert.Equal("", IconCache.SerializeImage(null));
            Assert.Null(IconCache.DeserializeImage(""));
        }

        [Fact]
        public void IconCache_SerializeIcon_RoundTrip()
        {
            Bitmap bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Navy);
                g.FillRectangle(Brushes.Yellow, 0, 0, 8, 4);
            }
            Icon icon = Icon.FromHandle(bitmap.GetHicon());

            Bitmap back = IconCache.DeserializeIcon(IconCache.SerializeIcon(icon)).ToBitmap();

            Assert.Equal(new Size(16, 16), back.Size);
            // (1, 1) lies inside the yellow 8x4 rectangle, and (12, 12) lies outside it.
            Assert.Equal(Color.Yellow.ToArgb(), back.GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.Navy.ToArgb(), back.GetPixel(12, 12).ToArgb());
            Assert.Equal("", IconCache.SerializeIcon(null));
        }

        [Fact]
        public void IconCache_GetIconOfNoFile_IsTheDefaultExecutableIcon()
        {
            IconCache cache = new IconCache();

            Icon icon = cache.GetIcon("");

            Assert.Equal(IconCacheShellTests.Default("defaultExeIcon"), IconCache.SerializeIcon(icon));
            // The same object comes back on the second call, so the icon is cached.
            Assert.Same(icon, cache.GetIcon(""));
        }

        [Fact]
        public void CommandLineParser_GetFileName_QuotedAndUnquoted()
        {
            // Leading spaces are skipped, and a quoted name keeps its inner spaces.
            Assert.Equal("/opt/my app/run", DALDADEXCommandLineParser.GetFileName("  \"/opt/my app/run\" -x  "));
            // Unquoted, the name runs to the first space or the end.
            Assert.Equal("/usr/bin/sleep", DALDADEXCommandLineParser.GetFileName("/usr/bin/sleep 30"));
            Assert.Equal("sleep", DALDADEXCommandLineParser.GetFileName("sleep"));
            // An unclosed quote gives an empty name.
            Assert.Equal("", DALDADEXCommandLineParser.GetFileName("\"/opt/my app/run -x"));
            // A blank command line gives an empty name.
            Assert.Equal("", DALDADEXCommandLineParser.GetFileName("   "));
        }

        [Fact]
        public void Debugger_MeasuresTimeAndWritesTheLogFile()
        {
            DALDADEXDebugger.InitTimeMeasure(7);
            Thread.Sleep(50);
            // The 40 ms floor leaves slack for clock resolution against the 50 ms sleep.
            Assert.True(DALDADEXDebugger.GetTimeMeasure(7).TotalMilliseconds >= 40);
            // An id that was never started measures zero.
            Assert.Equal(System.TimeSpan.Zero, DALDADEXDebugger.GetTimeMeasure(-123));

            DALDADEXDebugger.InitLogFile();
            string path = DALDADEXDebugger.LogFile.Name;
            DALDADEXDebugger.WriteLine("hello log");
            DALDADEXDebugger.CloseLogFile();
            // Once closed, the log takes no more lines.
            DALDADEXDebugger.WriteLine("after close");

            string text = File.ReadAllText(path);
            // The file is deleted before the assert, so a failure leaves no file behind.
            File.Delete(path);
            // Ending with "hello log" shows the line written after closing never reached the file.
            // The separator ends in \n, while a written line ends in \r\n.
            Assert.EndsWith("-------------------------------------\nhello log\r\n", text);
        }
    }
}
