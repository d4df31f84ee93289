/*
 * Plays one chosen MP3 through NAudio with a seekable progress slider, and cuts a span of it with
 * FFmpegUtil.CutAudio. The cut goes either to a preview file next to the executable or to an
 * export file in a folder the user picks. Picking a file stores its path and name and builds a
 * MediaFoundationReader and WaveOutEvent pair. A half-second dispatcher timer then copies the
 * reader's position into the slider and an hh:mm:ss label. The start and end boxes hold whole
 * seconds, typed by hand or filled from the current label by ClickStart and ClickEnd. The preview
 * and export handlers run the same login, VIP and file checks, and then StratWork validates the
 * times and runs the cut.
 */
using System.Windows;
using System.Windows.Controls;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Win32;
using PeltaVio.Utils;
using PeltaVio.FFmpeg;

namespace PeltaVio.UserComponent
{ 
    public partial class CutAudio : UserControl
    { 
        public CutAudio()
        {
            InitializeComponent();

            // The reset is tied to Loaded, which WPF raises each time the control is shown again,
            // not only once.
            Loaded += CutAudio_Loaded;
        }

        /// <summary>
        /// Returns the view to its starting state: select panel shown, playback paused, both time
        /// boxes emptied. The stored path and the reader are kept.
        /// </summary>
        private void CutAudio_Loaded(object sender, RoutedEventArgs e)
        {
            ChangStatus("0");
            Playing(null, null);
            startTime.Text = "";
            endTime.Text = "";
        }

        /// <summary>
        /// "0" shows the file-select panel and hides the action panel, and any other text does the
        /// reverse.
        /// </summary>
        private void ChangStatus(string status)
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

        private string SelectAudioName = "";
        private string SelectAudioPath = "";
        /// <summary>
        /// The first open MainWindow when the control is built, or null. It provides the login, VIP
        /// and loading overlays.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// Pauses any playing file first, then asks for one MP3. Cancelling returns with the old
        /// file still loaded.
        /// </summary>
        private async void ClickSelect(object sender, RoutedEventArgs e)
        {
            Playing(null,null);
            // 创建一个OpenFileDialog对象
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // 设置文件过滤器
            openFileDialog.Title = "录音鸭-选择音乐";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "mp3文件|*.mp3";

            // 显示文件选择对话框
            bool? result = openFileDialog.ShowDialog();

            // 检查用户是否选择了文件
            if (result == false) return;

            string filename = openFileDialog.FileName;
            SelectAudioPath = filename;
            // The name is the file name without its extension, so "a.b.mp3" becomes "a.b". This
            // name is later used in the export file name.
            string name = Path.GetFileNameWithoutExtension(filename);
            SelectAudioName = name;
            audioMusic.Text = name;
            audioContent.Visibility = Visibility.Visible;


            // The play icon is shown while the new file is being set up.
            ChangePlayStatus("-1");

            // Without an active output device, the path and name are already stored, but no new
            // player is built and the select panel stays visible.
            if (CheckAudioDevice())
            {
                InitPlay();
            }
            else
            {
                return;
            }

            // The action panel appears only after playback has been set up.
            ChangStatus("1");
        }

        /// <summary>
        /// Builds a new player for SelectAudioPath and starts it. The icon goes to loading first,
        /// then to playing once Play has been called. If opening the file throws, the handler
        /// pauses, resets the icon and shows the exception text, and playback does not start.
        /// </summary>
        private void InitPlay()
        {
            if (!CheckAudioDevice()) return;

            ChangePlayStatus("0");

            try
            {
                // The previous file's player, reader and timer are released before the new ones.
                if (_device != null)
                {
                    // The handler is unhooked before Dispose, so a stop event the old device
                    // raises while closing does not rewind the reader that replaces it.
                    _device.PlaybackStopped -= Device_OnPlaybackStopped;
                    _device.Dispose();
                }
                _reader?.Dispose();
                dt?.Stop();
                _reader = new MediaFoundationReader(SelectAudioPath);
                _device = new WaveOutEvent();
                _device.Init(_reader);

                TimeSpan total = _reader.TotalTime;
                // The slider range is in milliseconds. For example, a file of 3 min 20 s gives a
                // Maximum of 200000.
                sliderProgress.Maximum = (int)total.TotalMilliseconds;
                // The duration label drops the fraction: 200.7 s shows as 00:03:20.
                int seconds = (int)total.TotalSeconds;
                lblDuration.Text = TimeSpan.FromSeconds(seconds).ToString();

                _cts = new CancellationTokenSource();
                // A DispatcherTimer ticks on the UI thread, so UpdateProgress can set the slider
                // and labels directly.
                dt = new DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(0.5);
                dt.Tick += (s, args) =>
                {
                    UpdateProgress();
                };

                dt.Start();

                _device.PlaybackStopped += Device_OnPlaybackStopped;
            }
            catch (Exception ex)
            {
                Playing(null, null);
                System.Windows.MessageBox.Show(ex.ToString());
                return;
            }


            _device?.Play();

            ChangePlayStatus("1");
        }

        /// <summary>
        /// The current file's player, reader and token source. They stay null until the first file
        /// loads.
        /// </summary>
        public IWavePlayer _device;
        public MediaFoundationReader _reader;
        public CancellationTokenSource _cts;

        /// <summary>
        /// Resumes the current player from its paused position, after checking for an output
        /// device.
        /// </summary>
        private void PrePlay(object sender, RoutedEventArgs e)
        {
            if (!CheckAudioDevice()) return;

            ChangePlayStatus("0");

            _device?.Play();

            ChangePlayStatus("1");

        }
        /// <summary>
        /// Pauses the player, if there is one, and shows the play icon. Other methods call it with
        /// nulls to stop playback.
        /// </summary>
        public void Playing(object sender, RoutedEventArgs e)
        {
            _device?.Pause();

            ChangePlayStatus("-1");
        }

        /// <summary>
        /// "-1" means idle (play icon), "0" means loading and "1" means playing. Any other text
        /// changes nothing.
        /// </summary>
        private void ChangePlayStatus(string status)
        {

            if (status == "-1")
            {
                prePlay_.Visibility = Visibility.Visible;
                playLoading_.Visibility = Visibility.Hidden;
                playing_.Visibility = Visibility.Hidden;
            }
            if (status == "0")
            {
                prePlay_.Visibility = Visibility.Hidden;
                playLoading_.Visibility = Visibility.Visible;
                playing_.Visibility = Visibility.Hidden;
            }
            if (status == "1")
            {
                prePlay_.Visibility = Visibility.Hidden;
                playLoading_.Visibility = Visibility.Hidden;
                playing_.Visibility = Visibility.Visible;
            }
        }

        private DispatcherTimer dt;
        /// <summary>
        /// Copies the reader's position into the slider, in milliseconds, and into the label, as
        /// hh:mm:ss. It uses zero when there is no reader. While the user drags the slider, the
        /// lock skips both updates, so the thumb is not pulled back under the mouse.
        /// </summary>
        private void UpdateProgress()
        {
            try
            {
                TimeSpan currTime = _reader?.CurrentTime ?? TimeSpan.Zero;
                if (!_sliderLock)
                {
                    sliderProgress.Value = (int)currTime.TotalMilliseconds;
                    lblPosition.Text = currTime.ToString(@"hh\:mm\:ss");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Fires at end of file or on a device error. The icon returns to play and the reader goes
        /// back to the start, so the user can start again.
        /// </summary>
        private async void Device_OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            ChangePlayStatus("-1");
            _device?.Pause();
            if (_reader != null)
            {
                // Position is counted in bytes, and 0 is the start of the decoded stream.
                _reader.Position = 0;
            }
        }

        /// <summary>
        /// Preview button. It checks for a user id, then for either VIP flag equal to "1", then for
        /// a loaded path, before calling StratWork(1).
        /// </summary>
        private void ClickAution(object sender, RoutedEventArgs e)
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
            if (SelectAudioPath == "")
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            StratWork(1);
        }

        /// <summary>
        /// Export button. It runs the same checks and ends in StratWork(2).
        /// </summary>
        private async void ClickExport(object sender, RoutedEventArgs e)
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
            if (SelectAudioPath == "")
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            StratWork(2);

        }

        /// <summary>
        /// Both branches pause playback, read the two boxes as whole seconds and format them as
        /// hh:mm:ss for FFmpegUtil.CutAudio, so "75" becomes "00:01:15". Non-numeric text shows a
        /// format message, and an end that is not greater than the start shows an order message.
        /// Type 1 writes a fixed preview file and passes "1". Any other type asks for a folder and
        /// passes "0".
        /// </summary>
        private async void StratWork(int Type)
        {
            // Empty boxes are rejected before the type is looked at.
            if ("" == startTime.Text || "" == endTime.Text)
            {
                _mainWindow.CloseLoading();
                System.Windows.MessageBox.Show("开始时间和结束时间不能为空！");
                return;
            }
            if (Type == 1)
            {
                if (!CheckAudioDevice())
                    return;

                _device?.Pause();

                ChangePlayStatus("-1");

                // A fixed preview path in the application folder, replaced by each preview.
                string newFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
                string startTime_ = "";
                string endTime_ = "";

                try
                {
                    startTime_ = TimeSpan.FromSeconds(Convert.ToInt32(startTime.Text)).ToString(@"hh\:mm\:ss");
                    endTime_ = TimeSpan.FromSeconds(Convert.ToInt32(endTime.Text)).ToString(@"hh\:mm\:ss");
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("输入时间格式不正确！");
                    return;
                }
                // The values are compared as numbers, not as formatted text. Start 75 with end 60
                // is refused, and so are equal values.
                if (Convert.ToInt32(endTime.Text) <= Convert.ToInt32(startTime.Text))
                {
                    System.Windows.MessageBox.Show("结束时间必须大于开始时间！");
                    return;
                }

                // The loading overlay is shown just before the cut runs on a worker thread.
                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    FFmpegUtil.CutAudio(SelectAudioPath, newFolderPath, startTime_, endTime_, "1");
                });
            }
            else
            {
                ChangePlayStatus("-1");

                _device?.Pause();

                // Any answer other than OK from the folder dialog returns before the times are
                // checked.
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

                // The file name is the bare source name, then the milliseconds since the Unix
                // epoch, then a fixed suffix. The millisecond count keeps repeated exports apart.
                string newFolderPath = Path.Combine(selectedPath, SelectAudioName + "_" + ((DateTimeOffset)DateTimeOffset.Now.UtcDateTime -
                                                      new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalMilliseconds.ToString() + "_音频裁剪.mp3");

                string startTime_ = "";
                string endTime_ = "";

                try
                {
                    startTime_ = TimeSpan.FromSeconds(Convert.ToInt32(startTime.Text)).ToString(@"hh\:mm\:ss");
                    endTime_ = TimeSpan.FromSeconds(Convert.ToInt32(endTime.Text)).ToString(@"hh\:mm\:ss");
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("输入时间格式不正确！");
                    return;
                }
                // The same numeric order check as in the preview branch, done after the folder has
                // been chosen.
                if (Convert.ToInt32(endTime.Text) <= Convert.ToInt32(startTime.Text))
                {
                    System.Windows.MessageBox.Show("结束时间必须大于开始时间！");
                    return;
                }

                _mainWindow.ShowLoading();
                await Task.Run(async () =>
                {
                    FFmpegUtil.CutAudio(SelectAudioPath, newFolderPath, startTime_, endTime_, "0");
                });

            }
        }

        /// <summary>
        /// Counts active render endpoints through Core Audio. One or more returns true. None shows
        /// a message advising the user to check headphones, the sound driver or restart, and
        /// returns false.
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
        /// Set while the mouse is down on the slider. UpdateProgress and the ValueChanged handler
        /// read it to decide which of them sets the position label.
        /// </summary>
        public bool _sliderLock;
        /// <summary>
        /// Acts only while dragging, showing the time under the thumb. For example, a value of
        /// 75000 shows 00:01:15.
        /// </summary>
        private void sliderProgress_ValueChanged(object sender, EventArgs e)
        {
            if (_sliderLock)
            {
                lblPosition.Text = TimeSpan.FromMilliseconds(sliderProgress.Value).ToString(@"hh\:mm\:ss");
            }

        }

        private void sliderProgress_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _sliderLock = true;
        }

        /// <summary>
        /// On release, seeks the reader to the slider's millisecond value, refreshes the progress
        /// and then clears the lock, so timer ticks move the slider again.
        /// </summary>
        private void sliderProgress_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (null == _reader)
                return;

            _reader.CurrentTime = TimeSpan.FromMilliseconds(sliderProgress.Value);
            UpdateProgress();
            _sliderLock = false;
        }

        /// <summary>
        /// Splits the position label on ':' into hours, minutes and seconds and stores the total
        /// seconds in the start box. For example, "00:01:15" gives 1*60+15 = 75. The label must
        /// have three numeric parts for the parses to succeed.
        /// </summary>
        private void ClickStart(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string timestr = lblPosition.Text;
            string[] strs = timestr.Split(':');

            int h = Int32.Parse(strs[0]);
            int m = Int32.Parse(strs[1]);
            int s = Int32.Parse(strs[2]);

            int total = h * 60 * 60 + m * 60 + s;
            startTime.Text = total.ToString();

        }
        /// <summary>
        /// Same conversion as ClickStart, written to the end box. For example, "01:00:05" gives
        /// 3605.
        /// </summary>
        private void ClickEnd(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string timestr = lblPosition.Text;
            string[] strs = timestr.Split(':');

            int h = Int32.Parse(strs[0]);
            int m = Int32.Parse(strs[1]);
            int s = Int32.Parse(strs[2]);

            int total = h * 60 * 60 + m * 60 + s;
            endTime.Text = total.ToString();
        }
        private void myProcess_Exited(object sender, EventArgs e)
        {
            System.Windows.MessageBox.Show("下载完成！");
        }
    }
}
