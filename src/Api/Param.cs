/*
 * Builds the request body for a server command. It makes a "base" object of app, device, user and
 * time fields, read from stored settings on every call, and wraps it with the command name and the
 * caller's parameter object under the keys cmd, base and param.
 */
using System;
using Newtonsoft.Json.Linq;
using PeltaVio.Common;
using PeltaVio.Models;
using PeltaVio.Utils;

namespace PeltaVio.Api
{
    public class Param
    {
        public static JObject requestParam(string cmd,JObject param)
        {
            JObject baseObj = new JObject();
            baseObj.Add("ap", "wifi");
            baseObj.Add("appid", APP.AppId);
            baseObj.Add("d", UserInfo.GetSettingString("machineId"));
            baseObj.Add("deviceid", UserInfo.GetSettingString("machineId"));
            baseObj.Add("lg", "zh_hans");
            baseObj.Add("df", APP.Market);
            baseObj.Add("osid", "win");
            baseObj.Add("sid", "YOUR_SESSION_ID");
            baseObj.Add("apiVersion", "3");
            baseObj.Add("ua", "HUAWEI|PAR-AL00|PAR-AL00|8.1.0|1080*2218");
            baseObj.Add("userid", UserInfo.GetSettingString("userId"));
            baseObj.Add("sha1", "YOUR_APP_SHA1");
            baseObj.Add("sign", "YOUR_APP_SIGN");
            baseObj.Add("version", 1);
            // Unix time in seconds, as a string. Convert.ToInt64 rounds the fractional seconds to
            // the nearest whole, so 1700000000.6 becomes "1700000001".
            baseObj.Add("timestamp", Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString());
            string viptype = string.Empty;
            // Precedence: isinsvip "1" gives "1", else vipStatus "1" gives "0", else "-1"; a user
            // flagged in both settings gets "1".
            if ("1".Equals(UserInfo.GetSettingString("isinsvip")))
            {
                viptype = "1";
            }
            else if ("1".Equals(UserInfo.GetSettingString("vipStatus")))
            {
                viptype = "0";
            }
            else
            {
                viptype = "-1";
            }
            baseObj.Add("viptype", viptype);

            JObject obj = new JObject();
            obj.Add("cmd", cmd);
            obj.Add("base", baseObj);
            obj.Add("param", param);

            return obj;
        }
    }
}
