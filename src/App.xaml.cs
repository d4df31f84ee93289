/*
 * Runs the WPF application's startup work: it deletes a leftover audio file, resolves a machine
 * identifier, a market code and the external IP, then enforces a single running instance. In
 * OnStartup these steps run in order before base.OnStartup raises the Startup event. So the mutex
 * check in App_Startup comes after them, and a second instance still performs them before it
 * exits. The results go into the shared APP static properties and the UserInfo settings store.
 * Unhandled dispatcher exceptions are logged and swallowed, so the UI keeps running.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PeltaVio.Common;
using PeltaVio.Utils;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;

namespace PeltaVio
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        //互斥体
        private Mutex mutex;

        /// <summary>
        /// Win32 imports used only to bring an already running instance's main window to the front.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Startup is raised from base.OnStartup, so App_Startup runs after the other OnStartup
        /// steps.
        /// </summary>
        public App()
        {
            // 订阅启动事件
            Startup += App_Startup;
        }

        /// <summary>
        /// 启动时
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            //创建互斥体
            mutex = new Mutex(true, "lyy", out bool bRet);
            // bRet is false when another process already owns the named mutex. The mutex stays
            // referenced in the field for as long as this instance runs.
            if (!bRet)
            { //运行实例：把已运行的那个窗口带到前面
                System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
                // Finds another process with the same process name. It skips this process by Id,
                // so a renamed executable is not detected here.
                System.Diagnostics.Process running = System.Diagnostics.Process.GetProcessesByName(current.ProcessName).FirstOrDefault(p => p.Id != current.Id);
                // A process without a main window handle cannot be focused, so the process just
                // exits.
                if (running != null && running.MainWindowHandle != IntPtr.Zero)
                {
                    // ShowWindow is called only when the window is minimized, before it is brought
                    // to the foreground.
                    if (IsIconic(running.MainWindowHandle))
                    {
                        ShowWindow(running.MainWindowHandle, 9);
                    }
                    SetForegroundWindow(running.MainWindowHandle);
                }
                // 如果程序已经运行，直接退出
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 程序一运行这个方法就会执行
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before the machine id, market and IP are resolved. None of these steps depends
            // on another's result.
            DeletePath();
            //获取机器码
            GetMachineId();
            //获取市场
            Market();
            //获取外网IP
            GetIpAddress();
            base.OnStartup(e);

            //捕获异常
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        /// <summary>
        /// 程序启动时清空试听文件
        /// </summary>
        private void DeletePath()
        {
            //删除试听文件
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
            // Any failure, such as the file being locked, is ignored so startup continues.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 获取机器码
        /// </summary>
        private async void GetMachineId()
        {
            // A stored id is reused, so the value stays stable across runs once saved.
            string storedMachineId = UserInfo.GetSettingString("machineId");
            if (storedMachineId != null && storedMachineId != "")
            {
                APP.MachineId = UserInfo.GetSettingString("machineId");
            }
            else
            {
                try
                {
                    // The hardware-derived string gets a fixed suffix and is hashed with MD5.
                    string mid = MachineIdUtil.getMNum() + "peiyinyu";
                    byte[] inputBytes = Encoding.UTF8.GetBytes(mid);

                    System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
                    byte[] hashBytes = md5.ComputeHash(inputBytes);

                    StringBuilder builder = new StringBuilder();
                    // Each of the 16 hash bytes becomes two lowercase hex digits, for example 0x0A
                    // becomes "0a", giving a 32-character id.
                    for (int i = 0; i < hashBytes.Length; i++)
                    {
                        builder.Append(hashBytes[i].ToString("x2"));
                    }
                    mid = builder.ToString();
                    APP.MachineId = mid;
                    UserInfo.UpdateSettingString("machineId", mid);
                }
                catch
                {
                    // If reading or hashing fails, a random GUID in "N" format is used instead. It
                    // is also 32 lowercase hex digits, so both paths give ids of the same shape.
                    string uuidN = Guid.NewGuid().ToString("N");
                    APP.MachineId = uuidN;
                    UserInfo.UpdateSettingString("machineId", uuidN);
                }
            }
        }

        /// <summary>
        /// 异常捕获
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Marking the exception handled stops WPF from closing the application after it is
                // logged.
                e.Handled = true;
                if (e.Exception.InnerException == null)
                {
                    Log.log("（1）发生了一个错误！请联系客服！" + Environment.NewLine +
                                        "（2）错误源：" + e.Exception.Source + Environment.NewLine +
                                        "（3）详细信息：" + e.Exception.Message + Environment.NewLine +
                                        "（4）报错区域：" + e.Exception.StackTrace);
                }
                else
                {
                    // When there is an inner exception, its source, message and stack trace are
                    // logged next to the outer message.
                    Log.log("（1）发生了一个错误！请联系开发人员！" + Environment.NewLine +
                                        "（2）错误源：" + e.Exception.InnerException.Source + Environment.NewLine +
                                        "（3）错误信息：" + e.Exception.Message + Environment.NewLine +
                                        "（4）详细信息：" + e.Exception.InnerException.Message + Environment.NewLine +
                                        "（5）报错区域：" + e.Exception.InnerException.StackTrace);
                }
            }
            catch (Exception)
            {
                // Reached only if building or writing the detailed log entry throws.
                Log.log("程序发生致命错误，将终止，请联系运营商！");
            }
        }

        /// <summary>
        /// 获取终端IP
        /// </summary>
        private async void GetIpAddress()
        {
            try
            {
                // The method has no await, so this download blocks the calling thread until it
                // finishes or fails. A failure leaves the stored ExternalIp unchanged.
                string externalip = new WebClient().DownloadString("http://api.ipify.org");
                UserInfo.UpdateSettingString("ExternalIp", externalip);
            }
            catch (Exception) {}
        }


        /// <summary>
        /// 获取市场
        /// </summary>
        private async void Market()
        {
            try
            {
                // A data.json beside the executable takes priority over the saved setting. Its
                // value is also saved so later runs without the file can reuse it.
                string dataPath = AppDomain.CurrentDomain.BaseDirectory + "data.json";
                if (File.Exists(dataPath))
                {
                    string jsonString = File.ReadAllText(dataPath);
                    JObject jsonObject = JsonConvert.DeserializeObject<JObject>(jsonString);
                    // The raw code is stored as is, before it is mapped to a name.
                    string market = (string)jsonObject["market"];
                    UserInfo.UpdateSettingString("Market", market);
                    // 根据配置文件中的值设置相应的属性
                    if ("0" == market) { APP.Market = "win"; }
                    else if ("1" == market) { APP.Market = "win360"; }
                    else if ("2" == market) { APP.Market = "winHuaWei"; }
                    else if ("3" == market) { APP.Market = "winLenovo"; }
                    else if ("4" == market) { APP.Market = "winJinShan"; }
                    else if ("5" == market) { APP.Market = "winOthers"; }
                    else if ("6" == market) { APP.Market = "winBaiDu"; }
                    else if ("7" == market) { APP.Market = "winSouGou"; }
                }
                else
                {
                    //读配置文件
                    string market = UserInfo.GetSettingString("Market");
                    // Without data.json, the market saved by an earlier run is used. Codes outside
                    // "0" to "7" leave APP.Market unchanged.
                    if ("" != market && market != null)
                    {
                        // Example: a saved code "3" sets APP.Market to "winLenovo".
                        if ("0" == market) { APP.Market = "win"; }
                        else if ("1" == market) { APP.Market = "win360"; }
                        else if ("2" == market) { APP.Market = "winHuaWei"; }
                        else if ("3" == market) { APP.Market = "winLenovo"; }
                        else if ("4" == market) { APP.Market = "winJinShan"; }
                        else if ("5" == market) { APP.Market = "winOthers"; }
                        else if ("6" == market) { APP.Market = "winBaiDu"; }
                        else if ("7" == market) { APP.Market = "winSouGou"; }
                    }
                }
            }
            catch (Exception e)
            {
                // Parse or read errors are shown to the user, and then the saved setting is used
                // instead.
                MessageBox.Show(e.Message);

                //读配置文件
                string market = UserInfo.GetSettingString("Market");
                if ("" != market && market != null)
                {
                    if ("0" == market) { APP.Market = "win"; }
                    else if ("1" == market) { APP.Market = "win360"; }
                    else if ("2" == market) { APP.Market = "winHuaWei"; }
                    else if ("3" == market) { APP.Market = "winLenovo"; }
                    else if ("4" == market) { APP.Market = "winJinShan"; }
                    else if ("5" == market) { APP.Market = "winOthers"; }
                    else if ("6" == market) { APP.Market = "winBaiDu"; }
                    else if ("7" == market) { APP.Market = "winSouGou"; }
                }
            }
        }
    }
}
