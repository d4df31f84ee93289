/*
 * Lets the user pick one local file of a given extension, uploads it to object storage, and
 * returns its display name and URL.
 */
using Microsoft.Win32;
using PeltaVio.Common;
using System;
using System.Collections.Generic;

namespace PeltaVio.Utils
{
    class UpdateFile
    {
        /// <summary>
        /// 单个文件选择
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        public static Dictionary<string, string> UpdateSingleType(string Type)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            string title = "-选择音乐";
            string AliType = "music";
            // Only the exact string "mp4" counts as video; every other type is filed as music.
            if (Type.Equals("mp4"))
            {
                title = "-选择视频";
                AliType = "video";
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "云声助手"+title;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = Type + "文件|*."+Type;
            if (openFileDialog.ShowDialog() == true)
            {
                var _filePath = openFileDialog.FileName;
                var _fileName = _filePath.Substring(_filePath.LastIndexOf(@"\") + 1);

                DateTime currentTime = DateTime.Now;
                // The object key is web2/{video|music}/{year}/{month}/{day}/{user id}{Unix
                // milliseconds}.{Type}, with month and day unpadded, so March is "3". upload shows
                // the loading dialog and rethrows failures, which propagate from here.
                Uri uri = AliyunOssUtil.upload("web2/" + AliType + "/" +currentTime.Year + "/"+ currentTime.Month+"/"+currentTime.Day +"/"+
                    APP.UserId + DateTimeOffset.Now.ToUnixTimeMilliseconds() + "." + Type, _filePath);

                // Keeps the name before the first dot, so "a.b.mp3" gives "a".
                data.Add("FileName", _fileName.Split('.')[0]);
                data.Add("FileUrl", uri.ToString());

                return data;
                
            }
            else
            {
                // Cancelling returns this marker with no FileUrl key, so callers must check
                // FileName first.
                data.Add("FileName", "FileNameIsNo");
                return data;

            }
        }
    }
}
