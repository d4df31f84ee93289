/*
 * Small helpers for reading one query parameter out of a URL and for downloading a generated audio
 * file to a location the user picks.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;

namespace PeltaVio.Utils
{
    class PyeTools
    {
        /**
 * 根据参数名称,获取url请求地址中的参数值
 *
 * @param name
 * @param url
 * @return
 */
        public static String GetQueryString(string name, string url)
        {
            Regex rgx = new Regex("(^|&)?(\\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);
            MatchCollection matches = rgx.Matches(url);

            foreach (Match m in matches)
            {
                if (m.Result("$2").Equals(name))
                {
                    return m.Result("$3");
                }
            }
            return "";
        }

        //下载合成音频
        public async static void DownloadSave(string url, string type, string title)
        {
            // Declared async void, so the dialog runs synchronously and then the download is
            // awaited. Cancelling the dialog does nothing.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "云声助手-保存";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Filter = null;
            saveFileDialog.FileName = title;
            // type is the extension without the dot, so "mp3" gives ".mp3".
            saveFileDialog.DefaultExt = "." + type;
            if (saveFileDialog.ShowDialog() == true)
            {
                var filePaths = saveFileDialog.FileName;

                System.Net.WebClient wc = new System.Net.WebClient();
                try
                {
                    await wc.DownloadFileTaskAsync(url, filePaths);
                }
                catch (Exception)
                {
                    MessageBox.Show("下载出错，请重新合成！");
                    return;
                }

                MessageBox.Show("作品下载完成", "");
            }
        }
    }
}
