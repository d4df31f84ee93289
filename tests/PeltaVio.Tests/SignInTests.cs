using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using PeltaVio.Utils;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace PeltaVio.Tests
{
    [Collection("server")]
    public class SignInTests
    {
        [Fact]
        public async Task PhoneSignInGivesAnUnpaidUser()
        {
            JObject sent = await RequestApi.sendAuthCode(new JObject { { "telephone", "13800000001" } });
            string code = ServerFixture.Server.SentCode("13800000001");
            // The code is read only from the server's record, so the reply must not echo it back.
            Assert.Null(sent["authcode"]);
            Assert.Matches("^[0-9]{4}$", code);
            // Picks a four-digit code that surely differs from the real one: "0001" when the real
            // code is "0000", otherwise "0000".
            JObject wrongCode = ServerFixture.PhoneLogin("13800000001", code == "0000" ? "0001" : "0000");
            Assert.NotEqual("0", (await RequestApi.thirdPartyLogin(wrongCode))["status"].ToString());
            Assert.Equal("0", (await RequestApi.thirdPartyLogin(ServerFixture.PhoneLogin("13800000001", code)))["status"].ToString());
            // Reusing the accepted code must fail, so a code signs in only once; SignIn below asks
            // for a fresh code.
            Assert.NotEqual("0", (await RequestApi.thirdPartyLogin(ServerFixture.PhoneLogin("13800000001", code)))["status"].ToString());

            string userId = await ServerFixture.SignIn("13800000001");

            // The reply must name the user that SignIn stored, and vipStatus "0" marks the new
            // account as unpaid.
            JObject info = await RequestApi.getPaymentInfo(null);
            Assert.Equal("0", info["status"].ToString());
            Assert.Equal(userId, info["userid"].ToString());
            Assert.Equal("0", info["vipStatus"].ToString());
        }

        [Fact]
        public async Task SignInWithoutAccountIsRefusedWithAReason()
        {
            JObject param = new JObject { { "authtype", "SMS" }, { "telephone", "13800000002" } };

            JObject result = await RequestApi.thirdPartyLogin(param);

            Assert.NotEqual("0", result["status"].ToString());
            // A request with no code and no account fields must be refused with a reason in
            // descinfo.
            Assert.NotEqual("", result["descinfo"].ToString());
        }

        [Fact]
        public void SettingsAreKeptEncrypted()
        {
            UserInfo.UpdateSettingString("telephone", "13912345678");

            Assert.Equal("13912345678", UserInfo.GetSettingString("telephone"));
            string file = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            // The value reads back, but the config file on disk must not hold it as plain text; a
            // key that was never stored reads as an empty string.
            Assert.DoesNotContain("13912345678", File.ReadAllText(file));
            Assert.Equal("", UserInfo.GetSettingString("neverStoredSetting"));
        }

        [Fact]
        public void RequestsCarryTheStoredUserAndVipType()
        {
            UserInfo.UpdateSettingString("userId", "10042");
            UserInfo.UpdateSettingString("isinsvip", "1");
            UserInfo.UpdateSettingString("vipStatus", "1");
            // Traced: isinsvip "1" with vipStatus "1" gives "1"; clearing isinsvip gives "0"; then
            // vipStatus "0" gives "-1".
            Assert.Equal("1", Param.requestParam("GetBills", null)["base"]["viptype"].ToString());

            UserInfo.UpdateSettingString("isinsvip", "");
            Assert.Equal("0", Param.requestParam("GetBills", null)["base"]["viptype"].ToString());

            UserInfo.UpdateSettingString("vipStatus", "0");
            JObject request = Param.requestParam("GetBills", null);
            Assert.Equal("-1", request["base"]["viptype"].ToString());
            Assert.Equal("10042", request["base"]["userid"].ToString());
        }
    }
}
