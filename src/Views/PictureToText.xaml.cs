/*
 * Turns an image into text through a remote OCR service, and is used as a panel inside the main
 * window. An image can come from a file dialog or from a file dropped on the control. Either way
 * the user must first pass the login check and then the membership check. The image file is read
 * and Base64-encoded, then posted to Baidu's OCR general_basic endpoint. The recognized words
 * returned are joined into the text box. ChangeStatus switches between the picker panel and the
 * result panel: success shows the results, while going back or clearing shows the picker again.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Window = System.Windows.Window;

namespace PeltaVio.Views
{
    /// <summary>
    /// PictureToText.xaml 的交互逻辑
    /// </summary>
    public partial class PictureToText : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Looked up once, from the application's open windows, when the control is created; it
        /// supplies the login, membership and loading popups used by both entry points.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public PictureToText()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Click handler. The order is fixed: an empty or missing userid opens the login popup and
        /// stops there, before any membership or file work happens.
        /// </summary>
        private async void ChoosePicture(object sender, RoutedEventArgs e)
        {
            if (Utils.UserInfo.GetSettingString("userid") == null || "" == Utils.UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            // Either flag equal to "1" is enough, so vipStatus "0" with isinsvip "1" still gets
            // through.
            if (Utils.UserInfo.GetSettingString("vipStatus") != "1" && Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = "视频文件|*.png;*.jpg;*.jpeg;*.bmp;";  // 设置可选择的文件类型
            openFileDialog.Title = "录音鸭-选择图片";
            // ShowDialog returns a nullable bool, and Value is true only when the user confirms a
            // file.
            if (openFileDialog.ShowDialog().Value)
            {
                try
                {
                    _mainWindow.ShowLoading();
                    string response = await generalBasic(openFileDialog.FileName);
                    System.Console.WriteLine(response);
                    JObject jsonObject = JObject.Parse(response);

                    // A response without the count key, such as an error reply, is treated as a
                    // failed conversion.
                    if (!jsonObject.ContainsKey("words_result_num"))
                    {
                        System.Windows.MessageBox.Show("转换失败,请重试！");
                        _mainWindow.CloseLoading();
                        return;
                    }
                    // The count is compared by its string form, so a JSON number 0 becomes "0" and
                    // matches.
                    if (jsonObject["words_result_num"].ToString() == "0")
                    {
                        System.Windows.MessageBox.Show("转换失败，原因:未检测到文字！");
                        _mainWindow.CloseLoading();
                        return;
                    }
                    JArray wordsResultArray = (JArray)jsonObject["words_result"];
                    List<string> wordsList = new List<string>();
                    String allWords = "";
                    // Words are joined with no separator, so lines "ab" and "cd" become "abcd".
                    foreach (JObject wordsResult in wordsResultArray)
                    {
                        string words = wordsResult["words"].ToString();
                        allWords += words;
                        wordsList.Add(words);
                        _mainWindow.CloseLoading();
                    }
                    text.Text = allWords;
                    // Switches to the result panel that shows the recognized text.
                    ChangeStatus("1");
                }
                catch (Exception ex)
                {
                    // Any exception is reported here with its message, including a failure to get
                    // the token, read the file, reach the service or parse the JSON.
                    System.Windows.MessageBox.Show("转换失败，原因:" + ex.Message);
                    _mainWindow.CloseLoading();
                }
            }
        }
        /// <summary>
        /// Drop handler, with the same login and membership gates as the click path.
        /// </summary>
        private async void Recording_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (Utils.UserInfo.GetSettingString("userid") == null || "" == Utils.UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            if (Utils.UserInfo.GetSettingString("vipStatus") != "1" && Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0)
                {
                    // Only the first dropped file is used; any others are ignored.
                    string file = files[0];
                    if (File.Exists(file))
                    {
                        // The extension is lowercased, so "Photo.JPG" yields ".jpg" and is
                        // accepted.
                        string suffixName = Path.GetExtension(Path.GetFileName(file)).ToLower();
                        if (suffixName != ".png" && suffixName != ".jpg" && suffixName != ".jpeg" && suffixName != ".bmp")
                        {
                            System.Windows.MessageBox.Show("请选择图片");
                            return;
                        }
                        try
                        {
                            _mainWindow.ShowLoading();
                            string response = await generalBasic(file);
                            System.Console.WriteLine(response);
                            JObject jsonObject = JObject.Parse(response);
                            // If words_result_num is absent, the indexer returns null, ToString
                            // throws, and the catch below shows the exception message.
                            if (jsonObject["words_result_num"].ToString() == "0")
                            {
                                System.Windows.MessageBox.Show("转换失败，原因:未检测到文字！");
                                _mainWindow.CloseLoading();
                                return;
                            }
                            JArray wordsResultArray = (JArray)jsonObject["words_result"];
                            List<string> wordsList = new List<string>();
                            String allWords = "";

                            foreach (JObject wordsResult in wordsResultArray)
                            {
                                string words = wordsResult["words"].ToString();
                                allWords += words;
                                wordsList.Add(words);
                                _mainWindow.CloseLoading();
                            }
                            text.Text = allWords;
                            ChangeStatus("1");
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show("转换失败，原因:" + ex.Message);
                            _mainWindow.CloseLoading();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fetches an access token and puts it in the query string, then posts the image as a form
        /// field. It returns the raw response body for the callers to parse. Only the token fetch
        /// is awaited, and the request and response run synchronously after it.
        /// </summary>
        public static async Task<string> generalBasic(string picturePath)
        {
            String token = await Utils.Token_BaiDu.getBaiDuToken();
            String host = $"https://aip.baidubce.com/rest/2.0/ocr/v1/general_basic?access_token={token}";
            Encoding encoding = Encoding.UTF8;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host);
            request.Method = "post";
            request.KeepAlive = true;

            string base64 = getFileBase64(picturePath);
            // The Base64 text is URL-encoded because it can contain '+', '/' and '=', and a form
            // decoder would read an unescaped '+' as a space.
            String str = "image=" + System.Web.HttpUtility.UrlEncode(base64);
            byte[] buffer = encoding.GetBytes(str);
            // ContentLength is the byte count of the UTF-8 body; the body is pure ASCII, so this
            // equals its character count.
            request.ContentLength = buffer.Length;
            request.GetRequestStream().Write(buffer, 0, buffer.Length);
            // A status that is not a success makes GetResponse throw a WebException, which the
            // calling handler's catch reports.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            string result = reader.ReadToEnd();
            return result;
        }

        /// <summary>
        /// Reads the whole file into an array the size of the file and encodes it. Every 3 bytes
        /// become 4 characters, so a 300 KB image gives a 400 KB string.
        /// </summary>
        public static string getFileBase64(String fileName)
        {
            FileStream filestream = new FileStream(fileName, FileMode.Open);
            byte[] arr = new byte[filestream.Length];
            filestream.Read(arr, 0, (int)filestream.Length);
            string base64 = Convert.ToBase64String(arr);
            filestream.Close();
            return base64;
        }


        /// <summary>
        /// "0" shows the picker panel; any other value, such as "1", shows the result panel.
        /// </summary>
        private void ChangeStatus(string status)
        {
            if ("0" == status)
            {
                addRecording.Visibility = System.Windows.Visibility.Visible;
                showRecordingLists.Visibility = System.Windows.Visibility.Collapsed;// 隐藏组件;
            }
            else
            {
                addRecording.Visibility = System.Windows.Visibility.Collapsed;// 隐藏组件
                showRecordingLists.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Returns to the picker without clearing the text, so the result is still there on the
        /// result panel.
        /// </summary>
        private void GoBack(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ChangeStatus("0");
        }
        private void clear(object sender, RoutedEventArgs e)
        {
            // 显示确认对话框
            MessageBoxResult result = System.Windows.MessageBox.Show("是否确定清空记录？", "录音鸭", System.Windows.MessageBoxButton.YesNo);

            // 根据用户选择执行相应操作
            switch (result)
            {
                // Confirming empties the text and returns to the picker; choosing No leaves both
                // unchanged.
                case MessageBoxResult.Yes:
                    // 用户点击了 Yes 按钮，执行清空操作
                    text.Text = string.Empty;
                    ChangeStatus("0");
                    break;
                case MessageBoxResult.No:

                    break;
            }
        }
        private void Copy(object sender, RoutedEventArgs e)
        {
            // Copies the current text as shown, including any edits made in the box.
            System.Windows.Clipboard.SetText(text.Text);
        }


    }
}
