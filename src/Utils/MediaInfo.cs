/*
 * Reads file size and audio/video length for display. Any failure is reported in a message box,
 * and a zero value is returned instead of throwing.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Windows;

namespace PeltaVio.Utils
{
    public class MediaInfo
    {
        //获取文件大小  
        public static string GetMediaSize(string path)
        {
            try
            {
                FileInfo f = new FileInfo(path);
                long size = f.Length;
                // Converts to binary megabytes with two decimals: 3,145,728 bytes gives "3.00MB".
                // On failure the result is "0", with no unit.
                double sizeM = size / 1048576.000;//除以1048576是将字节转化为MB  
                return sizeM.ToString("F2") + "MB";
            }
            catch (Exception ex)
            {
                string name = path.Substring(path.LastIndexOf(@"\") + 1).ToString();
                MessageBox.Show("无法读取音/视频文件信息:" + path + "\n原因：" + ex.Message);
                return "0";
            }
        }

        //获取音视频时长
        public static string GetVideoTime(string path)
        {
            try
            {
                // AudioFileReader decodes through NAudio, so the file must be a format it can
                // open; otherwise the catch reports the error.
                AudioFileReader reader = new AudioFileReader(path);
                TimeSpan totalSeconds = reader.TotalTime;
                // Truncates to whole seconds, and TimeSpan formats as hh:mm:ss, so 125.7 seconds
                // gives "00:02:05".
                int x = (int)totalSeconds.TotalSeconds;
                string value = TimeSpan.FromSeconds(x).ToString();
                reader.Dispose();
                return value;
            }
            catch (Exception ex)
            {
                string name = path.Substring(path.LastIndexOf(@"\") + 1).ToString();
                MessageBox.Show("无法读取音/视频文件信息:" + path + "\n原因：" + ex.Message);
                return "0";
            }

        }

        /// <summary>
        /// Performs the same read as GetVideoTime but keeps fractional seconds as a float,
        /// returning 0 on failure.
        /// </summary>
        public static float GetVideoDuration(string path)
        {
            try
            {
                AudioFileReader reader = new AudioFileReader(path);
                TimeSpan totalSeconds = reader.TotalTime;
                float x = (float)totalSeconds.TotalSeconds;
                reader.Dispose();
                return x;
            }
            catch (Exception ex)
            {
                string name = path.Substring(path.LastIndexOf(@"\") + 1).ToString();
                MessageBox.Show("无法读取音/视频文件信息:" + path + "\n原因：" + ex.Message);
                return 0;
            }

        }
    }
}
