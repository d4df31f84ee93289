/*
 * Lets the user pick an mp4 video and shows its duration, file name and size. After login and
 * membership checks it asks for an output folder and passes the video to FFmpegUtil.ExtractAudio
 * on a worker thread, which writes an mp3. ClickSelect sets SelectAudioPath and SelectAudioName,
 * and ClickExport reads them, so a file must be selected first; an empty name stops the export
 * with a prompt. ChangStatus switches between the selection panel and the action panel.
 */
using Microsoft.Win32;
using PeltaVio.FFmpeg;
using PeltaVio.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Windows.Controls;
using System.Windows.Forms;

namespace PeltaVio.UserComponent.ToolsComponent
{
    public partial class ExtractAudio : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Resolved once, when the control is constructed, as the first open window that is a
        /// MainWindow; the login, VIP and loading popups all go through it.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Both stay empty until a file is picked, and ClickExport treats an empty SelectAudioName
        /// as no selection.
        /// </summary>
        private string SelectAudioPath = "";
        private string SelectAudioName = "";
        public ExtractAudio()
        {
            InitializeComponent();
            // The control starts in the selection state, with the action panel hidden.
            ChangStatus("0");
        }

        private async void ClickSelect(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "录音鸭-选择视频",
                RestoreDirectory = true,
                Multiselect = false,
                Filter = "mp4文件|*.mp4",
            };

            // Only a confirmed pick updates the fields and switches panels; cancelling leaves the
            // previous selection and view as they were.
            if ((bool)openFileDialog.ShowDialog())
            {
                SelectAudioPath = openFileDialog.FileName;
                SelectAudioName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);

                // Duration and size are read from the chosen file through MediaInfo and shown as
                // text.
                this.audio_duration.Text = MediaInfo.GetVideoTime(SelectAudioPath);

                this.audio_name.Text = Path.GetFileName(openFileDialog.FileName);

                this.audio_size.Text = MediaInfo.GetMediaSize(SelectAudioPath);

                ChangStatus("1");
            }
        }
        private async void ClickExport(object sender, RoutedEventArgs e)
        {

            // Login gate: a null or empty stored userid opens the login popup and stops. The VIP
            // gate below passes if either vipStatus or isinsvip is "1", so vipStatus "0" with
            // isinsvip "1" still reaches the export.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                this._mainWindow.ShowLoginPopup(null, null);
                return;
            }

            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                this._mainWindow.ShowVipPopup(null, null);
                return;
            }

            if ("" == SelectAudioName)
            {
                System.Windows.MessageBox.Show("请先选择视频...");
                return;
            }


            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // 设置默认路径（可选）
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            // 打开对话框
            DialogResult result = dialog.ShowDialog();
            string selectedPath="";
            // Cancelling the folder picker returns here, before the loading view is shown.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // 获取用户选择的路径
                selectedPath = dialog.SelectedPath;
            }
            else
            {
                this._mainWindow.CloseLoading();
                return;
            }
            // The output name is the source name, an underscore, milliseconds since the Unix epoch
            // from UTC time, and a fixed suffix, e.g. clip becomes clip_<ms>音频提取.mp3.
            // TotalMilliseconds is a double, so the number can carry a fractional part.
            string newFolderPath = Path.Combine(selectedPath, this.SelectAudioName+"_" + (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds.ToString() + "音频提取.mp3");
            // 加载中
            this._mainWindow.ShowLoading();
            // The FFmpeg call runs on the thread pool so the UI thread stays responsive while the
            // loading view is up; the handler resumes once the call returns.
            await Task.Run(async () =>
            {
                FFmpegUtil.ExtractAudio(SelectAudioPath, newFolderPath);
            });
        }



        /// <summary>
        /// Any status other than "0" shows the action panel, so "1" and every other string behave
        /// the same.
        /// </summary>
        private void ChangStatus(string status)
        {
            if(status.Equals("0"))
            {
                this.selecte.Visibility=Visibility.Visible;
                this.action.Visibility = Visibility.Collapsed;

            }
            else
            {
                this.selecte.Visibility = Visibility.Collapsed;
                this.action.Visibility = Visibility.Visible;
            }
        }
        private void ClickStart(object sender, MouseButtonEventArgs e)
        {

        }

        private void ClickEnd(object sender, MouseButtonEventArgs e)
        {

        }

    }
}
