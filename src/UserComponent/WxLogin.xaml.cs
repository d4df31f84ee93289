/*
 * Opens an embedded browser on the WeChat QR login page and checks each finished page load for a
 * "code" query parameter. Once a code is found, the window closes and the code goes to
 * Login.GetOpenid.
 */
using System;
using System.Windows;
using PeltaVio.Utils;

namespace PeltaVio.UserComponent
{
    public partial class WxLogin : Window
    {
        public WxLogin()
        {
            InitializeComponent();
            string loginUrl = "https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WECHAT_APP_ID&redirect_uri=http%3a%2f%2fwww.dubbing-site.example&response_type=code&scope=snsapi_login&state=123456#wechat_redirect";
            webBrowser.Navigate(new Uri(loginUrl));
            webBrowser.Navigated += (s, e) =>
            {
                // Script error suppression is applied again after every navigation.
                Login.SuppressScriptErrors(webBrowser, true);
            };
            webBrowser.LoadCompleted += (sender, args) =>
            {
                string currentUrl = webBrowser.Source.ToString();
                string code = PyeTools.GetQueryString("code", currentUrl);
                // Close runs before GetOpenid, so the code is handled after the window has closed.
                if (code != string.Empty)
                {
                    Close();
                    Login.GetOpenid(code);
                }
            };
        }
    }
}
