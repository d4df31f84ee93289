/*
 * Lets the user pick two MP3 files and joins them with FFmpegUtil.Splicing, writing either a
 * preview file next to the executable or an export file in a folder the user picks. Each file can
 * come from a file dialog or be dropped on its slot. Each slot keeps its path and bare name in
 * fields, fills its duration and size labels from MediaInfo, and switches from its select panel to
 * its action panel once filled. The preview and export handlers run the same checks in order: a
 * stored user id, then one of two VIP flags equal to "1", then both paths set. Only then does
 * StratWork run. The pause slider keeps delay, in whole seconds as text, and that value is passed
 * to the join.
 */
using NAudio.CoreAudioApi;
using PeltaVio.FFmpeg;
using PeltaVio.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// Splicing.xaml 的交互逻辑
    /// </summary>
    public partial class Splicing : UserControl
    {
        public Splicing()
        {
            InitializeComponent();
            // delay starts at "0", so a join done before the slider is touched has no gap. Both
            // slots start on their select panels.
            delay = "0";
            ChangeAudioOneStatus("0");
            ChangeAudioTwoStatus("0");
        }

        /// <summary>
        /// Fills slot one from a single-file MP3 dialog. Cancelling returns and leaves any earlier
        /// choice in place.
        /// </summary>
        private async void ClickSelect1(object sender, RoutedEventArgs e)
        {

            // 创建一个OpenFileDialog对象
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // 设置文件过滤器
            openFileDialog.Title = "录音鸭-选择音乐";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "mp3文件|*.mp3";

            // 显示文件选择对话框
            bool? result = openFileDialog.ShowDialog();

            // 检查用户是否选择了文件
            if (result == false) return;

            SelectAudioPath1 = openFileDialog.FileName;
            SelectAudioName1 = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            audio_duration1.Text = MediaInfo.GetVideoTime(SelectAudioPath1);
            audio_name1.Text = Path.GetFileName(openFileDialog.FileName);
            audio_size1.Text = MediaInfo.GetMediaSize(SelectAudioPath1);
            ChangeAudioOneStatus("1");
        }

        /// <summary>
        /// Accepts a file drop onto slot one. Only the first dropped path is checked and used, and
        /// any other paths are ignored.
        /// </summary>
        private void audio1_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // 获取拖放的文件列表
                string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);

                // The extension is compared as an exact string, so "a.mp3" is accepted while
                // "a.MP3" or "a.wav" gets the message asking for a single MP3.
                if (Path.GetExtension(Path.GetFileName(filePaths[0])) != ".mp3")
                {
                    System.Windows.MessageBox.Show("请选择单个MP3文件！");
                }
                else
                {
                    SelectAudioPath1 = filePaths[0];
                    SelectAudioName1 = Path.GetFileNameWithoutExtension(filePaths[0]);
                    audio_duration1.Text = MediaInfo.GetVideoTime(SelectAudioPath1);
                    audio_name1.Text = Path.GetFileName(filePaths[0]);
                    audio_size1.Text = MediaInfo.GetMediaSize(SelectAudioPath1);
                    ChangeAudioOneStatus("1");
                }
            }
        }

        /// <summary>
        /// Works like ClickSelect1, but fills slot two and its labels.
        /// </summary>
        private async void ClickSelect2(object sender, RoutedEventArgs e)
        {

            // 创建一个OpenFileDialog对象
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // 设置文件过滤器
            openFileDialog.Title = "录音鸭-选择音乐";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "mp3文件|*.mp3";

            // 显示文件选择对话框
            bool? result = openFileDialog.ShowDialog();

            // 检查用户是否选择了文件
            if (result == false) return;

            SelectAudioPath2 = openFileDialog.FileName;
            SelectAudioName2 = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            audio_duration2.Text = MediaInfo.GetVideoTime(SelectAudioPath2);
            audio_name2.Text = Path.GetFileName(openFileDialog.FileName);
            audio_size2.Text = MediaInfo.GetMediaSize(SelectAudioPath2);
            ChangeAudioTwoStatus("1");
        }

        /// <summary>
        /// Drop handler for slot two. It follows the same first-path and extension rules as
        /// audio1_Drop.
        /// </summary>
        private void audio2_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // 获取拖放的文件列表
                string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);

                if (Path.GetExtension(Path.GetFileName(filePaths[0])) != ".mp3")
                {
                    System.Windows.MessageBox.Show("请选择单个MP3文件！");
                }
                else
                {
                    SelectAudioPath2 = filePaths[0];
                    SelectAudioName2 = Path.GetFileNameWithoutExtension(filePaths[0]);
                    audio_duration2.Text = MediaInfo.GetVideoTime(SelectAudioPath2);
                    audio_name2.Text = Path.GetFileName(filePaths[0]);
                    audio_size2.Text = MediaInfo.GetMediaSize(SelectAudioPath2);
                    ChangeAudioTwoStatus("1");
                }
            }
        }

        /// <summary>
        /// Found once, when the control is built: the first open window that is a MainWindow, or
        /// null if none is open. It provides the login, VIP and loading overlays used below.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// Preview button. The checks stop at the first failure: an empty or missing user id opens
        /// the login popup, and a failed VIP check opens the VIP popup. After that, each empty slot
        /// gets its own message.
        /// </summary>
        private void ClickAution(object sender, RoutedEventArgs e)
        {
            if (null == UserInfo.GetSettingString("userid") || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            // The user passes if either flag is "1". For example, vipStatus "0" with isinsvip "1"
            // goes on.
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            if (SelectAudioPath1 == "")
            {
                System.Windows.MessageBox.Show("请先选择第一个音频...");
                return;
            }
            if (SelectAudioPath2 == "")
            {
                System.Windows.MessageBox.Show("请选择第二个音频...");
                return;
            }

            StratWork(1);
        }

        /// <summary>
        /// Export button. It runs the same checks as ClickAution and ends in StratWork(2).
        /// </summary>
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (null == UserInfo.GetSettingString("userid") || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            if (SelectAudioPath1 == "")
            {
                System.Windows.MessageBox.Show("请先选择第一个音频...");
                return;
            }
            if (SelectAudioPath2 == "")
            {
                System.Windows.MessageBox.Show("请选择第二个音频...");
                return;
            }

            StratWork(2);
        }

        /// <summary>
        /// Type 1 previews and any other value exports. Both branches call FFmpegUtil.Splicing with
        /// the two paths and delay, and differ only in the output path and the last argument: "1"
        /// for preview, "0" for export. The loading overlay is shown first, then the join runs on a
        /// worker thread through Task.Run.
        /// </summary>
        private async void StratWork(int Type)
        {
            if (Type == 1)
            {
                // A preview stops here, with a message, when no active playback device is found,
                // before any file is written.
                if (!CheckAudioDevice())
                    return;

                // The preview output is a fixed file in the application folder, so each preview
                // replaces the one before.
                string newFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");


                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    await FFmpegUtil.Splicing(SelectAudioPath1, SelectAudioPath2, newFolderPath, delay, "1");
                });
            }
            else
            {
                // Export asks for a target folder. Any answer other than OK returns without
                // joining.
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();

                string selectedPath;
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    selectedPath = dialog.SelectedPath;
                }
                else
                {
                    _mainWindow.CloseLoading();
                    return;
                }

                // The export name is the first file's bare name, then the milliseconds since the
                // Unix epoch, then a fixed suffix, so repeated exports to one folder get different
                // names. TotalMilliseconds is a double, so its text may include a fraction.
                string newFolderPath = Path.Combine(selectedPath, SelectAudioName1 + "_" + ((DateTimeOffset)DateTimeOffset.Now.UtcDateTime -
                                                          new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalMilliseconds.ToString() + "_音频拼接.mp3");


                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    await FFmpegUtil.Splicing(SelectAudioPath1, SelectAudioPath2, newFolderPath, delay, "0");
                });
            }
        }
                
        private void PlayAudio(string Url)
        {
            NAudioPlayerUtil.Instance.Play(Url, false);
        }

        /// <summary>
        /// Counts active render endpoints through Core Audio. One or more returns true. None shows
        /// a message advising the user to check headphones, the sound driver or restart, and
        /// returns false. The enumerator is disposed before the message is shown.
        /// </summary>
        public bool CheckAudioDevice()
        {
            using (var enumerator = new MMDeviceEnumerator())
            {
                MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
                if (devices.Count > 0)
                    return true;
            }
            System.Windows.MessageBox.Show(
                "系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
            return false;
        }


        /// <summary>
        /// "0" shows slot one's select panel and hides its action panel, and any other text does
        /// the reverse.
        /// </summary>
        private void ChangeAudioOneStatus(string status)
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

        /// <summary>
        /// Same panel switch as ChangeAudioOneStatus, for slot two.
        /// </summary>
        private void ChangeAudioTwoStatus(string status)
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
        /// An empty string means the slot has no file, and this is what the preview and export
        /// checks compare against.
        /// </summary>
        private string SelectAudioPath1 = "";
        private string SelectAudioPath2 = "";
        /// <summary>
        /// Bare names without the extension. Only the first one is used, in the export file name.
        /// </summary>
        private string SelectAudioName1 = "";
        private string SelectAudioName2 = "";
        /// <summary>
        /// The pause between the two files, in whole seconds, kept as text for FFmpegUtil.Splicing.
        /// </summary>
        private string delay = "";


        /// <summary>
        /// The cast to int truncates, so a slider at 2.7 gives delay "2" and the label "2秒".
        /// </summary>
        private void PauseValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            delay = ((int)pauseSlider.Value).ToString();
            descText.Text = delay + "秒";
        }
    }
}
