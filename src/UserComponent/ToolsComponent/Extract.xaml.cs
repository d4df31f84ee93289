/*
 * Re-encodes a chosen MP3 with a user-picked sample rate, bit rate and channel count through
 * FFmpegUtil.Extract, as an audition or as an export. The constructor fills both option lists and
 * shows the selection prompt. Click and slider handlers keep three string fields in step with the
 * UI. ClickAution and ClickExport check login, membership and the file before StratWork hands a
 * snapshot of those fields to a worker thread.
 */
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Wave;
using PeltaVio.FFmpeg;
using PeltaVio.Models;
using PeltaVio.Utils;
using System;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Path = System.IO.Path;
using DragEventArgs = System.Windows.DragEventArgs;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace PeltaVio.UserComponent.ToolsComponent
{
    /// <summary>
    /// Extract.xaml 的交互逻辑
    /// </summary>
    public partial class Extract : UserControl
    {
        /// <summary>
        /// Resolved once at construction; null if no MainWindow is open then.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Tested against "" by the click handlers and read by FFmpeg. SelectAudioName drops the
        /// extension and starts the export name.
        /// </summary>
        private string SelectAudioPath = "";
        private String SelectAudioName = "";
        /// <summary>
        /// Defaults follow the UI's initial state: 8000 is the first rate listed and 32 is the
        /// bit-rate slider's XAML value. Channel "1" is 单声道, the channel option shown chosen.
        /// </summary>
        private String SampleRate = "8000";
        private String BitRate = "32";
        private String Channel = "1";

        public Extract()
        {
            InitializeComponent();
            // Each title is a number plus "hz" so that ClickSampleRate can strip the suffix. The
            // true flag on 8000hz matches SampleRate.
            sampleRates.ItemsSource = new ObservableCollection<TypeModel>()
            {
                new TypeModel("8000hz",true),
                new TypeModel("11025hz",false),
                new TypeModel("16000hz",false),
                new TypeModel("22050hz",false),
                new TypeModel("24000hz",false),
                new TypeModel("32000hz",false),
                new TypeModel("44100hz",false),
                new TypeModel("48000hz",false),
            };
            // These titles must match ClickChannel's comparisons exactly.
            channels.ItemsSource = new ObservableCollection<TypeModel>()
            {
                new TypeModel("单声道",true),
                new TypeModel("立体声",false),
            };
            ChangStatus("0");
        }

        /// <summary>
        /// 试听
        /// </summary>
        private void ClickAution(object sender, RoutedEventArgs e) {
            // Checks run in order: login, then membership (either flag "1" passes), then a chosen
            // file.
            var LoginUserId = UserInfo.GetSettingString("userid");
            if (null == LoginUserId || "" == LoginUserId)
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            var vipStatus = UserInfo.GetSettingString("vipStatus");
            var isinsvip = UserInfo.GetSettingString("isinsvip");
            if (vipStatus != "1" && isinsvip != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            if (SelectAudioPath == "") {
                MessageBox.Show("请先选择音频...");
                return;
            }
            StratWork(1);
        }
        /// <summary>
        /// 导出
        /// </summary>
        private void ClickExport(object sender, RoutedEventArgs e) {
            var LoginUserId = UserInfo.GetSettingString("userid");
            if (null == LoginUserId || "" == LoginUserId)
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            var vipStatus = UserInfo.GetSettingString("vipStatus");
            var isinsvip = UserInfo.GetSettingString("isinsvip");
            if (vipStatus != "1" && isinsvip != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            if (SelectAudioPath == "") {
                MessageBox.Show("请先选择音频...");
                return;
            }
            StratWork(2);
        }

        /// <summary>
        /// Type 1 needs a playback device and writes a fixed file in the base directory. Any other
        /// value asks for a folder, and cancelling returns early. The last argument is "1" for an
        /// audition and "2" for an export.
        /// </summary>
        private async void StratWork(int Type) {
            if (1 == Type) {
                //判断是否有音频输出设备
                if (!CheckAudioDevice())
                {
                    return;
                }
                String newFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
                // The lambda uses locals, so changing an option while FFmpeg runs cannot alter
                // this job.
                var Rate = SampleRate;
                var Bit = BitRate;
                var Chann = Channel;
                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    await FFmpegUtil.Extract(SelectAudioPath, newFolderPath, Rate, Bit, Chann, "1");
                });
            }else {
                var dialog = new FolderBrowserDialog();
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                var result = dialog.ShowDialog();
                String selectedPath;
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    selectedPath = dialog.SelectedPath;
                }
                else
                {
                    _mainWindow.CloseLoading();
                    return;
                }
                // The epoch milliseconds are a double, so the name may include a fractional part.
                String newFolderPath = Path.Combine(selectedPath, SelectAudioName + "_" + (DateTimeOffset.Now.UtcDateTime - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalMilliseconds.ToString() + "_音频修改.mp3");
                var Rate = SampleRate;
                var Bit = BitRate;
                var Chann = Channel;
                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    await FFmpegUtil.Extract(SelectAudioPath, newFolderPath, Rate, Bit, Chann, "2");
                });
            }
        }

        /// <summary>
        /// A cancelled dialog keeps the previous file. The label shows the name without its
        /// extension.
        /// </summary>
        private async void ClickSelect(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "录音鸭-选择音乐";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "mp3文件|*.mp3";
            var result = openFileDialog.ShowDialog();
            if (!result.Value)
            {
                return;
            }
            var path = openFileDialog.FileName;
            SelectAudioPath = path;
            //截取文件名
            SelectAudioName = Path.GetFileNameWithoutExtension(path);
            audio_duration.Text = MediaInfo.GetVideoTime(SelectAudioPath);
            audio_name.Text = SelectAudioName;
            audio_size.Text = MediaInfo.GetMediaSize(SelectAudioPath);
            //修改状态
            ChangStatus("1");
        }


        /// <summary>
        /// 采样率点击
        /// </summary>
        private void ClickSampleRate(object sender, RoutedEventArgs e) {
            // "44100hz" becomes "44100|", which splits to "44100"; a title without "hz" is kept
            // whole.
            TypeModel model = (sender as FrameworkElement).DataContext as TypeModel;
            var title = model.title;
            SampleRate = title.Replace("hz", "|").Split('|')[0];
        }
        /// <summary>
        /// 比特率值改变
        /// </summary>
        private void btChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The value is not rounded, so a non-whole slider value reaches FFmpeg as printed,
            // such as "32.5".
            BitRate = btSlider.Value.ToString();
            if (btText != null)
            {
                btText.Text = BitRate + "k";
            }
        }
        /// <summary>
        /// 通道点击
        /// </summary>
        private void ClickChannel(object sender, RoutedEventArgs e)
        {
            // Any title other than the two known ones leaves Channel unchanged.
            TypeModel model = (sender as FrameworkElement).DataContext as TypeModel;
            var title = model.title;
            if (title == "单声道")
            {
                Channel = "1";
            }else if (title == "立体声")
            {
                Channel = "2";
            }
            
        }
        /// <summary>
        /// With no active render endpoint, it shows a message and returns false, so the audition
        /// stops before FFmpeg runs.
        /// </summary>
        public bool CheckAudioDevice()
        {
            //获取播放设备
            using (var enumerator = new MMDeviceEnumerator())
            {
                var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
                if (devices.Count > 0)
                {
                    return true;
                }
                else
                {
                    MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
                    return false;
                }
            }
        }

        /// <summary>
        /// 界面重绘大小
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width is the right panel's width less 110, capped at 360. A width of 400 gives 290,
            // and 500 gives 360.
            double width = rightAction.ActualWidth - 110;
            if (width > 360)
            {
                width = 360;
            }
            btSlider.Width = width;
        }
        /// <summary>
        /// "0" shows the prompt and hides the action panel; any other value does the reverse.
        /// </summary>
        private void ChangStatus(String status)
        {
            if (status == "0")
            {
                selecte.Visibility = Visibility.Visible;
                action.Visibility = Visibility.Hidden;
            }
            else
            {
                selecte.Visibility = Visibility.Hidden;
                action.Visibility = Visibility.Visible;
            }
        }
    }
}
