using System;

namespace DalvaRio.Core
{
    public static class DALDADEXCommandLineParser
    {        
        /// <summary>
        /// Вырезает из cmdline именно имя файла, без аргументов, и т.п.
        /// </summary>
        /// <param name="cmdline">Строка с командной строкой</param>
        /// <returns>Имя файла</returns>
        public static string GetFileName(string cmdline)
        {
            // A leading quote means the name runs to the closing quote; otherwise it runs to the
            // first space.
            cmdline = cmdline.Trim();
            if (cmdline.Length < 1)
            {
                return "";
            }
            char sep = cmdline[0] == '"' ? '"' : ' ';
            
            int index = 0;
            index = cmdline.IndexOf(sep, 1);
            // A quote that is never closed yields an empty string; an unquoted name without
            // arguments is the whole line.
            if (index < 0)
            {
                return sep == '"' ? "" : cmdline;
            }
            if (sep == '"')
            {
                // For "\"C:\\a b.exe\" -x" the closing quote is at index 11 and the result is
                // "C:\\a b.exe", without quotes.
                return cmdline.Substring(1, index-1);
            }
            else
            {
                return cmdline.Substring(0, index);
            }
        }
    }
}
