/*
 * Provides text helpers: cutting out the text between two markers, collapsing runs of spaces, and
 * a hand-written URL encoding with a matching decoding. GetBetween returns the index where the
 * next search should start, so callers can loop over successive matches. UrlEncode and UrlDecode
 * rely on the order of their replacements to round-trip.
 */
using System;

namespace DalvaRio.Utils
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public class StringUtil
    {
        private StringUtil()
        {
        }

        /// <summary>
        /// 获取两个标志之间的字符串
        /// </summary>
        /// <param name="content">要取字符串的字符串</param>
        /// <param name="startIdx">需要搜索的开始索引</param>
        /// <param name="start">开始标志</param>
        /// <param name="end">结束标志</param>
        /// <param name="fatal">致命字</param>
        /// <param name="def">获取失败后返回的默认字符串</param>
        /// <param name="idxNext">输出，下次搜索开始的索引，如果为-1则表示没有可搜索的字符串，即已经搜索完</param>
        /// <returns></returns>
        public static string GetBetween(string content, int startIdx, string start, string end, string fatal, string def, out int idxNext)
        {
            idxNext = -1;
            try
            {
                int idxStart, idxEnd, idxFatal;
                int idxTmpStart = startIdx < 0 ? 0 : startIdx;
                //如果开始搜索的索引已经超出了字符串长度，返回默认值
                if (idxTmpStart >= content.Length)
                {
                    return def;
                }
                //本次搜索开始索引
                idxStart = content.IndexOf(start, idxTmpStart);
                //致命字出现的索引
                if (fatal != "")
                {
                    idxFatal = content.IndexOf(fatal, idxTmpStart);
                }
                else
                {
                    // IndexOf with an empty string would match at the search start and reject
                    // every result, so an empty fatal marker counts as absent.
                    idxFatal = Int32.MaxValue;
                }
                //如果没有找到搜索结果，或者致命字出现在开始字符串之前，则返回默认值
                if (idxStart < 0 || idxStart > idxFatal)
                {
                    return def;
                }
                //结束字符串索引
                idxEnd = content.IndexOf(end, idxStart + start.Length);//从开始后算
                //开始字符串之后致命字出现的索引
                if (fatal != "")
                {
                    // Only a fatal marker found after the start marker and before the end marker
                    // rejects the match. Example: "[a|]" with fatal "|" finds the end at 3 and the
                    // fatal marker at 2, so def is returned.
                    idxFatal = content.IndexOf(fatal, idxStart + start.Length);//从开始后算
                }
                else
                {
                    idxFatal = Int32.MaxValue;
                }
                //如果没找到结束的索引或者致命字出现在结束字符串之前，返回默认值
                if (idxEnd < 0 || idxEnd > idxFatal)
                {
                    return def;
                }

                idxEnd += end.Length;

                string s;
                s = content.Substring(idxStart, idxEnd - idxStart);
                // The next search starts right after the end marker. Example: "[a][b]" with start
                // "[" and end "]" returns "a" with idxNext 3, and the next call returns "b".
                idxNext = idxEnd;
                // The slice still holds both markers, so their lengths are cut from either side.
                s = s.Substring(start.Length, s.Length - start.Length - end.Length);
                return s;
            }
            catch (Exception)
            {
                // Any exception, such as one from a null content or marker, yields def, and
                // idxNext stays -1.
                return def;
            }
        }

        /// <summary>
        /// 清除字符串中重复的空格
        /// </summary>
        /// <param name="str">要处理的字符串</param>
        /// <returns></returns>
        public static string ClearDuplicateSpaces(string str)
        {
            // Returns here for an empty string because the first character is read below without a
            // check.
            if (str.Length == 0)
                return "";
            char prev = str[0];
            string s = "" + prev;
            for (int i = 1; i < str.Length; i++)
            {
                // A space is kept only when the previous character is not a space, so "a   b"
                // becomes "a b".
                if ((str[i] == ' ' && prev != ' ') ||
                    str[i] != ' ')
                {
                    s += str[i];
                }
                prev = str[i];
            }
            return s;
        }

        public static string UrlEncode(string str)
        {
            // "%" is encoded first so the escapes added later are not encoded again. "+" is
            // encoded before spaces turn into "+", so "a+b c" gives "a%2Bb+c".
            return str.Replace("%", "%25")
                .Replace("@", "%40")
                .Replace("+", "%2B")
                .Replace(" ", "+")
                .Replace("?", "%3F")
                .Replace(":", "%3A")
                .Replace("/", "%2F")
                .Replace("&", "%26")
                .Replace("=", "%3D")
                .Replace("\n", "%0A")
                .Replace("\r", "%0D");
        }
        public static string UrlDecode(string str)
        {
            // Reverses the encoding order: "+" turns into a space before "%2B" turns into "+", and
            // "%25" is restored last, so an original "%2B", encoded as "%252B", comes back
            // unchanged.
            return str.Replace("%0D", "\r")
                .Replace("%0A", "\n")
                .Replace("%3D", "=")
                .Replace("%26", "&")
                .Replace("%2F", "/")
                .Replace("%3A", ":")
                .Replace("%3F", "?")
                .Replace("+", " ")
                .Replace("%2B", "+")
                .Replace("%40", "@")
                .Replace("%25", "%");
        }
    }

}
