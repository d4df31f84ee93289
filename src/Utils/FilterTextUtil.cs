/*
 * Cleans text before use, mainly by turning line breaks and many ASCII and full-width symbols into
 * commas.
 */
using System;

namespace PeltaVio.Utils
{
    public class FilterTextUtil
    {
        /// <summary>
        /// 过滤特殊字符
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string filterText(string text)
        {
            // Replacements run in order. Line breaks become commas, a full-width exclamation mark
            // becomes "。", full-width "＄" becomes "$", "^" and "'" are dropped, and the result is
            // trimmed. For example, "A\r\nB!" gives "A,B,".
            string newText = text.Replace( "\r\n", ",").Replace("\r", ",").Replace("\n", ",").Replace("｀", ",").Replace("～", ",").Replace("！", "。").Replace("@", ",").Replace("＃", ",").Replace("＄", "$").Replace("……", ",").Replace("&", ",").Replace("＊", ",").Replace("《", ",").Replace("》", ",").Replace("<", ",").Replace(">", ",").Replace("（", ",").Replace("）", ",").Replace("＋", ",").Replace("—", ",").Replace("：", ",").Replace("？", ",").Replace("／", ",").Replace("｜", ",").Replace("[《]", ",").Replace("[》]", ",").Replace("~", ",").Replace("!", ",").Replace("#", ",").Replace("＆", ",").Replace("&", ",").Replace("^","").Replace("'","").Trim();
            return newText;
        }
    }
}
