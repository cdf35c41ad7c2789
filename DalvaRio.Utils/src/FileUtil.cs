using System;
using System.IO;

namespace DalvaRio.Utils
{
    /// <summary>
    /// 文件的操作工具
    /// </summary>
    public class FileUtil
    {
        private FileUtil()
        {
        }

        /// <summary>
        /// 获取指定文件的扩展名，该方法返回的扩展名不会带点(".")
        /// </summary>
        /// <param name="FileName">指定文件名</param>
        /// <returns>返回该文件的扩展名(不带点)</returns>
        public static string GetExt(string FileName)
        {
            // Returns the extension lowercased and without the dot; "a.TXT" gives "txt", and a
            // name without an extension gives an empty string.
            return Path.GetExtension(FileName).TrimStart(new char[] { '.' }).ToLower();
        }
        /// <summary>
        /// 获取指定路径的文件夹
        /// </summary>
        /// <param name="FileName">文件的完整路径</param>
        /// <returns>返回文件夹名称</returns>
        public static string GetFolder(string FileName)
        {
            // Returns null for a root path such as "C:\"; callers must handle that.
            return Path.GetDirectoryName(FileName);
        }
        /// <summary>
        /// 获取指定文件的文件名
        /// </summary>
        /// <param name="FileName">指定文件的完整路径</param>
        /// <returns>返回文件名</returns>
        public static string GetFile(string FileName)
        {
            return Path.GetFileName(FileName);
        }
    }

}
