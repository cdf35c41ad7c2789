using System.Drawing;
using System.IO;
using System.Xml;
using DalvaRio.Utils;
using Xunit;

namespace DalvaRio.Tests
{
    public class UtilsTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void XmlUtil_SaveThenLoad_ReturnsTheElementTree(bool compression)
        {
            // GetTempFileName already creates the file, empty.
            string path = Path.GetTempFileName();
            XmlElement root = XmlUtil.CreateElement("Config", XmlUtil.CreateAttribute("version", "2"));
            root.AppendChild(XmlUtil.CreateElement("Known", XmlUtil.CreateAttribute("name", "a b")));
            XmlUtil.Save(root, path, compression);

            // Loaded with the root's name and the same compression flag as saved.
            XmlElement loaded = XmlUtil.Load(path, "Config", compression);

            Assert.Equal("2", XmlUtil.GetAttributeValue(loaded, "version", ""));
            Assert.Equal("a b", XmlUtil.GetAttributeValue((XmlElement)loaded.FirstChild, "name", ""));
            Assert.Equal("none", XmlUtil.GetAttributeValue(loaded, "missing", "none"));

            // A file that another reader holds open, sharing it for reading only, loads too.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal("2", XmlUtil.GetAttributeValue(XmlUtil.Load(path, "Config", compression), "version", ""));
            File.Delete(path);
        }

        [Fact]
        public void XmlUtil_EncodeDecode_RoundTripsSpecialCharacters()
        {
            // Holds a real newline and a backslash followed by n. Decoding must keep the two
            // apart.
            string text = "a<b>&c_d\\e\nf\\n";
            string encoded = XmlUtil.XmlEncode(text);
            Assert.DoesNotContain("<", encoded);
            Assert.Equal(text, XmlUtil.XmlDecode(encoded));
        }

        [Fact]
        public void XmlUtil_ParseFont_BothWays()
        {
            Font font = new Font(FontFamily.GenericSansSerif, 9.5f, FontStyle.Bold | FontStyle.Italic);
            // Converts the Font to an element named Font, then back to a Font.
            Font parsed = XmlUtil.ParseFont(XmlUtil.ParseFont(font, "Font"));
            Assert.Equal(font.FontFamily.Name, parsed.FontFamily.Name);
            Assert.Equal(9.5f, parsed.SizeInPoints);
            Assert.True(parsed.Bold && parsed.Italic && !parsed.Underline);
            // An element without font attributes throws exactly System.Exception. Assert.Throws
            // rejects subclasses.
            Assert.Throws<System.Exception>(() => XmlUtil.ParseFont(XmlUtil.CreateElement("Font")));
        }

        [Fact]
        public void StringUtil_GetBetween_MatchFatalAndMiss()
        {
            int next;
            // next is where the following search starts, so the second call finds b.
            Assert.Equal("a", StringUtil.GetBetween("[a][b]", 0, "[", "]", "", "def", out next));
            Assert.Equal("b", StringUtil.GetBetween("[a][b]", next, "[", "]", "", "def", out next));
            // When the text between the markers holds the fatal "!", the default comes back and
            // next is -1.
            Assert.Equal("def", StringUtil.GetBetween("<b>x!</b>", 0, "<b>", "</b>", "!", "def", out next));
            Assert.Equal(-1, next);
            Assert.Equal("def", StringUtil.GetBetween("no markers", 0, "[", "]", "", "def", out next));
        }

        [Fact]
        public void StringUtil_ClearDuplicateSpacesAndUrlRoundTrip()
        {
            // Runs of spaces shrink to one. The ends are kept, not trimmed.
            Assert.Equal(" a b c ", StringUtil.ClearDuplicateSpaces("  a   b c  "));
            string url = "a b+c%40@d?e:f/g&h=i\r\n";
            string encoded = StringUtil.UrlEncode(url);
            Assert.DoesNotContain(" ", encoded);
            Assert.Equal(url, StringUtil.UrlDecode(encoded));
        }

        [Fact]
        public void FileUtil_SplitsAPath()
        {
            // The extension is lower-cased, and it is empty when the name has no dot.
            Assert.Equal("txt", FileUtil.GetExt("/tmp/Read.Me.TXT"));
            Assert.Equal("", FileUtil.GetExt("/usr/bin/sleep"));
            Assert.Equal("/tmp", FileUtil.GetFolder("/tmp/Read.Me.TXT"));
            Assert.Equal("Read.Me.TXT", FileUtil.GetFile("/tmp/Read.Me.TXT"));
        }
    }
}
