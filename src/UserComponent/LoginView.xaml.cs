/*
 * Sign-in view with two routes that end in the same account refresh. A hosted browser shows a
 * QR-code authorization page. When a later page load carries a code query parameter, that code is
 * exchanged for a token and a user name, which are passed to a third-party login. The SMS route
 * sends a verification code, blocks resending during a countdown, and then signs in with the phone
 * number and code. On success both routes store the session through UserInfo, fetch the VIP
 * details and tell the main window to switch to the signed-in state, showing its loading view in
 * the meantime.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.Common;
using PeltaVio.Utils;

namespace PeltaVio.UserComponent
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : UserControl
    {

        /// <summary>
        /// Looked up once among the open windows when this control is created, so a MainWindow must
        /// already be open by then. Every handler below relies on it.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public LoginView()
        {
            InitializeComponent();
            this.Loaded += LoginView_Loaded;
            webBrowser.Navigated += (s, e) =>
            {
                Login.SuppressScriptErrors(webBrowser, true);
            };
            // Runs after every page load. Only a load whose URL carries a non-empty code parameter
            // starts sign-in. For example, a redirect ending "?code=abc&state=123456" yields
            // "abc", while the QR page itself yields an empty string and is ignored.
            webBrowser.LoadCompleted += async (sender, args) =>
            {
                String url = this.webBrowser.Source.ToString();
                string wxCode = PyeTools.GetQueryString("code", url);
                if (wxCode != string.Empty)
                {
                    // The login view is hidden and the loading view shown before any network call.
                    // Each early return below hides the loading view again.
                    _mainWindow.CloseLogin();
                    _mainWindow.ShowLoadingLogin();
                    //step 1. 获取openid和accessToken
                    JObject wxInfo = await Login.GetOpenid(wxCode);
                    JToken accessToken = wxInfo["access_token"];
                    // A response without access_token means the code exchange failed, so sign-in
                    // stops here.
                    if (accessToken == null)
                    {
                        System.Windows.MessageBox.Show("登录失败，请联系客服或稍后重试", "");
                        _mainWindow.CloseLoadingLogin();
                        return;
                    }
                    // The openid and token only serve to fetch the auth name, and that name is the
                    // sole input to ThirdLogin.
                    String authName = await Login.getUserName(wxInfo["openid"].ToString(), wxInfo["access_token"].ToString());
                    //step 2. 请求第三方登录
                    JObject result = await Login.ThirdLogin(authName);
                    // A status of "0" means success. Any other value shows the server's descinfo
                    // text and stops.
                    if (result["status"].ToString() != "0")
                    {
                        _mainWindow.CloseLoadingLogin();
                        System.Windows.MessageBox.Show(result["descinfo"].ToString());
                        return;
                    }
                    // The user id is kept in memory on APP and, with the session id, written
                    // encrypted to the config file.
                    APP.UserId = result["userid"].ToString();
                    String status = result["status"].ToString();
                    // step 3. 缓存用户信息
                    UserInfo.UpdateSettingString("sid", result["sid"].ToString());
                    UserInfo.UpdateSettingString("userId", result["userid"].ToString());
                    if ("0" != status)
                    {
                        return;
                    }
                    //step 4. 获取用户信息
                    JObject resultInfo = await Login.GetUserInfo();
                    String statusInfo = resultInfo["status"].ToString();
                    if (statusInfo.Equals("0"))
                    {
                        UserInfo.UpdateSettingString("userid", resultInfo["userid"].ToString());
                        UserInfo.UpdateSettingString("vipendtime", resultInfo["vipendtime"].ToString());
                        UserInfo.UpdateSettingString("vipStatus", resultInfo["vipStatus"].ToString());
                        UserInfo.UpdateSettingString("svipendtime", resultInfo["svipendtime"].ToString());
                        UserInfo.UpdateSettingString("isinsvip", resultInfo["isinsvip"].ToString());
                        _mainWindow.ChangeLoginStatus();
                    }
                    _mainWindow.CloseLoadingLogin();
                }
            };
        }

        private void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            // The redirect named in this authorization URL is the page whose code parameter the
            // LoadCompleted handler reads.
            String url = "https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_APP_ID&redirect_uri=http%3A%2F%2Frecording.example&response_type=code&scope=snsapi_login&state=123456#wechat_redirect";
            webBrowser.Navigate(url);
        }

        private async void clickGetCode(object sender, MouseButtonEventArgs e)
        {
            // Only the trimmed length is checked, so any 11 characters pass.
            if (phoneNumber.Text.Trim().Length == 11)
            {
                string phone = phoneNumber.Text.Trim();
                // The request runs on its own thread so the countdown starts at once. A failure is
                // shown through Dispatcher.Invoke, which puts the message box back on the UI
                // thread.
                System.Threading.Thread thread = new System.Threading.Thread(async () =>
                {
                    try
                    {
                        JObject param = new JObject();
                        param.Add("telephone", phone);
                        await RequestApi.sendAuthCode(param);
                    }
                    catch (Exception)
                    {
                        Dispatcher.Invoke(() => System.Windows.MessageBox.Show("验证码发送失败，请稍后重试", ""));
                    }
                });
                thread.Start();
                int Verification_Code = 60;
                // The sender must be the clicked TextBlock; its text is saved so it can be
                // restored after the countdown.
                TextBlock tb = sender as TextBlock;
                string text = tb.Text.ToString();
                tb.IsEnabled = false;
                // Counts from 59 down to 0, one step per second, so the button stays disabled for
                // about 60 seconds with labels ending "(59s)" through "(0s)".
                for (int i = Verification_Code - 1; i >= 0; i--)
                {
                    tb.Text = "重新获取(" + i + "s)";
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                tb.IsEnabled = true;
                tb.Text = text;
            }
            else
            {
                System.Windows.MessageBox.Show("请输入正确的手机号", "");
            }
        }

        private async void clickMobileLogin(object sender, RoutedEventArgs e)
        {
            // Both checks run before the login view is hidden, so a bad entry leaves the user on
            // the form.
            if (!(phoneNumber.Text.Trim().Length == 11))
            {
                System.Windows.MessageBox.Show("请输入正确的手机号");
                return;
            }
            // The server checks the code; it is sent with the sign-in below.
            if (!(captcha.Text.Trim().Length == 4))
            {
                System.Windows.MessageBox.Show("请输入正确的验证码");
                return;
            }
            _mainWindow.CloseLogin();
            _mainWindow.ShowLoadingLogin();
            JObject param = new JObject();
            string phoneNumberStr = phoneNumber.Text.Trim();
            param.Add("name", phoneNumberStr);
            // The auth name and password are both the phone number plus a fixed suffix. For
            // example, 12345678901 gives 12345678901winlyy, and the number alone is sent as the
            // union id.
            param.Add("authname", phoneNumberStr + "winlyy");
            param.Add("sex", 0);
            param.Add("authtype", "SMS");
            param.Add("telephone", phoneNumberStr);
            param.Add("authpassword", phoneNumberStr + "winlyy");
            param.Add("authunionid", phoneNumberStr);
            param.Add("authcode", captcha.Text.Trim());
            JObject resultDatas = await RequestApi.thirdPartyLogin(param);
            // Any status other than "0" shows the server's descinfo text and stops with the
            // loading view hidden.
            if (resultDatas["status"].ToString() != "0")
            {
                _mainWindow.CloseLoadingLogin();
                System.Windows.MessageBox.Show(resultDatas["descinfo"].ToString());
                return;
            }
            APP.UserId = resultDatas["userid"].ToString();
            // Stores the session id, the telephone from the response, a default avatar image
            // address and the user id.
            UserInfo.UpdateSettingString("sid", resultDatas["sid"].ToString());
            UserInfo.UpdateSettingString("telephone", resultDatas["telephone"].ToString());
            UserInfo.UpdateSettingString("userImage", "https://static.example/dyapp/image/touxiang2.png");
            UserInfo.UpdateSettingString("userId", resultDatas["userid"].ToString());
            String status = resultDatas["status"].ToString();
            if (status.Equals("0"))
            {
                // Overwrites the stored telephone with the number as typed.
                UserInfo.UpdateSettingString("telephone", phoneNumberStr);
                //step 4. 获取用户信息
                JObject resultInfo = await Login.GetUserInfo();
                string Status = resultInfo["status"].ToString();
                if (Status.Equals("0"))
                {
                    UserInfo.UpdateSettingString("userid", resultInfo["userid"].ToString());
                    UserInfo.UpdateSettingString("vipendtime", resultInfo["vipendtime"].ToString());
                    UserInfo.UpdateSettingString("vipStatus", resultInfo["vipStatus"].ToString());
                    UserInfo.UpdateSettingString("svipendtime", resultInfo["svipendtime"].ToString());
                    UserInfo.UpdateSettingString("isinsvip", resultInfo["isinsvip"].ToString());
                    _mainWindow.ChangeLoginStatus();
                }
                _mainWindow.CloseLoadingLogin();
            }
            else
            {
                _mainWindow.CloseLoadingLogin();
                System.Windows.MessageBox.Show("登录失败，请联系客服或稍后重试", "");
                return;
            }
        }

        /// <summary>
        /// Leaves the view through the main window without signing in.
        /// </summary>
        private void CloseLogin(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseLogin();
        }
    }
}
