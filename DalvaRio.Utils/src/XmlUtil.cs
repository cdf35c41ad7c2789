using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Xml;
using System.Drawing;

namespace DalvaRio.Utils
{
    /// <summary>
    /// 对xml文件的操作工具
    /// </summary>
    public class XmlUtil
    {
        private XmlUtil()
        {
        }

        /// <summary>
        /// 创建一个不存在于任何文档的属性
        /// </summary>
        /// <param name="name">属性名称</param>
        /// <param name="val">属性的值</param>
        /// <returns></returns>
        public static XmlAttribute CreateAttribute(string name, string val)
        {
            // Every node comes from the shared static xdoc; Save and Load clear that document, so
            // callers must not use these helpers concurrently.
            XmlAttribute xatt = xdoc.CreateAttribute(name);
            xatt.Value = val;
            return xatt;
        }

        static XmlDocument xdoc = new XmlDocument();

        /// <summary>
        /// 创建一个不存在于任何文档的新xml元素
        /// </summary>
        /// <param name="name">该元素的名称</param>
        /// <returns>返回一个xml元素</returns>
        public static XmlElement CreateElement(string name)
        {
            return xdoc.CreateElement(name);
        }

        /// <summary>
        /// 创建一个不存在于任何文档的新xml元素
        /// </summary>
        /// <param name="name">该元素的名称</param>
        /// <param name="attributes">可变数量的该元素的属性</param>
        /// <returns>返回一个xml元素</returns>
        public static XmlElement CreateElement(string name, params XmlAttribute[] attributes)
        {
            XmlElement xel = xdoc.CreateElement(name);
            foreach (XmlAttribute xatt in attributes)
            {
                xel.Attributes.Append(xatt);
            }
            return xel;
        }

        /// <summary>
        /// 将指定的xml元素及其包含的所有元素保存到指定路径的文件，
        /// 如果该路径对应的文件已存在，则覆盖该文件，如果该路径对应
        /// 的文件不存在，则创建一个文件。
        /// </summary>
        /// <param name="xroot">要保存的xml元素</param>
        /// <param name="path">文件的路径</param>
        public static void Save(XmlElement xroot, string path)
        {
            Save(xroot, path, false);
        }

        /// <summary>
        /// 将指定的xml元素及其包含的所有元素保存到指定路径的文件，
        /// 如果该路径对应的文件已存在，则覆盖该文件，如果该路径对应
        /// 的文件不存在，则创建一个文件。
        /// </summary>
        /// <param name="compression">是否压缩该文件</param>
        /// <param name="xroot">要保存的xml元素</param>
        /// <param name="path">文件的路径</param>
        public static void Save(XmlElement xroot, string path, bool compression)
        {
            if (File.Exists(path))
            {
                // The file is deleted first because the FileMode.CreateNew below fails if the file
                // already exists.
                File.Delete(path);  //文件已存在则删除，确保写入的文件大小是新的
            }
            //清空xdoc以重用
            xdoc.RemoveAll();
            //添加xml声明
            XmlDeclaration xdecl = xdoc.CreateXmlDeclaration("1.0", string.Empty, string.Empty);
            // RemoveAll above drops any earlier declaration, so only one is written.
            xdoc.AppendChild(xdecl);

            //添加xml元素
            xdoc.AppendChild(xroot);
            //向文档写入
            // Leaving the using block closes the file also when writing fails.
            using (FileStream fs = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
            {
                XmlTextWriter xw;
                if (compression)
                {
                    // leaveOpen is true, so closing the writer leaves fs open, and fs is disposed
                    // separately at the end.
                    DeflateStream df = new DeflateStream(fs, CompressionMode.Compress, true);
                    xw = new XmlTextWriter(df, System.Text.Encoding.UTF8);
                }
                else
                {
                    xw = new XmlTextWriter(fs, System.Text.Encoding.UTF8);
                }
                xdoc.Save(xw);
                xdoc.RemoveAll();
                xw.Flush();
                // Closing the writer flushes the compressed tail before fs is disposed; disposing fs
                // first would truncate the file.
                xw.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// 从指定路径的文件加载文档，并返回名为传入的rootName的元素。
        /// 如果没有该元素，则会自动创建一个。
        /// </summary>
        /// <param name="path">要打开文件的路径</param>
        /// <param name="rootName">根节点的名称</param>
        /// <returns>返回指定路径的文件中加载的文档中的XML元素</returns>
        public static XmlElement Load(string path, string rootName)
        {
            return Load(path, rootName, false);
        }

        /// <summary>
        /// 从指定路径的文件加载文档，并返回名为传入的rootName的元素。
        /// 如果没有该元素，则会自动创建一个。
        /// </summary>
        /// <param name="compression">是否以解压缩方式读取文件</param>
        /// <param name="path">要打开文件的路径</param>
        /// <param name="rootName">根节点的名称</param>
        /// <returns>返回指定路径的文件中加载的文档中的XML元素</returns>
        public static XmlElement Load(string path, string rootName, bool compression)
        {
            xdoc.XmlResolver = null;
            // Read access is enough, so read-only files load too; leaving the using block closes
            // the file also when the XML is malformed.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (compression)
                {
                    DeflateStream df = new DeflateStream(fs, CompressionMode.Decompress, true);
                    xdoc.Load(df);    //从文件加载到xdoc
                    df.Close();
                    df.Dispose();
                    fs.Close();
                }
                else
                {
                    xdoc.Load(fs);    //从文件加载到xdoc
                    fs.Close();
                    fs.Dispose();
                }
            }
            // The first element with this name anywhere in the document is taken, not only the
            // root.
            XmlNodeList xnl = xdoc.GetElementsByTagName(rootName);
            XmlElement xroot;
            if (xnl.Count == 0)
            {
                // A missing element is created empty and not persisted until Save is called.
                xroot = xdoc.CreateElement(rootName);
            }
            else
            {
                xroot = (XmlElement)xnl[0];
            }
            // The returned element stays owned by xdoc, so it can be appended back to xdoc in
            // Save.
            xdoc.RemoveAll();
            return xroot;
        }

        /// <summary>
        /// 获取指定的属性，如果该属性不存在，则返回默认值
        /// </summary>
        /// <param name="xel">包含该属性的xml元素</param>
        /// <param name="name">属性的名称</param>
        /// <param name="def">属性不存在时返回的默认值</param>
        /// <returns></returns>
        public static string GetAttributeValue(XmlElement xel, string name, string def)
        {
            try
            {
                // A missing attribute makes GetAttributeNode return null and the exception is
                // caught; null xel also returns def.
                return xel.GetAttributeNode(name).Value;
            }
            catch
            {
                return def;
            }
        }
        /// <summary>
        /// 将字符串转换为Xml可用的字符表示法
        /// </summary>
        /// <param name="s">要转换的字符串</param>
        /// <returns>返回转换是的字符串</returns>
        public static string XmlEncode(string s)
        {
            s = s.Replace("\\", "\\\\");
            s = s.Replace("\r", "");
            s = s.Replace("\n", "\\n");
            // "&" is replaced with "&quot;", and XmlDecode reverses exactly that. Changing one
            // side alone breaks round-trips.
            s = s.Replace("&", "&quot;");
            s = s.Replace("_", "&under;");
            s = s.Replace(">", "&gt;");
            s = s.Replace("<", "&lt;");
            return s;
        }
        /// <summary>
        /// 解码Xml可用的字符表示法为字符串
        /// </summary>
        /// <param name="s">要解码的Xml可用的字符串中表示的字符</param>
        /// <returns>返回解码后的字符串</returns>
        public static string XmlDecode(string s)
        {
            //注意：必须按今后展看的顺序进行替换
            s = s.Replace("&lt;", "<");
            s = s.Replace("&gt;", ">");
            s = s.Replace("&under;", "_");
            // "&quot;" is restored last among the entities, so "&amp;lt;"-like text produced by
            // encoding "&lt;" decodes back to "&lt;".
            s = s.Replace("&quot;", "&");
            // Backslash escapes are read in one pass from the left, so an encoded backslash before
            // an "n" gives back a backslash and an "n". "\r" was dropped when encoding and is not
            // restored.
            s = Regex.Replace(s, @"\\([\\n])", m => m.Groups[1].Value == "n" ? "\n" : "\\");
            return s;
        }

        public static XmlElement ParseFont(Font f, string XmlName)
        {
            XmlElement xel = CreateElement(XmlName);
            xel.Attributes.Append(CreateAttribute("family", f.FontFamily.Name));
            // The size is written in the current culture, matching the Convert.ToSingle read in
            // ParseFont; a file saved in another culture may misparse.
            xel.Attributes.Append(CreateAttribute("size", f.SizeInPoints.ToString()));
            xel.Attributes.Append(CreateAttribute("bold", f.Bold.ToString()));
            xel.Attributes.Append(CreateAttribute("italic", f.Italic.ToString()));
            xel.Attributes.Append(CreateAttribute("underline", f.Underline.ToString()));
            xel.Attributes.Append(CreateAttribute("strikeout", f.Strikeout.ToString()));
            return xel;
        }

        public static Font ParseFont(XmlElement xel)
        {
            //得到名称
            string family = XmlUtil.GetAttributeValue(xel, "family", "");
            // Convert.ToSingle uses the current culture, and a non-numeric value throws
            // FormatException.
            float size = Convert.ToSingle(XmlUtil.GetAttributeValue(xel, "size", "8.25"));
            bool bold = XmlUtil.GetAttributeValue(xel, "bold", "false").ToLower() == "true";
            bool italic = XmlUtil.GetAttributeValue(xel, "italic", "false").ToLower() == "true";
            bool underline = XmlUtil.GetAttributeValue(xel, "underline", "false").ToLower() == "true";
            bool strikeout = XmlUtil.GetAttributeValue(xel, "strikeout", "false").ToLower() == "true";
            if (family == "")
            {//字体为空
                // Without a family name no font can be built, so a missing family throws rather
                // than falling back to a default.
                throw new Exception("Unknow font family");
            }
            FontStyle style = FontStyle.Regular;
            if (bold)
                style = style | FontStyle.Bold;
            if (italic)
                style = style | FontStyle.Italic;
            if (underline)
                style = style | FontStyle.Underline;
            if (strikeout)
                style = style | FontStyle.Strikeout;

            Font f = new Font(family, size, style, GraphicsUnit.Point);
            return f;

        }
    }
}
