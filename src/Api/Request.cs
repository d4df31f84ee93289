/*
 * Sends command requests to the app's backend and returns the server's reply as a JObject, with a
 * wire format chosen per endpoint. Each method wraps cmd and param through Param.requestParam,
 * serializes the result to JSON, posts it to requestUrl and parses the reply. Most methods build
 * an encryption key from the number after "c=" in the URL, so the URL shape built by RequestApi is
 * part of the key. requestSynth uses AES with a per-machine suffix kept in settings; request,
 * requestWorks and requestTimeStamp use DES; requestAdvertisement sends plain JSON.
 */
using Newtonsoft.Json.Linq;
using PeltaVio.Utils;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace PeltaVio.Api
{
    public class Request
    {
        private ICallback _callback;

        //主要是调用配音服务的接口
        public static async Task<JObject> requestSynth(string requestUrl, string cmd, JObject param){
            //请求参数
            JObject requestParamPlaintext = Param.requestParam(cmd, param);
            HttpClientHandler handler = new HttpClientHandler();
            handler.Proxy = null;
            var client = new HttpClient(handler);
            string requestParamJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(requestParamPlaintext);
            //获取请求aes加密key
            string key = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            // The AES key suffix comes from a stored machine id. The first call creates a
            // 32-character Guid in "N" form and saves it under "machineId". Later calls reuse it,
            // so the key stays the same across runs.
            string machineId = "";
            string aeskey = "";
            if(UserInfo.GetSettingString("machineId").Length>0)
            {
                machineId = UserInfo.GetSettingString("machineId");
            }
            else
            {
                machineId = Guid.NewGuid().ToString("N");
                UserInfo.UpdateSettingString("machineId", machineId);
            }
            // Takes every fourth character starting at index 0, so a 32-character id gives 8
            // characters; for an id "abcdefgh" the loop reads indices 0 and 4 and builds "ae".
            for(int i = 0; i < machineId.Length; i = i + 4)
            {
                aeskey += machineId[i];
            }
            // The AES key is WinKeyPreFix, then the command code from the URL, then the sampled
            // machine-id characters; the decrypt below must use the same string or the reply
            // cannot be read.
            string requestParamCiphertext = AesUtil.Encrypt(requestParamJsonString, Common.APP.WinKeyPreFix + key + aeskey, "");
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "application/json");

            //返回数据
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);//异步方法
            var result = response.Content.ReadAsStringAsync().Result;
            JObject envelope = JObject.Parse(result);
            // A reply whose "code" is not "200" is shown to the user from its "message" field and
            // the method returns null, so callers must check for null; a reply with no "code" goes
            // on to decryption.
            if(envelope.ContainsKey("code")&& "200"!= envelope["code"].ToString())
            {
                MessageBox.Show(envelope["message"].ToString());
                return null;
            }
            string responseCiphertext = envelope["data"].ToString();
            string responseData = AesUtil.Decrypt(responseCiphertext, Common.APP.WinKeyPreFix + key + aeskey, "");
            return JObject.Parse(responseData);
        }
        /// <summary>
        /// Sends the whole body as DES ciphertext with content type "text/html" and expects the
        /// whole response body to be DES ciphertext too, with no JSON envelope.
        /// </summary>
        public static async Task<JObject> request(string requestUrl, string cmd, JObject param)
        {
            //请求参数
            JObject requestParamPlaintext = Param.requestParam(cmd, param);
            HttpClientHandler handler = new HttpClientHandler();
            handler.Proxy = null;
            var client = new HttpClient(handler);
            string requestParamJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(requestParamPlaintext);
            // Takes the command code from the URL: for "...api.php?c=1030&v=..." the Replace gives
            // "...?|1030&v=...", element 1 of the split on '|' is "1030&v=...", and the part
            // before the first '&' is "1030". A URL without "c=" has no element 1 and throws
            // IndexOutOfRangeException.
            string key = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            // The DES key is WinPreKey, the command code and the literal "wi"; decryption below
            // uses the same string.
            string requestParamCiphertext = DesUtil.Encrypt(requestParamJsonString, Common.APP.WinPreKey + key + "wi");
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "text/html");

            //返回数据
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);//异步方法
            var responseCiphertext= response.Content.ReadAsStringAsync().Result;
            string responseData = DesUtil.Decrypt(responseCiphertext, Common.APP.WinPreKey + key + "wi");
            // The cast needs the decrypted text to be a JSON object; an array or scalar throws
            // InvalidCastException.
            JObject data = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(responseData);
            return data;
        }

        /// <summary>
        /// Uses the same DES key as request, but sends "application/json" and expects a JSON
        /// envelope whose "data" field holds the ciphertext. Its HttpClient has no handler, unlike
        /// the methods that set handler.Proxy to null.
        /// </summary>
        public static async Task<JObject> requestWorks(string requestUrl, string cmd, JObject param)
        {
            //请求参数
            JObject requestParamPlaintext = Param.requestParam(cmd, param);
            var client = new HttpClient();
            string requestParamJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(requestParamPlaintext);
            string desKey = Common.APP.WinPreKey + requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0]+"wi";
            string requestParamCiphertext = DesUtil.Encrypt(requestParamJsonString, desKey);
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "application/json");

            //返回数据
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);//异步方法
            var result = response.Content.ReadAsStringAsync().Result;
            string responseCiphertext = JObject.Parse(result)["data"].ToString();
            string responseData = DesUtil.Decrypt(responseCiphertext, desKey);
            JObject data = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(responseData);
            return data;
        }

        public static async Task<JObject> requestAdvertisement(string requestUrl, string cmd, JObject param)
        {
            //请求参数
            JObject requestParamPlaintext = Param.requestParam(cmd, param);
            // Sends the wrapped request as plain JSON and derives no key from the URL, so the URL
            // needs no "c=" part.
            var client = new HttpClient();
            string requestParamJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(requestParamPlaintext);
            var requestParam = new StringContent(requestParamJsonString, Encoding.UTF8, "application/json");

            //返回数据
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);//异步方法
            var result = response.Content.ReadAsStringAsync().Result;
            // Reading "message" throws if the reply is not JSON or lacks that field; when the
            // method does not throw, it returns null.
            string responseCiphertext = JObject.Parse(result)["message"].ToString();
            return null;
        }
        /// <summary>
        /// Same wire format and DES key as request: an encrypted "text/html" body goes out and bare
        /// DES ciphertext comes back.
        /// </summary>
        public static async Task<JObject> requestTimeStamp(string requestUrl, string cmd, JObject param)
        {
            //请求参数
            JObject requestParamPlaintext = Param.requestParam(cmd, param);
            HttpClientHandler handler = new HttpClientHandler();
            handler.Proxy = null;
            var client = new HttpClient(handler);
            string requestParamJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(requestParamPlaintext);
            string key = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            string requestParamCiphertext = DesUtil.Encrypt(requestParamJsonString, Common.APP.WinPreKey + key + "wi");
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "text/html");

            //返回数据
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);//异步方法
            var responseCiphertext = response.Content.ReadAsStringAsync().Result;
            string responseData = DesUtil.Decrypt(responseCiphertext, Common.APP.WinPreKey + key + "wi");
            JObject data = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(responseData);
            return data;
        }
    }
}
