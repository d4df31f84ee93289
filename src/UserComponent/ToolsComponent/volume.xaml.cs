/*
 * Lets a signed-in VIP user pick one mp3, shows its duration, file name and size, and runs
 * FFmpegUtil.Volume with the slider's multiplier. ClickSelect fills the selected path and name,
 * PauseValueChanged rewrites volume, and StratWork reads all three. Preview and export pass the
 * same gate chain first. Preview writes to a fixed file in the application folder; export writes a
 * timestamped file into a user-chosen folder.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PeltaVio.FFmpeg;
using PeltaVio.Models;
using PeltaVio.Utils;

namespace PeltaVio.UserComponent.ToolsComponent
{
    /// <summary>
    /// Volume.xaml 的交互逻辑
    /// </summary>
    public partial class Volume : UserControl
    {

        /// <summary>
        /// Stays empty until a file is chosen; the click handlers treat an empty SelectAudioName as
        /// nothing selected.
        /// </summary>
        private string SelectAudioPath = "";
        private string SelectAudioName = "";
        /// <summary>
        /// The multiplier as a string, handed unchanged to FFmpegUtil.Volume.
        /// </summary>
        private string volume = "";
        /// <summary>
        /// Looked up once when the control is built. If no MainWindow is open then, this is null
        /// and the popup and loading calls would throw.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Volume()
        {
            InitializeComponent();
            volume = "1";
            ChangStatus("0");
        }
        // 选择音频
        private async void ClickSelect(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "录音鸭-选择音乐";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "mp3文件|*.mp3";
            //选择文件弹框
            if (openFileDialog.ShowDialog().Value == true)
            {
                // Only a confirmed dialog reaches here; the name without extension later forms the
                // export file name.
                SelectAudioPath = openFileDialog.FileName;
                SelectAudioName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                audio_duration.Text = MediaInfo.GetVideoTime(SelectAudioPath);
                audio_name.Text = System.IO.Path.GetFileName(openFileDialog.FileName);
                audio_size.Text = MediaInfo.GetMediaSize(SelectAudioPath);
                ChangStatus("1");
            }
        }
        // 试听
        private void ClickAution(object sender, RoutedEventArgs e)
        {
            // Checks run in order. With no userid, the login popup opens. Next, the VIP popup
            // opens unless vipStatus or isinsvip is "1" (either one suffices). Then a file must be
            // chosen, and only then does StratWork(1) run the preview.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
            }
            else if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
            }
            else if (SelectAudioName == "")
            {
                MessageBox.Show("请先选择音频...");
            }
            else
            {
                // 执行音频的生成任务
                StratWork(1);
            }
           
        }
        //导出
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            // Same gate chain as the preview, ending in StratWork(2) for export.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
            }
            else if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
            }
            else if (SelectAudioName == "")
            {
                MessageBox.Show("请先选择音频...");
            }
            else
            {
                // 执行音频的生成任务
                StratWork(2);
            }
        }
        private async void StratWork(int Type)
        {
            if (1 == Type)
            {
                // Preview first requires an active output device. It writes to a fixed name in the
                // base directory and passes "1" as the last argument, where export passes "0".
                if(!CheckAudioDevice()) return;
                String newFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听" + ".mp3");
                _mainWindow.ShowLoading();
                // Task.Run keeps the FFmpeg call off the UI thread; the await resumes on it
                // afterwards.
                await Task.Run(async () =>
                {
                   FFmpegUtil.Volume(SelectAudioPath,newFolderPath, volume,"1");
                });
            }
            else
            {
                //选择保存目录
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                string selectedPath;
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                     selectedPath = dialog.SelectedPath;
                }
                else
                {
                    // Cancelling the folder dialog ends the export without writing anything.
                    _mainWindow.CloseLoading();
                    return;
                };
                // The name is the source name, an underscore, milliseconds since the Unix epoch
                // and a fixed suffix. The milliseconds come from a double, so fractional digits
                // may appear. For source song and 1000 ms, this gives song_1000音量放大.mp3.
                String newFolderPath = Path.Combine(selectedPath, $"{SelectAudioName}_{(DateTimeOffset.Now.UtcDateTime - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalMilliseconds.ToString()}" + "音量放大" + ".mp3");
                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    FFmpegUtil.Volume(SelectAudioPath, newFolderPath, volume, "0");
                });
            }
        }
        private void PlayAudio(String Url)
        {
            NAudioPlayerUtil.Instance.Play(Url, false);
        }
        //音量
        private void PauseValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // The slider value is truncated, so 2.7 becomes "2". bsDesc is checked because
            // ValueChanged can fire while the XAML is loading, before that element is assigned.
            volume = ((int)bsSlider.Value).ToString();
            if (bsDesc != null)
            {
                bsDesc.Text = volume + "倍";
            }
        }
        public  Boolean CheckAudioDevice()
        {
            var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();

            // Counts active render endpoints; with none, it explains the problem to the user and
            // returns false.
            var endpoints = enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active);
            if (endpoints.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
                return false;
            }
        }
        private void ChangStatus(String status)
        {
            if (status == "0")
            {
                this.selecte.Visibility = Visibility.Visible;
                this.action.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.selecte.Visibility = Visibility.Collapsed;
                this.action.Visibility = Visibility.Visible;
            }
        }
    }
}
