/*
 * Uploads a local file to object storage and returns a presigned URL for it. While the blocking
 * upload runs, it can show the upload loading dialog on the UI thread. The dialog is closed on
 * both success and failure; on failure the exception text is shown in a message box and the
 * exception is rethrown.
 */
using Aliyun.OSS;
using Microsoft.Win32;
using System;
using System.Windows;

namespace PeltaVio.Utils
{
    public static class AliyunOssUtil
    {
        private const string accessKeyId = "YOUR_ACCESS_KEY_ID";
        private const string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
        private const string endpoint = "oss-cn-qingdao.aliyuncs.com";
        /// <summary>
        /// Public and mutable, so a change here affects every later upload.
        /// </summary>
        public static string bucketName = "webtts";

        public static Uri upload(string objectName, string localFilename, bool isShowLoading = true)
        {
            try
            {
                if (isShowLoading)
                {
                    // Dispatcher.Invoke runs the dialog call on the UI thread, which lets upload
                    // itself run on a worker thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogUtil.ShowLoadingUploadDialog();
                    });
                }

                var client = new OssClient(endpoint, accessKeyId, accessKeySecret);


                // objectName is the key inside the bucket; the signed URI generated next is what
                // UpdateFile hands back as FileUrl.
                var result = client.PutObject(bucketName, objectName, localFilename);
                var url = client.GeneratePresignedUri(bucketName, objectName);
                if (isShowLoading)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogUtil.CloseLoadingUploadDialog();
                    });
                }
                return url;
            }
            catch (Exception ex)
            {
                if (isShowLoading)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogUtil.CloseLoadingUploadDialog();
                    });
                }
                MessageBox.Show(ex.ToString());
                throw;
            }
        }

    }
}
