/*
 * Holds app-wide constants and static state: fixed identifiers sent with requests, user profile
 * values copied from stored settings, and server base URLs, several of which an appSettings entry
 * can override.
 */
using NAudio.Wave;
using PeltaVio.Utils;
using System;
using System.Configuration;
using Image = System.Windows.Controls.Image;

namespace PeltaVio.Common
{
    public class APP
    {
        public const string AppName = "录音鸭";
        public const string WebSite = "https://www.voice-tool.example/";
        public const string CurrentVersion = "1.2.0";
        public const string AppId = "winlyy";
        public const string WinKeyPreFix = "winp";
        public static string TxRecordKey = "YOUR_TENCENT_SECRET_KEY";
        public static string TxRecordID = "YOUR_TENCENT_SECRET_ID";

        /// <summary>
        /// Each static initializer runs once, when the class is first used, so these fields keep
        /// the setting values of that moment until code reassigns them.
        /// </summary>
        public static string MachineId = UserInfo.GetSettingString("machineId");
        public static string Df = "win";
        public static string Market = "win";
        public static string UserId = UserInfo.GetSettingString("userid");
        public static string UserName = UserInfo.GetSettingString("userName");
        public static string UserImage = UserInfo.GetSettingString("userImage");
        public static string SId = UserInfo.GetSettingString("sid");
        public static string Telephone = UserInfo.GetSettingString("telephone");
        public static string VipStatus = UserInfo.GetSettingString("vipStatus");
        public static string SvipStatus = UserInfo.GetSettingString("isinsvip");
        public static string VipEndTime = UserInfo.GetSettingString("vipendtime");
        public static string SvipEndTime = UserInfo.GetSettingString("svipendtime");
        public static string Version = "3.0";
        /// <summary>
        /// Milliseconds since the Unix epoch, fixed at class initialization, whereas Param computes
        /// a fresh timestamp in seconds on each request.
        /// </summary>
        public static string TimeStamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        public const string WinPreKey = "my";

        /// <summary>
        /// Instance fields, not static, so each APP object carries its own player and reader.
        /// </summary>
        public IWavePlayer _device;//音频
        public MediaFoundationReader _reader;//读取器

        public static string BaseUrl_data_ = "http://wibiz.voicebiz.example";
        /// <summary>
        /// AppSettings returns null for a missing key, so the ?? fallback URL applies unless the
        /// config file defines one.
        /// </summary>
        public static string BaseUrl_data = ConfigurationManager.AppSettings["BaseUrl_data"] ?? "https://wxapp.studio-tech.example";
        public static string BaseUrl_mainData = ConfigurationManager.AppSettings["BaseUrl_mainData"] ?? "http://windows.voicebiz.example";
        public static string Share_mainData = "https://sslwxbd.dubshare.example/share/share";
        public static string BaseUrl_advertisement = ConfigurationManager.AppSettings["BaseUrl_advertisement"] ?? "https://sslwxbd.dubshare.example/bizad/ad/winpyeEvent";
    }
}
