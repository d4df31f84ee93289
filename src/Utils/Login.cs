/*
 * Implements the WeChat web login flow plus a browser tweak. GetOpenid exchanges an authorization
 * code for a token response, and getUserName fetches the user profile JSON with its access_token
 * and openid. ThirdLogin stores the profile's name and avatar in settings and sends the profile to
 * the app's third-party login API. GetUserInfo fetches payment info through RequestApi, and
 * SuppressScriptErrors silences script error dialogs in a WPF WebBrowser.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using System.Reflection;

namespace PeltaVio.Utils
{
    class Login
    {
        private const string appid = "YOUR_WECHAT_APPID";
        private const string secret = "YOUR_WECHAT_APP_SECRET";

        public static async Task<JObject> GetOpenid(string code)
        {
            HttpClient client = new HttpClient();
            // The code is appended unescaped. Whatever JSON the endpoint returns is parsed and
            // returned without checks.
            string url = "https://api.weixin.qq.com/sns/oauth2/access_token?appid=" + appid + "&secret=" + secret + "&code=" + code + "&grant_type=authorization_code";
            HttpResponseMessage response = await client.GetAsync(url);
            string result = response.Content.ReadAsStringAsync().Result;
            JObject resultDatas = JObject.Parse(result);
            return resultDatas;
        }

        public static async Task<string> getUserName(string openid, string access_token)
        {
            HttpClient client = new HttpClient();
            string url = "https://api.weixin.qq.com/sns/userinfo?access_token=" + access_token + "&openid=" + openid;
            HttpResponseMessage response = await client.GetAsync(url);
            // Returns the raw JSON text, which ThirdLogin parses.
            return response.Content.ReadAsStringAsync().Result;
        }

        public static async Task<JObject> ThirdLogin(string result)
        {
            // Expects the profile fields used below. A missing field makes the indexer return null
            // and its ToString call throw.
            JObject resultDatas = JObject.Parse(result);

            UserInfo.UpdateSettingString("userName", resultDatas["nickname"].ToString());
            UserInfo.UpdateSettingString("userImage", resultDatas["headimgurl"].ToString());
            // localUserImage also starts out as the remote avatar URL.
            UserInfo.UpdateSettingString("localUserImage", resultDatas["headimgurl"].ToString());

            JObject param = new JObject();
            param.Add("name", resultDatas["nickname"].ToString());
            param.Add("photo", resultDatas["headimgurl"].ToString());
            param.Add("sex", resultDatas["sex"].ToString());
            param.Add("authtype", "weixin");
            param.Add("city", resultDatas["city"].ToString());
            param.Add("province", resultDatas["province"].ToString());
            param.Add("authunionid", resultDatas["unionid"].ToString());
            param.Add("area", resultDatas["country"].ToString());
            // The unionid is sent both as the auth id and as the auth password.
            param.Add("authpassword", resultDatas["unionid"].ToString());
            param.Add("authname", resultDatas["nickname"].ToString());
            JObject resultJson = await RequestApi.thirdPartyLogin(param);
            return resultJson;
        }

        public static async Task<JObject> GetUserInfo()
        {
            JObject resultDatas = await RequestApi.getPaymentInfo(null);
            return resultDatas;
        }

        static MainWindow mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

       

        public static void SuppressScriptErrors(WebBrowser wb, bool Hide)
        {
            // The WPF WebBrowser keeps its COM browser in this private field. Setting that
            // object's Silent property to Hide turns script error dialogs off or on.
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            Object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            // The COM object is null until the browser control has been created, so calling this
            // too early does nothing.
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }
    }
 }
