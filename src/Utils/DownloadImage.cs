/*
 * Downloads an image URL into a file under the application's base directory and returns that
 * file's full path. Network and file errors propagate to the caller.
 */
using System;
using System.IO;
using System.Net;

namespace PeltaVio.Utils
{
    public class DownloadImage
    {
        public static string DownloadUserHeadImage(string imageUrl, string fileName)
        {
            // 下载文件到程序目录
            using (WebClient client = new WebClient())
            {
                // The target path is built here and again below in the same way, so the returned
                // path matches the written file.
                client.DownloadFile(imageUrl, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName)); // 指定下载的文件名
            }

            // 创建图片文件的完整路径
            string fullPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

            // 返回图片文件的完整路径
            return fullPath;
        }

    }
}
