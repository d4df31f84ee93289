/*
 * Static entry points for the main window's popups and overlays, so code outside the window can
 * show or hide the login, VIP, loading, upload-progress and preview dialogs. Each method reads
 * MainWindow.Instance and forwards to the matching window method. None of them keeps state of its
 * own, so the caller must pair each show with its close. AliyunOssUtil calls the upload pair
 * through the dispatcher.
 */
using PeltaVio.Api;
using PeltaVio.Common;
using System.Windows;

namespace PeltaVio.Utils
{
    public class DialogUtil
    {
        /// <summary>
        /// 显示登录弹框
        /// </summary>
        public static void ShowLoginDialog()
        {
            var mainWind = MainWindow.Instance;
            // ShowLoginPopup has an event-handler signature, so a null sender and null args are
            // passed.
            mainWind.ShowLoginPopup(null, null);
        }

        /// <summary>
        /// 关闭登录弹框
        /// </summary>
        public static void CloseLoginDialog()
        {
            var mainWind = MainWindow.Instance;
            mainWind.CloseLogin();
        }

        /// <summary>
        /// 显示VIP弹框
        /// </summary>
        public static void ShowVipDialog()
        {
            var mainWind = MainWindow.Instance;
            // Uses the same null sender and args pattern as ShowLoginDialog.
            mainWind.ShowVipPopup(null, null);
        }

        /// <summary>
        /// 关闭VIP弹框
        /// </summary>
        public static void CloseVipDialog()
        {
            var mainWind = MainWindow.Instance;
            mainWind.CloseVip();
        }

        /// <summary>
        /// 显示上传弹框
        /// </summary>
        public static void ShowLoadingUploadDialog()
        {
            var mainWind = MainWindow.Instance;
            mainWind.ShowLoadingUpload();
        }

        /// <summary>
        /// 关闭上传弹框
        /// </summary>
        public static void CloseLoadingUploadDialog()
        {
            var mainWind = MainWindow.Instance;
            mainWind.CloseLoadingUpload();
        }

        /// <summary>
        /// 显示加载弹框
        /// </summary>
        public static void ShowLoadingDialog()
        {
            var mainWind = MainWindow.Instance;
            mainWind.ShowLoading();
        }

        /// <summary>
        /// 关闭加载弹框
        /// </summary>
        public static void CloseLoadingDialog()
        {
            var mainWind = MainWindow.Instance;
            mainWind.CloseLoading();
        }

        /// <summary>
        /// 显示试听弹框
        /// </summary>
        public static void ShowPreViewTextDialog(string text)
        {
            var mainWind = MainWindow.Instance;
            mainWind.ShowPreViewText(text);
        }

        /// <summary>
        /// 关闭试听弹框
        /// </summary>
        public static void ClosePreViewTextDialog()
        {
            var mainWind = MainWindow.Instance;
            mainWind.ClosePreViewText();
        }
    }
}
