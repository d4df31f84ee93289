/*
 * Takes a link from the text box, sends it to RequestApi.videoParse and acts on the reply. Preview
 * copies data.url to the clipboard, and export downloads it as an mp4 through
 * PyeTools.DownloadSave. Both buttons pass the same login and VIP checks and an empty-link check
 * before calling Water with type "0" or "1".
 */
using Microsoft.Win32;
using NAudio.Wave;
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.FFmpeg;
using PeltaVio.Models;
using PeltaVio.Utils;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using TencentCloud.Asr.V20190614.Models;

namespace PeltaVio.UserComponent.ToolsComponent
{
    /// <summary>
    /// Watermarkc.xaml 的交互逻辑
    /// </summary>
    public partial class Watermarkc : UserControl
    {
        private String VudioUrl = "";
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Watermarkc()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Gates are login, then VIP (vipStatus or isinsvip equal to "1"), then a non-empty link.
        /// The empty check compares to "" exactly, so spaces alone pass.
        /// </summary>
        private void ClickAution(object sender, RoutedEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
            }
            else if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
            }
            else if ("" == text.Text)
            {
                MessageBox.Show("链接不能为空...");
            }
            else
            {
                // 执行去水印
                  Water("0");
            }
        }
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
            }
            else if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
            }
            else if ("" == text.Text)
            {
                MessageBox.Show("链接不能为空...");
            }
            else
            {
                Water("1");
            }
        }
        private async void Water(String type)
        {
            // Loading is closed before the reply is examined, so every message below shows with
            // loading hidden.
            _mainWindow.ShowLoading();
            JObject param = new JObject();
            param.Add("url", text.Text);
            JObject resultDatas = await RequestApi.videoParse(param);
            _mainWindow.CloseLoading();
            // A null reply gets the retry message, and a reply without code fails as unparsed. Any
            // code besides 200 is appended to the message, so 500 shows 解析失败500.
            if (resultDatas != null)
            {
                if (!resultDatas.ContainsKey("code"))
                {
                    MessageBox.Show("解析失败!");
                    return;
                }
                // The cast throws if code can't be converted to int.
                int code = (int)resultDatas["code"];
                if (code == 200)
                {

                    // Type "0" copies the link; any other value downloads it.
                    if (type == "0")
                    {
                        Clipboard.SetText(resultDatas["data"]["url"].ToString());
                        MessageBox.Show("链接已经复制","");
                    }
                    else
                    {
                        // The file name is data.time plus _去水印. If time is missing, ?. gives null
                        // and the name is just _去水印; with time 123 it becomes 123_去水印.
                        PyeTools.DownloadSave(resultDatas["data"]["url"].ToString(), "mp4", resultDatas["data"]["time"]?.ToString()+"_去水印");
                    }
                }
                else
                {
                    MessageBox.Show("解析失败" + code.ToString());
                }
            }
            else
            {
                MessageBox.Show("解析失败，请稍后重试或联系客服.");
            }
           

        }
        private void clickClear(object sender, RoutedEventArgs e)
        {
            this.text.Text = "";
        }
        private void clickClose(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
