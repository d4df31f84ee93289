/*
 * Shortens long pauses in a chosen mp3. A slider sets pauseMilliseconds, and both a preview and an
 * export pass it to FFmpegUtil.Shorten on a worker thread. ClickAution and ClickExport run the
 * same login, VIP and selection checks and then call StratWork with 1 or 2. Type 1 first needs an
 * active playback device and writes a preview file to the application folder; any other Type asks
 * for an output folder and writes a timestamped mp3 there. ClickSelect must run first, because it
 * sets the path and name that both branches use.
 */
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using PeltaVio.FFmpeg;
using PeltaVio.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Automation;
using Path = System.IO.Path;
using Window = System.Windows.Window;
using System.Windows.Forms;

namespace PeltaVio.UserComponent.ToolsComponent
{
    /// <summary>
    /// Shorten.xaml 的交互逻辑
    /// </summary>
    public partial class Shorten : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Looked up once at construction as the first open MainWindow; the popups and the loading
        /// view go through it.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private string SelectAudioPath = "";
        private string SelectAudioName = "";
        /// <summary>
        /// The pause limit is 120 ms until the slider moves, and each slider change overwrites it.
        /// </summary>
        private int pauseMilliseconds = 120;


        public Shorten()
        {
            InitializeComponent();
            this.ChangStatus("0");
        }


        /// <summary>
        /// Preview handler: its checks match ClickExport exactly, and the only difference is that
        /// it passes 1 to StratWork.
        /// </summary>
        private void ClickAution(object sender, RoutedEventArgs e)
        {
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

            if (SelectAudioName == "")
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            // 1 selects the preview branch of StratWork.
            this.StratWork(1);
        }

        private void ClickExport(object sender, RoutedEventArgs e)
        {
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

            if (SelectAudioName == "")
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }

            StratWork(2);
        }


        /// <summary>
        /// 1 is the preview, and any other value is the export. Both branches show the loading view
        /// just before the worker starts.
        /// </summary>
        private async void StratWork(int Type) {

            if (Type == 1)
            {
                // The device check comes before loading is shown, so a machine with no active
                // output device gets the message and no FFmpeg run.
                bool isAudioDevice = CheckAudioDevice();
                if (!isAudioDevice)
                    return;

                // 试听 1
                string newFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
                // The preview path is fixed under the application's base directory, so every
                // preview targets the same 試聽 file, 试听.mp3.
                this._mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    // "1" marks the preview run, and export passes "0". pauseMilliseconds is read when
                    // the worker runs.
                    FFmpegUtil.Shorten(SelectAudioPath, newFolderPath, pauseMilliseconds, "1");

                });

            }
            else
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                // 设置默认路径（可选）
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                // 打开对话框
                DialogResult result = dialog.ShowDialog();
                string selectedPath = "";
                // Cancelling the folder picker returns before any output name is built.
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

                // For example, talk becomes talk_<ms>缩短停顿.mp3, where <ms> is UTC milliseconds
                // since the Unix epoch as a double and may carry a fraction.
                string newFolderPath = Path.Combine(selectedPath, SelectAudioName + "_" + (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds.ToString() + "缩短停顿.mp3");
                this._mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    // The export reads pauseMilliseconds at the moment the worker runs, so it uses
                    // the slider value current at that time.
                    FFmpegUtil.Shorten(SelectAudioPath, newFolderPath, pauseMilliseconds,"0");
                });

            
            }
        }


        /// <summary>
        /// Runs on every slider value change. It can run while the XAML is still loading, before
        /// shortText and shortDescText exist, so the text update is skipped then while the value is
        /// still stored.
        /// </summary>
        private void shortChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates the slider's double toward zero, so 299.7 becomes 299.
            pauseMilliseconds = (int)shortSlider.Value;
            if (shortText != null && shortDescText != null)
            {
                this.shortText.Text = pauseMilliseconds.ToString() + "ms";
                // Pauses longer than pauseMilliseconds are cut to pauseMilliseconds, so the same
                // value appears twice; 300 gives "大于300毫秒的停顿缩短到300毫秒".
                this.shortDescText.Text = "注：将时长大于" + pauseMilliseconds.ToString() + "毫秒的停顿缩短到" + pauseMilliseconds.ToString() + "毫秒";
            }
        }
        /// <summary>
        /// 播放音频
        /// </summary>
        private void PlayAudio(string Url)
        {
            // Hands the path to the shared NAudioPlayerUtil instance, with false as the second
            // argument.
            NAudioPlayerUtil.Instance.Play(Url, false);
        }


        private async void ClickSelect(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "录音鸭-选择音乐",
                RestoreDirectory = true,
                Multiselect = false,
                Filter = "mp3文件|*.mp3",
            };
            // A cancelled dialog leaves the earlier selection and panels untouched.
            if ((bool)openFileDialog.ShowDialog())
            {
                SelectAudioPath = openFileDialog.FileName;
                SelectAudioName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);

                this.audio_duration.Text = MediaInfo.GetVideoTime(SelectAudioPath);
                this.audio_name.Text = Path.GetFileName(openFileDialog.FileName);
                this.audio_size.Text = MediaInfo.GetMediaSize(SelectAudioPath);

                this.ChangStatus("1");
            }
        }


        /// <summary>
        /// 检测播放设备是否可用
        /// </summary>
        public Boolean CheckAudioDevice()
        {
            // Only active render endpoints, meaning output devices, are counted. The enumerator is
            // disposed on both return paths.
            using (var enumerator = new MMDeviceEnumerator())
            {
                MMDeviceCollection collection = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
                if(collection.Count > 0) {
                    return true;
                } else
                {
                    System.Windows.MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
                    return false;
                }
            }
        }
        /// <summary>
        /// "0" shows the picker panel, and any other status shows the action panel.
        /// </summary>
        private void ChangStatus(string status)
        {
            if (status.Equals("0"))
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
