/*
 * Turns timed recognition text into SubRip subtitles: each line shaped like [start,end] text
 * becomes a numbered cue, with its times rewritten as hours:minutes:seconds,milliseconds.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace PeltaVio.Utils
{
    public class SrtUtil
    {
        /// <summary>
        /// 识别结果转SRT字幕：每行 "[0:1.640,0:3.760]  你好" 成为一个字幕块，带编号和时间轴
        /// </summary>
        public static string ToSrt(string timedText)
        {
            StringBuilder srt = new StringBuilder();
            int number = 0;
            // Multiline anchors the pattern to each line and the optional \r handles CRLF; a line
            // that doesn't match is skipped and uses no number.
            foreach (Match cue in Regex.Matches(timedText ?? "", @"^\[([^,\]]+),([^\]]+)\]\s*(.*?)\r?$", RegexOptions.Multiline))
            {
                srt.AppendLine((++number).ToString());
                srt.AppendLine(SrtTime(cue.Groups[1].Value) + " --> " + SrtTime(cue.Groups[2].Value));
                srt.AppendLine(cue.Groups[3].Value);
                srt.AppendLine();
            }
            return srt.ToString();
        }

        /// <summary>
        /// "1:02.5"（分:秒，或时:分:秒）转成 "00:01:02,500"
        /// </summary>
        private static string SrtTime(string time)
        {
            double seconds = 0;
            foreach (string part in time.Split(':'))
            {
                // Each colon part multiplies the running total by 60 before adding, so 1:02.5
                // gives 62.5 seconds, printed as 00:01:02,500.
                seconds = seconds * 60 + double.Parse(part, CultureInfo.InvariantCulture);
            }
            return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss\,fff");
        }
    }
}
