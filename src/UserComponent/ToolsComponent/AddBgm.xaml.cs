/*
 * Lets the user pick an original MP3 and a background-music MP3, by dialog or by drag and drop,
 * then set two volume multipliers, a start delay and a trailing time with sliders, and either
 * audition or export the mix through FFmpegUtil.AddBgm. Selection handlers fill each slot's path,
 * name and info labels and swap its panel. Slider handlers keep the string and int fields in step
 * with the sliders. ClickAution and ClickExport check login, membership and both slots before
 * StratWork runs FFmpeg. The mix ends at Delay + TotalSeconds + Continuation seconds, where
 * TotalSeconds is the original's length.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using PeltaVio.FFmpeg;
using PeltaVio.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DragEventArgs = System.Windows.DragEventArgs;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Path = System.IO.Path;

namespace PeltaVio.UserComponent.ToolsComponent
{
    /// <summary>
    /// AddBgm.xaml 的交互逻辑
    /// </summary>
    public partial class AddBgm : UserControl
    {
        /// <summary>
        /// Resolved once, when the control is built, as the first open MainWindow; it stays null if
        /// none is open then, and every popup and loading call goes through it.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Slot 1 is the original and slot 2 the background music. The path is what FFmpeg reads,
        /// and the extensionless name is what the click handlers test against "" to see whether a
        /// slot is filled.
        /// </summary>
        private String SelectAudioPath1 = "";
        private String SelectAudioPath2 = "";
        private String SelectAudioName1 = "";
        private String SelectAudioName2 = "";
        /// <summary>
        /// Original length in whole seconds, truncated from the MP3 reader's TotalTime, so 125.8 s
        /// becomes 125.
        /// </summary>
        private int TotalSeconds = 0;
        /// <summary>
        /// Passed to FFmpeg as strings; the slider handlers cast to int first, so 2.7 becomes "2".
        /// </summary>
        private String AudioVolum = "1";
        private String BgmVolum = "1";
        private int Delay = 0;
        private int Continuation = 0;

        public AddBgm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks run in order: a null or empty userid opens the login popup, then membership
        /// passes if either flag is "1", then both slots must be filled.
        /// </summary>
        private void ClickAution(object sender, RoutedEventArgs e) {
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
            if (SelectAudioName1 == "") {
                MessageBox.Show("请先选择音频...");
                return;
            }
            if (SelectAudioName2 == "") {
                MessageBox.Show("请选择背景音乐...");
                return;
            }
            StratWork(1);
        }
        /// <summary>
        /// 导出
        /// </summary>
        private void ClickExport(object sender, RoutedEventArgs e) {
            // Same checks and order as ClickAution, ending in StratWork(2).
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
            if (SelectAudioName1 == "") {
                MessageBox.Show("请先选择音频...");
                return;
            }
            if (SelectAudioName2 == "") {
                MessageBox.Show("请选择背景音乐...");
                return;
            }
            StratWork(2);
        }

        /// <summary>
        /// Type 1 first needs an active playback device; any other value asks for an output folder.
        /// Both branches run FFmpeg inside Task.Run, off the UI thread.
        /// </summary>
        private async void StratWork(int Type) {
            if (1 == Type) {
                //判断是否有音频输出设备
                if (!CheckAudioDevice())
                {
                    return;
                }
                // Every audition writes to this one path in the application's base directory.
                String newFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    // The last two numbers are the delay and the end time. With Delay 3, a
                    // 120-second original and Continuation 5, the end is 5 + 3 + 120 = 128 s. This
                    // matches the slider texts: the original starts after the delay, and the
                    // background stops Continuation seconds after the original ends.
                    FFmpegUtil.AddBgm(SelectAudioPath1, SelectAudioPath2, newFolderPath,AudioVolum, BgmVolum, Delay, Continuation + Delay + TotalSeconds, "1");
                });
            }else {
                var dialog = new FolderBrowserDialog();
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                // Cancelling the folder dialog closes the loading overlay and returns without
                // rendering.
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
                // TotalMilliseconds is a double, so its current-culture ToString can add a
                // fractional part to the time-based name.
                String newFolderPath = Path.Combine(selectedPath, SelectAudioName1 + "_" + (DateTimeOffset.Now.UtcDateTime - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalMilliseconds.ToString() + "加背景音.mp3");
                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    FFmpegUtil.AddBgm(SelectAudioPath1, SelectAudioPath2, newFolderPath, AudioVolum, BgmVolum, Delay, Continuation + Delay + TotalSeconds, "0");
                });
            }
        }

        private void PlayAudio(String Url) {
            NAudioPlayerUtil.Instance.Play(Url, false);
        }

        /// <summary>
        /// A cancelled dialog leaves slot 1 as it was. The label keeps the extension, while
        /// SelectAudioName1 drops it for the export name.
        /// </summary>
        private async void ClickSelect1(object sender, MouseButtonEventArgs e) {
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
            SelectAudioPath1 = openFileDialog.FileName;
            SelectAudioName1 = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            audio_duration1.Text = MediaInfo.GetVideoTime(SelectAudioPath1);
            audio_name1.Text = Path.GetFileName(openFileDialog.FileName);
            audio_size1.Text = MediaInfo.GetMediaSize(SelectAudioPath1);
            ChangeAudioOneStatus("1");
            // 使用 Mp3FileReader 读取 MP3 文件时长
            Mp3FileReader reader = new Mp3FileReader(SelectAudioPath1);
            TimeSpan duration = reader.TotalTime;
            TotalSeconds = (int)duration.TotalSeconds;
            reader.Dispose();
        }
        /// <summary>
        /// Non-file drops are ignored. Only the first dropped path is checked, and its extension
        /// must equal ".mp3" exactly, since the comparison is case-sensitive.
        /// </summary>
        private void audio1_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // 获取拖放的文件路径
                string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (Path.GetExtension(Path.GetFileName(filePaths[0])) != ".mp3")
                {
                    MessageBox.Show("请选择单个MP3文件！");
                    return;
                }
                SelectAudioPath1 = filePaths[0];
                SelectAudioName1 = Path.GetFileNameWithoutExtension(filePaths[0]);
                audio_duration1.Text = MediaInfo.GetVideoTime(SelectAudioPath1);
                audio_name1.Text = Path.GetFileName(filePaths[0]);
                audio_size1.Text = MediaInfo.GetMediaSize(SelectAudioPath1);
                ChangeAudioOneStatus("1");
                // 读取 MP3 文件时长
                Mp3FileReader reader = new Mp3FileReader(SelectAudioPath1);
                TotalSeconds = (int)reader.TotalTime.TotalSeconds;
                reader.Dispose();
            }
        }
        /// <summary>
        /// No duration is read here, because the background's length is not part of the end-time
        /// sum.
        /// </summary>
        private void ClickSelect2(object sender, MouseButtonEventArgs e)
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
            SelectAudioPath2 = openFileDialog.FileName;
            SelectAudioName2 = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            audio_duration2.Text = MediaInfo.GetVideoTime(SelectAudioPath2);
            audio_name2.Text = Path.GetFileName(openFileDialog.FileName);
            audio_size2.Text = MediaInfo.GetMediaSize(SelectAudioPath2);
            ChangeAudioTwoStatus("1");
        }
        /// <summary>
        /// Follows the same first-file and ".mp3" rules as audio1_Drop.
        /// </summary>
        private void audio2_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // 获取拖放的文件路径
                string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (Path.GetExtension(Path.GetFileName(filePaths[0])) != ".mp3")
                {
                    MessageBox.Show("请选择单个MP3文件！");
                    return;
                }
                SelectAudioPath2 = filePaths[0];
                SelectAudioName2 = Path.GetFileNameWithoutExtension(filePaths[0]);
                audio_duration2.Text = MediaInfo.GetVideoTime(SelectAudioPath2);
                audio_name2.Text = Path.GetFileName(filePaths[0]);
                audio_size2.Text = MediaInfo.GetMediaSize(SelectAudioPath2);
                ChangeAudioTwoStatus("1");
            }
        }
        /// <summary>
        /// The field is set before the null check. A value applied from XAML is kept even if
        /// ValueChanged fires before InitializeComponent has created oriText.
        /// </summary>
        private void PauseOriVoiumChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            AudioVolum = ((int)audioSlider.Value).ToString();
            if (oriText != null)
            {
                oriText.Text = AudioVolum + "倍";
            }
        }
        private void PauseBgmVoiumChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            BgmVolum = ((int)bgmSlider.Value).ToString();
            if (bgmText != null)
            {
                bgmText.Text = BgmVolum + "倍";
            }
        }
        /// <summary>
        /// The descriptions are rewritten only once both text elements exist.
        /// </summary>
        private void DelayChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Delay = ((int)delaySlider.Value);
            if (delayText != null && delayDesc != null)
            {
                delayText.Text = Delay.ToString() + "秒";
                delayDesc.Text = "原声播放延迟（背景音乐播放" + Delay.ToString() + "秒后开始播放原声）";
            }
        }
        private void ContinuationChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Continuation = ((int)continuationSlider.Value);
            if (continuationText != null && continuationSliderDesc != null)
            {
                continuationText.Text = Continuation.ToString() + "秒";
                continuationSliderDesc.Text = "背景音乐续播（原声播放结束" + Continuation.ToString() + "秒后背景音乐停止）";
            }
        }
        /// <summary>
        /// Lists active render endpoints through the Core Audio API. With none, it shows a message
        /// and returns false, so no audition starts.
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
        /// "0" shows slot 1's selection prompt, and any other value shows its action panel. Hidden
        /// keeps the element's layout space.
        /// </summary>
        private void ChangeAudioOneStatus(String status)
        {
            if (status == "0")
            {
                audio1_select.Visibility = Visibility.Visible;
                audio1_action.Visibility = Visibility.Hidden;
            }
            else
            {
                audio1_select.Visibility = Visibility.Hidden;
                audio1_action.Visibility = Visibility.Visible;
            }
        }
        private void ChangeAudioTwoStatus(String status)
        {
            if (status == "0")
            {
                audio2_select.Visibility = Visibility.Visible;
                audio2_action.Visibility = Visibility.Hidden;
            }
            else
            {
                audio2_select.Visibility = Visibility.Hidden;
                audio2_action.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 界面重绘大小
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width is the right panel's width less 88, capped at 360. A width of 400 gives 312,
            // and 500 gives 412, which is capped to 360. There is no lower bound.
            double width = rightAction.ActualWidth - 88;
            if (width > 360)
            {
                width = 360;
            }
            continuationSlider.Width = width;
            delaySlider.Width = width;
            bgmSlider.Width = width;
            audioSlider.Width = width;
        }

    }
}
