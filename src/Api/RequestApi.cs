/*
 * Builds endpoint URLs for named server commands and passes each one to the Request method whose
 * wire format that endpoint expects. Most URLs join a base address, a path, a numeric command code
 * after "c=", then the version, timestamp, a fixed "a=winlyy" and the machine id. Request builds
 * its encryption key from the "c=" value, so changing a code here changes the key as well as the
 * endpoint. Each method returns the Request task directly, so any exception or null result reaches
 * the caller unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace PeltaVio.Api
{
    public class RequestApi
    {
        public static Task<JObject> uploadFileToOss(JObject param)
        {
            // There is no '?' here and the code sits in the path, but Request only looks for the
            // text between "c=" and the next '&', here "1003". The reply goes through
            // requestSynth, so a non-"200" code gives null after a message box.
            string requestUrl = Common.APP.BaseUrl_mainData + "/wintts/tts/rtt/c=1003&v="+Common.APP.Version+"&t="+ Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "uploadFileToOss", param);
        }

        public static Task<JObject> getBills(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1030&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            // Goes through request, so the caller gets the decrypted JSON object and the DES key
            // uses code 1030.
            return Request.request(requestUrl, "GetBills", param);
        }

        public static Task<JObject> SendInvoice(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1138&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "SendInvoice", param);
        }

        public static Task<JObject> sendAuthCode(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1057&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "SendAuthCode", param);
        }

        public static Task<JObject> thirdPartyLogin(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1009&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "ThirdPartyLogin", param);
        }

        public static Task<JObject> getPaymentInfo(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1042&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetPaymentInfo", param);
        }

        public static Task<JObject> getWXPayBarcode(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1084&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            // The cmd sent, "WXPayWin", differs from the method name; the server sees only cmd and
            // the URL.
            return Request.request(requestUrl, "WXPayWin", param);
        }

        public static Task<JObject> aliPayQRcode(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1088&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "AliPayQRcode", param);
        }

        public static Task<JObject> queryProductInfo(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1041&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "QueryProductInfo", param);
        }
        public static Task<JObject> getCouponInfo(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1070&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "CouponInfo", param);
        }
        public static Task<JObject> VideoParse(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1078&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "VideoParse", param);
        }

        public static Task<JObject> GrayControl(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1017&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GrayControl", param);
        }

        public static Task<JObject> Advertisement(JObject param)
        {
            // Uses the advertisement base address as it is, with no command code or query;
            // requestAdvertisement completes with null whenever it does not throw, so callers get
            // no data back.
            string requestUrl = Common.APP.BaseUrl_advertisement;
            return Request.requestAdvertisement(requestUrl, "Advertisement", param);
        }

        public static Task<JObject> GetTimestamp(JObject param)
        {
            // Uses the "/api/" path instead of "/rtt/" and goes through requestTimeStamp, which
            // uses the same DES format as request.
            string requestUrl = Common.APP.BaseUrl_data + "/api/api.php?c=1114&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.requestTimeStamp(requestUrl, "GetTimestamp", param);
        }

        public static Task<JObject> SmallTools(JObject param)
        {
            // The version here and in Md5modify is the fixed "v=2.2", not Common.APP.Version; the
            // key comes from code 1005 through requestSynth.
            string requestUrl = Common.APP.BaseUrl_mainData + "/wintts/tts/api/c=1005&v=2.2&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "smallTools", param);
        }
        public static Task<JObject> Md5modify(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_mainData + "/wintts/tts/api/c=1010&v=2.2&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "md5modify", param);
        }

        public static Task<JObject> videoParse(JObject param)
        {
            // Builds the same URL and cmd as VideoParse, so both methods send the same request.
            string requestUrl = Common.APP.BaseUrl_data + "/rtt/api.php?c=1078&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winlyy&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "VideoParse", param);
        }
    }
}
