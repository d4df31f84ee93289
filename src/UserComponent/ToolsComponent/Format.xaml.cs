/*
 * Converts a chosen mp3 to a format picked from a list, after the login, membership and selection
 * checks. The constructor binds five TypeModel entries to FormatList with aac marked, which
 * matches the initial FormatType, and SelectAudioFormat replaces FormatType with the title of
 * whichever entry raised the event. ClickExport calls StratWork(2), which asks for a folder,
 * builds a name ending in FormatType and runs FFmpegUtil.Format on a worker thread. FormatType
 * reaches FFmpegUtil.Format only as the extension of the output path.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using PeltaVio.Models;
using System.Windows.Shell;
using static System.Net.Mime.MediaTypeNames;
using static System.Net.WebRequestMethods;
using PeltaVio.FFmpeg;
using Path = System.IO.Path;
using PeltaVio.Utils;
using System.Windows.Automation;
using Aliyun.OSS;
using System.Windows.Forms;
using Window = System.Windows.Window;
using HorizontalAlignment = System.Windows.HorizontalAlignment;


namespace PeltaVio.UserComponent.ToolsComponent
{
    /// <summary>
    /// Format.xaml 的交互逻辑
    /// </summary>
    public partial class Format : System.Windows.Controls.UserControl
    {
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private string SelectAudioPath = "";
        private string SelectAudioName = "";

        /// <summary>
        /// Starts as aac to agree with the entry flagged true in the list built by the constructor.
        /// </summary>
        private string FormatType = "aac";
        public Format()
        {
            InitializeComponent();
            this.ChangStatus("0");
            

            // The bool on each TypeModel marks the pre-selected entry, and only aac has it set.
            FormatList.ItemsSource = new ObservableCollection<TypeModel>{
                 new TypeModel("aac",true),
                 new TypeModel("mov",false),
                 new TypeModel("wav",false),
                 new TypeModel("flac",false),
                 new TypeModel("m4a",false),
                };

           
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

            // A cancelled dialog keeps any earlier selection and view unchanged.
            if ((bool)openFileDialog.ShowDialog())
            {
                SelectAudioPath = openFileDialog.FileName;
                SelectAudioName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);

                this.audio_duration.Text = MediaInfo.GetVideoTime(SelectAudioPath);
                this.audio_name.Text = Path.GetFileName(openFileDialog.FileName);
                this.audio_size.Text = MediaInfo.GetMediaSize(SelectAudioPath);

                ChangStatus("1");
            }
        }
        private async void ClickExport(object sender, RoutedEventArgs e)
        {

            // A null or empty userid opens the login popup. Past that, either vipStatus or
            // isinsvip equal to "1" lets the export continue.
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
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }

            // Passing 2 selects the branch of StratWork that asks for a folder and exports.
            StratWork(2);
        }


        /// <summary>
        /// Any Type other than 1 takes the export branch: choose a folder, build a timestamped
        /// name, then run the FFmpeg call off the UI thread.
        /// </summary>
        private async void StratWork(int Type)
        {
            if (Type == 1)
            {


            }
            else
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                // 设置默认路径（可选）
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                // 打开对话框
                DialogResult result = dialog.ShowDialog();
                string selectedPath = "";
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

                // For example, song with FormatType flac becomes song_<ms>格式转换.flac, where the
                // millisecond count is a double and can include a fractional part.
                string newFolderPath = Path.Combine(selectedPath, this.SelectAudioName + "_" + (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds.ToString() + "格式转换." + FormatType);
                // 加载中
                this._mainWindow.ShowLoading();
                // The work runs on the thread pool so the UI stays responsive while the loading
                // view shows.
                await Task.Run(async () =>
                {
                    FFmpegUtil.Format(SelectAudioPath, newFolderPath);
                });
            }

        }

        /// <summary>
        /// "0" shows the picker panel; any other value shows the action panel.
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

        private void SelectAudioFormat(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is the TypeModel bound to that list entry, so its
            // title becomes the extension for the next export.
            TypeModel selectModel = ((System.Windows.FrameworkElement)sender).DataContext as TypeModel;

            FormatType = selectModel.title;




        }

       
    }
}
