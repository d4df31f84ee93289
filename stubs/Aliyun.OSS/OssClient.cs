// Stand-in for Aliyun.OSS (Aliyun.OSS.SDK package). There is no OSS service here: each bucket is a
// folder under the system's temp folder, PutObject stores a copy of the file there, and
// GeneratePresignedUri gives the file URI of that copy.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        public string ETag { get; set; }
    }

    public class OssClient
    {
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
        }

        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload)
        {
            string target = ObjectPath(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(fileToUpload, target, true);
            return new PutObjectResult { ETag = key };
        }

        public Uri GeneratePresignedUri(string bucketName, string key)
        {
            return new Uri(ObjectPath(bucketName, key));
        }

        private static string ObjectPath(string bucketName, string key)
        {
            return Path.Combine(Path.GetTempPath(), "AliyunOss", bucketName, key.Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
