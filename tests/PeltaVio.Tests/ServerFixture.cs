using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.Backend;
using PeltaVio.Common;
using PeltaVio.Utils;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

// UserInfo writes the test host's config file, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeltaVio.Tests
{
    /// <summary>The server stand-in on a free 127.0.0.1 port, with the program pointed at it.</summary>
    public class ServerFixture : IDisposable
    {
        public static BackendServer Server { get; private set; }

        public ServerFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://127.0.0.1:" + port;
            Server = new BackendServer(address + "/");
            Server.Start();
            APP.BaseUrl_data = address;
            APP.BaseUrl_mainData = address;
            APP.BaseUrl_advertisement = address + "/bizad/ad/winpyeEvent";
        }

        /// <summary>Signs in by phone as LoginView does, with the code sent to the phone, and stores the user as the program does.</summary>
        public static async Task<string> SignIn(string phone)
        {
            await RequestApi.sendAuthCode(new JObject { { "telephone", phone } });
            JObject result = await RequestApi.thirdPartyLogin(PhoneLogin(phone, Server.SentCode(phone)));
            UserInfo.UpdateSettingString("userId", result["userid"].ToString());
            UserInfo.UpdateSettingString("userid", result["userid"].ToString());
            return result["userid"].ToString();
        }

        /// <summary>The sign-in parameters LoginView.clickMobileLogin sends.</summary>
        public static JObject PhoneLogin(string phone, string code)
        {
            JObject param = new JObject();
            param.Add("name", phone);
            param.Add("authname", phone + "winlyy");
            param.Add("sex", 0);
            param.Add("authtype", "SMS");
            param.Add("telephone", phone);
            param.Add("authpassword", phone + "winlyy");
            param.Add("authunionid", phone);
            param.Add("authcode", code);
            return param;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
