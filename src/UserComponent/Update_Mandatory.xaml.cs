/*
 * Shows a mandatory-update panel that downloads a replacement program file into the executable's
 * folder and swaps it in for the running executable. Clicking the download area switches to the
 * progress view and starts an asynchronous WebClient download. Its progress events drive a bar and
 * a percent label, and its completion event shows either the prompt again or the completion view.
 * Clicking update moves the file that downloadNewVersionAPP saved, so it depends on that download
 * having finished.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// Update_Mandatory.xaml 的交互逻辑
    /// </summary>
    public partial class Update_Mandatory : UserControl
    {
        /// <summary>
        /// Found by searching the application's open windows; it is null when no MainWindow is open
        /// at the time this control is created.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Update_Mandatory()
        {
            InitializeComponent();
        }

        private void downloadNewVersionAPP(object sender, MouseButtonEventArgs e)
        {
            // The three panels act as one view at a time: prompt, progress or complete.
            showMandatoryUpdatePopup.Visibility = Visibility.Hidden;
            showDownloadPropress.Visibility = Visibility.Visible;
            showDownloadComplete.Visibility = Visibility.Hidden;

            WebClient wc = new WebClient();//创建WebClient实例
            string fileURL = "https://downloads.example/windows/app/lyy_update.new";
            string filePath = AppDomain.CurrentDomain.BaseDirectory; //获取exe路径
            string fileName = "lyy_update.new";
            string path = Path.Combine(filePath, "lyy_update.new");
            // Handlers are attached before the download starts so that no progress or completion
            // event is missed.
            wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            wc.DownloadFileCompleted += wc_DownloadFileCompleted;
            wc.DownloadFileAsync(new Uri(fileURL), path, fileName);//下载文件
            wc.Dispose();
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            proBarDownLoad.Minimum = 0;
            // The bar's range is counted in bytes and reset on every event; 500,000 of 2,000,000
            // bytes sets the bar a quarter of the way, and ProgressPercentage gives the label
            // "25%".
            proBarDownLoad.Maximum = (int)e.TotalBytesToReceive;
            proBarDownLoad.Value = (int)e.BytesReceived;
            lblPercent.Text = e.ProgressPercentage.ToString() + "%";
        }
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                // Back to the update prompt, so the download can be tried again.
                showMandatoryUpdatePopup.Visibility = Visibility.Visible;
                showDownloadPropress.Visibility = Visibility.Hidden;
                MessageBox.Show("下载失败，请检查网络后重试");
                return;
            }
            showMandatoryUpdatePopup.Visibility = Visibility.Hidden;
            showDownloadPropress.Visibility = Visibility.Hidden;
            showDownloadComplete.Visibility = Visibility.Visible;
        }
        private void UpdateApp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory; //获取exe路径
                string newFileName = Path.Combine(filePath, "lyy_update.new");
                string oldFileName = Path.Combine(filePath, "录音鸭.exe");
                string DeleteFileName = Path.Combine(filePath, "录音鸭.old");

                _mainWindow.Close();
                // The current executable is renamed rather than deleted, which frees its name for
                // the new file and keeps a copy to restore if the next move fails.
                File.Move(oldFileName, DeleteFileName);
                try
                {
                    File.Move(newFileName, oldFileName);
                }
                catch (Exception)
                {
                    // The old program goes back in place, so it still starts.
                    File.Move(DeleteFileName, oldFileName);
                    throw;
                }
                Process.Start(oldFileName);
            }
            catch (Exception err)
            {
                // Any failure ends here, including the rethrow above; the error text is shown and
                // the downloads page is opened as a manual route.
                MessageBox.Show(err.Message);
                Process.Start("explorer.exe", "http://app-vendor.example/audio/downloads");
            }
        }

    }
}
