// Stand-in for TencentCloud.Common and TencentCloud.Common.Profile (TencentCloudSDK package):
// the credential, the client profile and the JSON form of a model, as PeltaVio uses them.
using Newtonsoft.Json;

namespace TencentCloud.Common
{
    public class Credential
    {
        public string SecretId { get; set; }
        public string SecretKey { get; set; }
    }

    public abstract class AbstractModel
    {
        public static string ToJsonString(AbstractModel model)
        {
            return JsonConvert.SerializeObject(model);
        }
    }
}

namespace TencentCloud.Common.Profile
{
    public class HttpProfile
    {
        public string Endpoint { get; set; }
    }

    public class ClientProfile
    {
        public HttpProfile HttpProfile { get; set; }
    }
}
