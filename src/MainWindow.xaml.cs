/*
 * Hosts the application shell: a navigation frame that switches between conversion and audio-tool
 * pages, plus overlay adorners that are opened and closed through paired public Show/Close
 * methods. The constructor publishes the window as a static instance and starts an unawaited
 * server check for keys and the newest version. The Loaded handler builds the cached pages and
 * every overlay. Each Show/Close method goes through the adorner layer captured in Loaded, so none
 * of them may run before Loaded. Login state is read from stored settings and drawn into the title
 * area by ChangeLoginStatus.
 */
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.Common;
using PeltaVio.Models;
using PeltaVio.UserComponent;
using PeltaVio.UserComponent.ToolsComponent;
using PeltaVio.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;

namespace PeltaVio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in the constructor, so it always refers to the most recently constructed window; its
        /// public Show/Close methods are reached through it.
        /// </summary>
        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// Pages 1 to 4 are created once in Loaded and reused, so navigating back to one of them
        /// returns the same instance with its state kept.
        /// </summary>
        private Views.RecordingToText recordingToText;//录音转文字组件
        private Views.VideoToText videoToText;//视频转文字组件
        private Views.PictureToText pictureToText;//图片转文本组件
        /// <summary>
        /// The views below are also kept in fields because methods of this class write into them
        /// (the preview text, the QR image, the user-info tab) after their overlays are shown.
        /// </summary>
        private UserComponent.UserInfoView userInfoView;//个人信息
        private UserComponent.CutAudio cutAudio;//截取音频
        private UserComponent.PreViewText preViewText;//预览文本
        private UserComponent.LoginView loginView;//登录
        private UserComponent.PayRQCodePopup payRQCodePopup;//支付二维码
        private UserComponent.VipView vipView;//vip开通页
        /// <summary>
        /// Stays null until Loaded runs, and every Show/Close method dereferences it; GetControl
        /// checks it to decide whether the update overlay can be shown yet.
        /// </summary>
        private AdornerLayer adornerLayer;//遮罩层
        /// <summary>
        /// Each adorner wraps one view and covers root; a Show adds it to the layer and the
        /// matching Close removes it.
        /// </summary>
        private OverlayAdorner adornerLogin; // 登录容器
        private OverlayAdorner adornerVip; // vip容器
        private OverlayAdorner adornerLoadingLogin; // 登录Loading
        private OverlayAdorner adornerLoadingSynth; // 合成Loading
        private OverlayAdorner adornerLoadingMP4; // 视频合成Loading
        private OverlayAdorner adornerLoadingUpload; // 合成上传百度云Loading
        private OverlayAdorner adornerLoadingSave; // 保存本地Loading
        private OverlayAdorner adornerUserInfo; // 个人信息
        private OverlayAdorner adornerUpdateMandatory; // 升级
        private OverlayAdorner adornerLoading; // 通用Loading
        private OverlayAdorner adornerPreViewText; // 预览
        private OverlayAdorner adornerRights; // 权益
        private OverlayAdorner adornerPayRQCode; // 支付二维码
        public MainWindow()
        {
            // Must run first so that the named XAML elements used by the methods below exist.
            InitializeComponent();
            Instance = this;

            // Not awaited: it deletes the leftover file synchronously, then returns at its first
            // await, and the rest runs later, which may be before or after Loaded.
            GetControl();
            this.Loaded += MainWindow_Loaded;
        }
        /// <summary>
        /// Runs once the visual tree is in place, which the adorner layer lookup below relies on.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 对象初始化
            recordingToText = new Views.RecordingToText();
            videoToText = new Views.VideoToText();
            pictureToText = new Views.PictureToText();
            userInfoView = new UserComponent.UserInfoView();
            cutAudio = new UserComponent.CutAudio();
            preViewText = new UserComponent.PreViewText();
            loginView = new UserComponent.LoginView();
            payRQCodePopup = new UserComponent.PayRQCodePopup();
            vipView = new UserComponent.VipView();

            // Looks up the adorner layer above root; all overlays are added to and removed from
            // this one layer.
            adornerLayer = AdornerLayer.GetAdornerLayer(root);

            // 二维码支付
            adornerPayRQCode = new OverlayAdorner(root, payRQCodePopup);

            // 登录容器初始化
            adornerLogin = new OverlayAdorner(root, loginView);
            // vip容器初始化
            adornerVip = new OverlayAdorner(root, vipView);
            // 登录Loading遮罩层
            adornerLoadingLogin = new OverlayAdorner(root, new LoadingLogin());
            // 创建Loading遮罩层
            adornerLoadingSynth = new OverlayAdorner(root, new LoadingSynth());
            // 创建视频Loading遮罩层
            adornerLoadingMP4 = new OverlayAdorner(root, new LoadingMP4());
            // 创建上传Loading遮罩层
            adornerLoadingUpload = new OverlayAdorner(root, new LoadingUpload());
            // 创建保存Loading遮罩层
            adornerLoadingSave = new OverlayAdorner(root, new LoadingSave());
            // 个人信息遮罩层
            adornerUserInfo = new OverlayAdorner(root, userInfoView);
            // 升级遮罩层
            adornerUpdateMandatory = new OverlayAdorner(root, new Update_Mandatory());
            // 创建XLoading遮罩层
            adornerLoading = new OverlayAdorner(root, new UserComponent.ToolsComponent.Loading());
            // 创建文本预览
            adornerPreViewText = new OverlayAdorner(root, preViewText);
            // 创建权益
            adornerRights = new OverlayAdorner(root, new UserComponent.RightsPopup());

            // Needs recordingToText, which was created above, and marks the first menu entry as
            // checked.
            checkedMenu_1();
            // Shows either the login button or the stored user's name and avatar.
            ChangeLoginStatus();
        }
        //获取开关
        private async void GetControl()
        {
            // The old program is looked for beside the running one, where the update left it.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The leftover file sits in the application's base directory; it is deleted on every
            // start if present.
            string filePath = Path.Combine(dir, "录音鸭.old");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // Everything below runs only when the response status is the string "0".
            JObject result = await RequestApi.GrayControl(null);
            if (result["status"].ToString().Equals("0"))
            {
                // Both keys are optional; when either one is absent, the matching APP value is
                // left unchanged.
                JToken TxRecordKey = result["TxRecordKey"];
                if (TxRecordKey != null)
                {
                    APP.TxRecordKey = TxRecordKey.ToString();
                }
                JToken TxRecordID = result["TxRecordID"];
                if (TxRecordID != null)
                {
                    APP.TxRecordID = TxRecordID.ToString();
                }
                // Expected form is "version|flag", e.g. "1.4.0|1" splits into version "1.4.0" and
                // mandatory "1".
                var newversioncode = result["newversioncode"].ToString();
                string version = newversioncode.Split('|')[0];
                string mandatory = newversioncode.Split('|')[1];
                // Versions are compared part by part, so "1.3" and "1.3.0" are both above "1.2.0"
                // and the update dialog opens.
                var newVersion = new Version(version);
                // Parsed the same way as the server value; with current "1.2" and new "1.2.0" the
                // update still opens, because a missing build part ranks below 0.
                var currentVersion = new Version(APP.CurrentVersion);
                if (currentVersion < newVersion)
                {
                    // Null here means Loaded has not built the overlays yet.
                    if (adornerLayer == null)
                    {
                        // The answer came before Loaded built the overlays: show it once they exist.
                        Loaded += (s, e) => ShowUpdate_Mandatory();
                    }
                    else
                    {
                        ShowUpdate_Mandatory();
                    }
                }
                // The raw string is stored whether or not the update overlay was shown.
                UserInfo.UpdateSettingString("newversioncode", newversioncode);
            }
        }
        // 组件切换
        private void checkedMenu(object sender, RoutedEventArgs e)
        {
            // Playback from the previous page is stopped and both audio helpers are disposed
            // before any navigation, so no sound carries over to the new page.
            cutAudio.Playing(null, null);
            NAudioUtil.Instance.DisPose();
            NAudioPlayerUtil.Instance.DisPose();

            // The menu entry's DataContext is its image path, e.g. "/img/menu/3.png" becomes
            // "/img/menu/3|", then "/img/menu/3", then the id "3".
            var img = (sender as FrameworkElement).DataContext as string;
            var tab = img.Replace(".png", "|").Split('|')[0];
            // With no '/', LastIndexOf gives -1 and the whole name is taken.
            var currentmenuId = tab.Substring(tab.LastIndexOf('/') + 1);

            // Ids 1 to 4 reuse the cached pages, while 5 to 14 build a fresh page on each click,
            // so their state resets; any other id leaves the frame where it is.
            switch (currentmenuId)
            {
                case "1":
                    frame.NavigationService.Navigate(recordingToText);
                    break;
                case "2":
                    frame.NavigationService.Navigate(videoToText);
                    break;
                case "3":
                    frame.NavigationService.Navigate(pictureToText);
                    break;
                case "4":
                    frame.NavigationService.Navigate(cutAudio);
                    break;
                case "5":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.ExtractAudio());
                    break;
                case "6":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.Extract());
                    break;
                case "7":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.Splicing());
                    break;
                case "8":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.Format());
                    break;
                case "9":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.AddBgm());
                    break;
                case "10":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.Volume());
                    break;
                case "11":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.Shorten());
                    break;
                case "12":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.Copywriting());
                    break;
                case "13":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.Md5());
                    break;
                case "14":
                    frame.NavigationService.Navigate(new PeltaVio.UserComponent.ToolsComponent.Watermarkc());
                    break;
            }
        }
        // 首登默认导航
        public void checkedMenu_1()
        {
            // Checks the first menu entry so the menu matches the page, and navigates directly as
            // well.
            Menu1.IsChecked = true;
            frame.NavigationService.Navigate(recordingToText);
        }
        #region 容器方法
        /// <summary>
        /// 显示登录
        /// </summary>
        public void ShowLoginPopup(object sender, RoutedEventArgs e)
        {
            adornerLayer.Add(adornerLogin);
        }
        /// <summary>
        /// 关闭登录
        /// </summary>
        public void CloseLogin()
        {
            adornerLayer.Remove(adornerLogin);
        }
        /// <summary>
        /// 显示vip开通
        /// </summary>
        public async void ShowVipPopup(object sender, MouseButtonEventArgs e)
        {
            // Only null before Loaded; the login overlay is closed so the VIP overlay replaces it.
            if (adornerLogin != null)
            {
                adornerLayer.Remove(adornerLogin);
            }
            //先关再开
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);

            try
            {
                // A missing Market setting converts to 0 and sends nothing; a non-numeric value
                // throws and is swallowed by the empty catch, as are request failures. The VIP
                // overlay is already shown either way.
                if (Convert.ToInt32(UserInfo.GetSettingString("Market")) > 5)
                {
                    //点击开通SVIP
                    string externalip = UserInfo.GetSettingString("ExternalIp");
                    JObject eventData = new JObject();
                    eventData.Add("click_id", externalip);
                    eventData.Add("eventType", "7");
                    // Event type "7" is sent with the stored external IP as click id; the response
                    // is not read.
                    JObject result = await RequestApi.Advertisement(eventData);
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// 关闭vip开通
        /// </summary>
        public void CloseVip()
        {
            adornerLayer.Remove(adornerVip);
        }
        public void ChangeLoginStatus()
        {
            // A user counts as logged in only when "userId" is neither null nor empty; LoginOut
            // sets it to "" to log out.
            if (UserInfo.GetSettingString("userId") != null && "" != UserInfo.GetSettingString("userId"))
            {
                loginBtnShow.Visibility = Visibility.Visible;
                loginBtn.Visibility = Visibility.Collapsed;
                // With a stored local image, the user name and that image are shown; otherwise the
                // telephone and a default remote avatar are shown. The stored value must be an
                // absolute path or URI for new Uri to accept it.
                if (UserInfo.GetSettingString("localUserImage") != null && "" != UserInfo.GetSettingString("localUserImage"))
                {
                    userName.Header = UserInfo.GetSettingString("userName");
                    userImage.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri(UserInfo.GetSettingString("localUserImage"))));
                }
                else
                {
                    userName.Header = UserInfo.GetSettingString("telephone");
                    userImage.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("https://cdn.audio-tool.example/image/avatar.png")));
                }

            }
            else
            {
                // Only the buttons switch; the name and avatar keep their last values but are
                // hidden.
                loginBtnShow.Visibility = Visibility.Collapsed;
                loginBtn.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 显示登录Loading
        /// </summary>
        public void ShowLoadingLogin()
        {
            // Each Loading overlay below follows the same pattern: Show adds it and the matching
            // Close removes it, so every Show needs its Close.
            adornerLayer.Add(adornerLoadingLogin);
        }
        /// <summary>
        /// 关闭登录Loading
        /// </summary>
        public void CloseLoadingLogin()
        {
            adornerLayer.Remove(adornerLoadingLogin);
        }
        /// <summary>
        /// 显示合成Loading
        /// </summary>
        public void ShowLoadingSynth()
        {
            adornerLayer.Add(adornerLoadingSynth);
        }
        /// <summary>
        /// 关闭合成Loading
        /// </summary>
        public void CloseLoadingSynth()
        {
            adornerLayer.Remove(adornerLoadingSynth);
        }
        /// <summary>
        /// 显示视频合成Loading
        /// </summary>
        public void ShowLoadingMP4()
        {
            adornerLayer.Add(adornerLoadingMP4);
        }
        /// <summary>
        /// 关闭视频合成Loading
        /// </summary>
        public void CloseLoadingMP4()
        {
            adornerLayer.Remove(adornerLoadingMP4);
        }
        /// <summary>
        /// 显示合成上传百度云Loading
        /// </summary>
        public void ShowLoadingUpload()
        {
            adornerLayer.Add(adornerLoadingUpload);
        }
        /// <summary>
        /// 关闭合成上传百度云Loading
        /// </summary>
        public void CloseLoadingUpload()
        {
            adornerLayer.Remove(adornerLoadingUpload);
        }
        /// <summary>
        /// 显示保存本地Loading
        /// </summary>
        public void ShowLoadingSave()
        {
            adornerLayer.Add(adornerLoadingSave);
        }
        /// <summary>
        /// 关闭保存本地Loading
        /// </summary>
        public void CloseLoadingSave()
        {
            adornerLayer.Remove(adornerLoadingSave);
        }
        /// <summary>
        /// 显示通用Loading
        /// </summary>
        public void ShowLoading()
        {
            adornerLayer.Add(adornerLoading);
        }
        /// <summary>
        /// 关闭通用Loading
        /// </summary>
        public void CloseLoading()
        {
            adornerLayer.Remove(adornerLoading);
        }
        /// <summary>
        /// 显示个人信息
        /// </summary>
        public void ShowUserInfo(string menu = "")
        {
            // Menu "1" selects the first tab and refreshes the user data, "2" and "4" select their
            // tabs, and any other value, including the default "", shows the overlay on whichever
            // tab was last selected.
            adornerLayer.Add(adornerUserInfo);
            if ("1" == menu)
            {
                userInfoView.RadioButton1_Checked(null, null);
                userInfoView.FlushUserInfo();
            }
            if ("2" == menu)
            {
                userInfoView.RadioButton2_Checked(null, null);
            }
            if ("4" == menu)
            {
                userInfoView.RadioButton4_Checked(null, null);
            }
        }
        /// <summary>
        /// 关闭个人信息
        /// </summary>
        public void CloseUserInfo()
        {
            adornerLayer.Remove(adornerUserInfo);
        }
        /// <summary>
        /// 显示升级
        /// </summary>
        public void ShowUpdate_Mandatory()
        {
            adornerLayer.Add(adornerUpdateMandatory);
        }
        /// <summary>
        /// 关闭升级
        /// </summary>
        public void CloseUpdate_Mandatory()
        {
            adornerLayer.Remove(adornerUpdateMandatory);
        }
        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        public void CloseWindow()
        {
            Close();
        }
        /// <summary>
        /// 显示窗口
        /// </summary>
        public void ShowWindow()
        {
            Show();
        }
        /// <summary>
        /// 预览文本
        /// </summary>
        /// <param name="text"></param>
        public void ShowPreViewText(string text)
        {
            // The text is written into the preview view before its overlay is added.
            preViewText.text.Text = text;
            adornerLayer.Add(adornerPreViewText);
        }
        /// <summary>
        /// 关闭预览
        /// </summary>
        public void ClosePreViewText()
        {
            adornerLayer.Remove(adornerPreViewText);
        }
        /// <summary>
        /// 显示权益说明
        /// </summary>
        public void ShowRightsPopup()
        {
            adornerLayer.Add(adornerRights);
        }
        /// <summary>
        /// 关闭权益说明
        /// </summary>
        public void CloseRightsPopup()
        {
            adornerLayer.Remove(adornerRights);
        }
        /// <summary>
        /// 停止播放音频
        /// </summary>
        public void StopPlay(object sender, RoutedEventArgs e)
        {
            // Hides the stop button and disposes NAudioUtil, the same helper checkedMenu disposes
            // when switching pages.
            stopPlayButton.Visibility = Visibility.Collapsed;
            NAudioUtil.Instance.DisPose();
        }
        /// <summary>
        /// 显示停止播放按钮
        /// </summary>
        public void ShowStopPlayButton()
        {
            stopPlayButton.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 显示二维码支付
        /// </summary>
        public void ShowPayRQCodeLoadingPopup(string payWay,string status)
        {
            // payWay "0" selects the WeChat hint and any other value the Alipay hint; the spinner
            // stays on until ShowPayRQCodePopup supplies the image.
            adornerLayer.Add(adornerPayRQCode);
            if (payWay == "0")
            {
                payRQCodePopup.dscText.Text = "请使用微信扫一扫支付";
            }
            else
            {
                payRQCodePopup.dscText.Text = "请使用支付宝扫一扫支付";
            }
            payRQCodePopup.erImage.Visibility = Visibility.Collapsed;
            payRQCodePopup.qrLoading.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Does not add the overlay itself, so the image is only seen if ShowPayRQCodeLoadingPopup
        /// ran first.
        /// </summary>
        public void ShowPayRQCodePopup(System.Windows.Media.ImageSource rqCode)
        {
            payRQCodePopup.erImage.Source = rqCode;
            payRQCodePopup.erImage.Visibility = Visibility.Visible;
            payRQCodePopup.qrLoading.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 关闭二维码支付
        /// </summary>
        public void ClosePayRQCodePopup()
        {
            adornerLayer.Remove(adornerPayRQCode);
        }
        /// <summary>
        /// 订单完成
        /// </summary>
        public void vip_OrderFinish()
        {
            // Passes the finished order on to the VIP view.
            vipView.OrderFinish();
        }
        #endregion
        #region 通用方法
        /// <summary>
        /// 打开个人信息
        /// </summary>
        private void ShowUserInfo1(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("1");
        }
        private void ShowUserInfo2(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("2");
        }
        private void ShowUserInfo3(object sender, RoutedEventArgs e)
        {
            // This handler passes "4", which selects the fourth tab in ShowUserInfo.
            ShowUserInfo("4");
        }
        /// <summary>
        /// 退出登录
        /// </summary>
        public void LoginOut(object sender, RoutedEventArgs e)
        {
            // Both "userid" and "userId" are cleared; ChangeLoginStatus reads "userId", so that is
            // the key that switches the title area back to the login button.
            UserInfo.UpdateSettingString("userid", "");
            UserInfo.UpdateSettingString("userId", "");
            UserInfo.UpdateSettingString("vipendtime", "");
            UserInfo.UpdateSettingString("vipStatus", "");
            UserInfo.UpdateSettingString("svipendtime", "");
            UserInfo.UpdateSettingString("isinsvip", "");
            UserInfo.UpdateSettingString("upsvipmonths", "");
            UserInfo.UpdateSettingString("viptextnum", "");
            UserInfo.UpdateSettingString("freetextnum", "");
            UserInfo.UpdateSettingString("viptextsize", "");
            UserInfo.UpdateSettingString("freetextsize", "");
            UserInfo.UpdateSettingString("userImage", "");
            UserInfo.UpdateSettingString("userName", "");
            UserInfo.UpdateSettingString("localUserImage", "");
            // Redraws the title area with the cleared settings, so the login button appears again.
            ChangeLoginStatus();
        }
        // 程序最大化
        private void Window_Max(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        // 程序最小化
        private void Window_Min(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        // 程序还原
        private void Window_Revert(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        // 程序关闭
        private void Window_Close(object sender, RoutedEventArgs e)
        {
            // The preview mp3 in the base directory is deleted before closing; CloseWindow closes
            // without this step.
            var mp3 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
            NAudioUtil.DeletePath(mp3);
            Close();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Only one of the maximize and restore buttons is visible at a time, chosen from the
            // new window state.
            if (WindowState == WindowState.Maximized)
            {
                this.windowMax.Visibility = Visibility.Collapsed;
                this.windowRevert.Visibility = Visibility.Visible;
            }
            else
            {
                this.windowMax.Visibility = Visibility.Visible;
                this.windowRevert.Visibility = Visibility.Collapsed;
            }
        }
        //这里是官方官网
        private void GoToOfficialWebsite(object sender, RoutedEventArgs e)
        {
            try
            {
                // Asks explorer.exe to open the site's address; any failure is shown to the user
                // as the full exception text.
                Process.Start("explorer.exe", "https://www.audio-tool.example/");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }
        #endregion
    }
}
