using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using System;
using System.Threading.Tasks;
using Xunit;

namespace PeltaVio.Tests
{
    [Collection("server")]
    public class ServiceTests
    {
        [Fact]
        public async Task UpdateSwitchOffersNoNewerVersion()
        {
            JObject result = await RequestApi.GrayControl(null);

            Assert.Equal("0", result["status"].ToString());
            // The version code must hold exactly two '|'-separated parts, and only the first part
            // is compared as a version.
            string[] code = result["newversioncode"].ToString().Split('|');
            Assert.Equal(2, code.Length);
            // The test passes when the offered version is at or below 1.2.0: "1.2.0|x" passes, but
            // "1.3.0|x" fails.
            Assert.False(new Version("1.2.0") < new Version(code[0]));
        }

        [Fact]
        public async Task WatermarkLinkIsResolvedFromPastedText()
        {
            JObject found = await RequestApi.videoParse(new JObject { { "url", "看看这个 https://v.example.com/s/Ab12 复制打开" } });
            JObject missing = await RequestApi.videoParse(new JObject { { "url", "没有链接的文字" } });

            Assert.Equal(200, (int)found["code"]);
            Assert.Equal("https://v.example.com/s/Ab12", found["data"]["url"].ToString());
            Assert.NotEqual(200, (int)missing["code"]);
        }
    }
}
