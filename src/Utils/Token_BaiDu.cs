/*
 * Requests an OAuth access token with the client-credentials grant, passing the credentials in the
 * query string. Returns the token string from the JSON reply, or writes the status code to the
 * console and returns null when the request is not successful.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace PeltaVio.Utils
{
    public class Token_BaiDu
    {
        public static async Task<string> getBaiDuToken()
        {
            using (HttpClient client = new HttpClient())
            {
                HttpContent content = new StringContent("123", Encoding.UTF8, "application/json");
                string url = "https://aip.baidubce.com/oauth/2.0/token?client_id=YOUR_BAIDU_CLIENT_ID&client_secret=YOUR_BAIDU_CLIENT_SECRET&grant_type=client_credentials";
                HttpResponseMessage response = await client.PostAsync(url, content);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // A success reply without access_token makes the indexer return null and
                    // ToString throw. Network errors also propagate to the caller.
                    string access_token = JObject.Parse(responseContent)["access_token"].ToString();
                    return access_token;
                }
                else
                {
                    Console.WriteLine("Request failed with status code: " + response.StatusCode);
                    return null;
                }
            }

        }
    }
}
