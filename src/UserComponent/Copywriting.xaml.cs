/*
 * Turns three kinds of input into text in copywriting_result: a video link, an audio or video
 * file, or a text document. Each import handler first runs CheckLoginAndVip. The link path asks
 * RequestApi.VideoParse for a media URL. The file path uploads the file to Aliyun OSS and uses the
 * returned URI. Either way getTaskId starts a Tencent Cloud speech recognition task, and
 * DescribeTaskStatus polls it once a second until it succeeds or fails. The loading overlay on the
 * main window is shown before the slow steps, and every exit path must close it again.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Util;
using PeltaVio.Api;
using PeltaVio.Common;
using PeltaVio.Utils;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// Copywriting.xaml 的交互逻辑
    /// </summary>
    public partial class Copywriting : UserControl
    {
        /// <summary>
        /// Looked up once, when the control is created, by taking the first open window that is a
        /// MainWindow; it is null if none is open at that point. It runs before the constructor
        /// body.
        /// </summary>
        public MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Copywriting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The loading overlay opened here is closed by this method's own failure branches, or
        /// later by the polling timer that DescribeTaskStatus starts.
        /// </summary>
        private async void ImprotCopywritingForLink(object sender, RoutedEventArgs e)
        {
            //判断是否登录，没有登录或者没有会员则弹窗
            if (!CheckLoginAndVip())
            {
                return;
            }
            // Only an empty box is rejected; whitespace or text that is not a link is still sent
            // to the parse API.
            if(improtCopywritingOfLink_import.Text.Length == 0)
            {
                MessageBox.Show("输入为空");
                return;
            }
            //显示loading画面
            _mainWindow.ShowLoading();
            //视频解析
            JObject param = new JObject();
            param.Add("url",improtCopywritingOfLink_import.Text);
            Newtonsoft.Json.Linq.JObject result = await RequestApi.VideoParse(param);

            string url = "";
            //判断解析是否成功
            if (result.Property("code") != null)
            {
                if(result["code"].ToString() == "200")
                {
                    url = result["data"]["url"].ToString();
                }
                else
                {
                    MessageBox.Show("解析失败");
                    _mainWindow.CloseLoading();
                    return;
                }
                
            }
            else
            {
                MessageBox.Show("解析失败");
                _mainWindow.CloseLoading();
                return;
            }

            //获取Tencent录音TaskId
            string TaskId = await Task.Run(() => getTaskId(url));
            if(!string.IsNullOrEmpty(TaskId))
            {
                // This returns at once; the timer it starts shows the result and closes the
                // overlay.
                DescribeTaskStatus(TaskId, "1");
            }
            else
            {
                // After the await this code is back on the UI thread, so Invoke runs the message
                // box and the overlay close right away.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("解析失败");
                    _mainWindow.CloseLoading();
                });
            }
        }

        private void UseCopywritingForLink(object sender, RoutedEventArgs e)
        {

        }

        private async void ChooseImprotCopywritingOfMedio(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //判断是否登录，没有登录或者没有会员则弹窗
            if (!CheckLoginAndVip())
            {
                return;
            }
            //打开视频或者音频文件，正常解析返回文案
            OpenFileDialog openFileDialog = new OpenFileDialog();
            //设置windows资源管理器窗口标题名
            openFileDialog.Title = "录音鸭-选择音视频文件";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "音视频文件|*.mp3;*.mp4;*.wav;*.aac;*.ops";
            // ShowDialog returns a nullable bool; Cancel or closing the dialog gives false and the
            // method leaves before anything is uploaded.
            bool isSelected = (bool)openFileDialog.ShowDialog();
            if (!isSelected)
            {
                return;
            }
            //得到文件的路径
            string filePath = openFileDialog.FileName;
            //得到文件名+后缀名
            string file = filePath.Substring(filePath.LastIndexOf("\\") + 1);
            //得到文件名
            string fileName = file.Split('.')[0];
            DateTime dt = DateTime.Now;

            Uri uri = null;
            try
            {
                await Task.Run(() =>
                {
                    // The object key is web2/music/year/month/day/ followed by the user id and the
                    // current Unix time in milliseconds. Month and day are not zero-padded, so
                    // March gives 3. The key always ends in .mp3, whatever file type was chosen.
                    // The upload runs on the thread pool and its result is written into uri.
                    uri = AliyunOssUtil.upload("web2/music/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + ((DateTimeOffset)DateTime.UtcNow).ToUnixTimeMilliseconds() + ".mp3", filePath, true);
                });
            }
            catch (Exception)
            {
                // upload has already shown the error and closed its dialog.
                return;
            }

            // The overlay appears only after the upload has finished, so it covers just the
            // recognition step.
            _mainWindow.ShowLoading();
            // uri is only used when the upload did not throw; a failed upload has already returned
            // in the catch above.
            string TaskId = await Task.Run(() => getTaskId(uri.ToString()));
            if (string.IsNullOrEmpty(TaskId))
            {
                MessageBox.Show("解析失败");
                _mainWindow.CloseLoading();
                return;
            }
            DescribeTaskStatus(TaskId, "2");
        }

        private void UseCopywritingForMedio(object sender, RoutedEventArgs e)
        {

        }

        private async void ChooseImprotCopywritingOfText(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //判断是否登录，没有登录或者没有会员则弹窗
            if (!CheckLoginAndVip())
            {
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            //设置windows资源管理器窗口标题名
            openFileDialog.Title = "录音鸭-选择文本文件";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "文本文件|*.txt;*.doc;*.docx;*.ass;*.srt";
            bool isSelected = (bool)openFileDialog.ShowDialog();

            //判断是否打开文件
            if (isSelected)
            {
                _mainWindow.ShowLoading();
                //得到文件的路径
                string filePath = openFileDialog.FileName;
                //得到文件名+后缀名
                string file = filePath.Substring(filePath.LastIndexOf("\\") + 1);
                //得到文件后缀名
                string fileExtension = file.Split('.').Last();

                string fileContent = "";

                try
                {
                    // Word files are read through ReadDocxUtil, and the "<br>" and "&nbsp" markers
                    // are removed from its output. Every other allowed type, including .ass and
                    // .srt, is read as UTF-8 text.
                    if (fileExtension == "docx" || fileExtension == "doc")
                    {
                        string docText = ReadDocxUtil.ReadFileContentDoc(filePath);
                        fileContent = docText.Replace("<br>", "").Replace("&nbsp", "");
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(filePath, Encoding.UTF8))
                        {
                            fileContent = reader.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {
                    _mainWindow.CloseLoading();
                    MessageBox.Show("读取文件失败");
                    return;
                }
                
                // The overlay is closed on both the success path and the catch path before the
                // text is shown.
                _mainWindow.CloseLoading();
                // With a single string argument, Join returns that string unchanged.
                copywriting_result.Text = string.Join(Environment.NewLine, fileContent);
            }
        }

        private void UseCopywritingForText(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the id of a new recognition task for the audio at url, or "" when url is null or
        /// empty or when any step throws. Callers treat "" as failure. The request asks for the
        /// 16k_zh engine model with one channel, and the audio is taken from the URL. The response
        /// is serialised to JSON and its Data.TaskId is read.
        /// </summary>
        public string getTaskId(string url)
        {
            if (url == "" || url == null)
            {
                return "";
            }

            TencentCloud.Common.Credential cred = new TencentCloud.Common.Credential
            {
                SecretId = APP.TxRecordID,
                SecretKey = APP.TxRecordKey
            };
            //实例化一个client 选项，可选的，没有特殊需要可以跳过
            TencentCloud.Common.Profile.ClientProfile clientProfile = new TencentCloud.Common.Profile.ClientProfile();
            TencentCloud.Common.Profile.HttpProfile httpProfile = new TencentCloud.Common.Profile.HttpProfile();
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            //实例化要请求产品的client对象,clientProfile是可选的
            TencentCloud.Asr.V20190614.AsrClient client = new TencentCloud.Asr.V20190614.AsrClient(cred, "", clientProfile);
            //实例化一个请求对象,每个接口都会对应一个request对象
            TencentCloud.Asr.V20190614.Models.CreateRecTaskRequest req = new TencentCloud.Asr.V20190614.Models.CreateRecTaskRequest();
            req.EngineModelType = "16k_zh";
            req.ChannelNum = 1;
            req.SpeakerDiarization = 0;
            req.SpeakerNumber = 0;
            req.ResTextFormat = 0;
            req.SourceType = 0;
            req.Url = url;

            try
            {
                //返回的resp是一个CreateRecTaskResponse的实例，与请求对象对应
                TencentCloud.Asr.V20190614.Models.CreateRecTaskResponse resp = client.CreateRecTaskSync(req);

                JObject resultObject = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(TencentCloud.Common.AbstractModel.ToJsonString(resp));
                string taskID = resultObject["Data"]["TaskId"].ToString();

                return taskID;
            }
            catch (Exception)
            {
                // The caller reports an empty task id as a failure.
                return "";
            }

            
        }

        /// <summary>
        /// Polls the recognition task every 1000 ms and writes its text to copywriting_result. The
        /// client and request are built once here and reused by every tick. The task id must be
        /// numeric: it is parsed as Int64 and then cast to ulong. The type argument is not read
        /// here.
        /// </summary>
        public void DescribeTaskStatus(string taskId,string type)
        {
            TencentCloud.Common.Credential cred = new TencentCloud.Common.Credential
            {
                SecretId = APP.TxRecordID,
                SecretKey = APP.TxRecordKey
            };
            //实例化一个client 选项，可选的，没有特殊需要可以跳过
            TencentCloud.Common.Profile.ClientProfile clientProfile = new TencentCloud.Common.Profile.ClientProfile();
            TencentCloud.Common.Profile.HttpProfile httpProfile = new TencentCloud.Common.Profile.HttpProfile();
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            //实例化要请求产品的client对象,clientProfile是可选的
            TencentCloud.Asr.V20190614.AsrClient client = new TencentCloud.Asr.V20190614.AsrClient(cred, "", clientProfile);
            //实例化一个请求对象,每个接口都会对应一个request对象
            TencentCloud.Asr.V20190614.Models.DescribeTaskStatusRequest req = new TencentCloud.Asr.V20190614.Models.DescribeTaskStatusRequest();
            req.TaskId = (ulong)Convert.ToInt64(taskId);

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += async (s, e) =>
            {
                // The timer waits while a status request is out, and runs on while the task is
                // queued or running.
                timer.Stop();
                try
                {
                    TencentCloud.Asr.V20190614.Models.DescribeTaskStatusResponse resp = await Task.Run(() => client.DescribeTaskStatusSync(req));
                    JObject resultObject = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(TencentCloud.Common.AbstractModel.ToJsonString(resp));
                    if (resultObject["Data"]["Status"].ToString() == "2")
                    {
                        string result = resultObject["Data"]["Result"].ToString();
                        // Removes every run of text inside square brackets, so "[a]hello[b] world"
                        // becomes "hello world".
                        result = Regex.Replace(result, @"\[[^\]]+\]", "");

                        copywriting_result.Text = result;
                        _mainWindow.CloseLoading();
                        Console.WriteLine("timer+111111111");
                    }
                    else if (resultObject["Data"]["Status"].ToString() == "3")
                    {
                        MessageBox.Show("解析失败", "");
                        _mainWindow.CloseLoading();
                    }
                    else
                    {
                        timer.Start();
                    }

                }
                catch
                {
                    MessageBox.Show("解析失败", "");
                    _mainWindow.CloseLoading();
                }

            };
            timer.Start();

        }

        private void Copy(object sender, RoutedEventArgs e)
        {
            // Copies whatever the result box holds, whether it came from a link, a media file, a
            // text file or the user's own edits.
            Clipboard.SetText(copywriting_result.Text);
        }

        /// <summary>
        /// Returns false after opening the login popup when userid is null or empty. It returns
        /// false after opening the membership popup when neither vipStatus nor isinsvip is "1". It
        /// returns true only when the user is logged in and one of those two flags is "1".
        /// </summary>
        private bool CheckLoginAndVip()
        {
            //判断是否登录，没有登录则弹出登录的弹窗
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            //判断是否开通了会员,如果没有会员则显示开通会员的弹窗
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return false;
            }
            return true;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sizes follow the action element, so a 500-pixel action gives a 443-pixel text box
            // and a 440-pixel border.
            copywriting_result.Height = action.ActualHeight - 57;
            copywriting_result_border.Height = action.ActualHeight - 60;
        }

    }
}
