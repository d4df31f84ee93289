// Stand-in for TencentCloud.Asr.V20190614 (TencentCloudSDK.Asr package). The cloud recognizer
// can't run here: each created task gets a new id and is reported finished at once, with one
// result line in the service's "[start,end]  text" form that names the audio it was given.
using System;
using System.Collections.Concurrent;
using System.Threading;
using TencentCloud.Asr.V20190614.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;

namespace TencentCloud.Asr.V20190614
{
    public class AsrClient
    {
        private static long lastTaskId;
        private static readonly ConcurrentDictionary<ulong, string> taskUrls = new ConcurrentDictionary<ulong, string>();

        /// <summary>
        /// Ignores the credential, region and profile, unlike the SDK client, which uses them to
        /// sign and send each request.
        /// </summary>
        public AsrClient(Credential credential, string region, ClientProfile profile)
        {
        }

        public CreateRecTaskResponse CreateRecTaskSync(CreateRecTaskRequest request)
        {
            ulong taskId = (ulong)Interlocked.Increment(ref lastTaskId);
            taskUrls[taskId] = request.Url;
            return new CreateRecTaskResponse { Data = new RecTask { TaskId = taskId } };
        }

        public DescribeTaskStatusResponse DescribeTaskStatusSync(DescribeTaskStatusRequest request)
        {
            TaskStatus status = new TaskStatus { TaskId = request.TaskId ?? 0 };
            if (request.TaskId.HasValue && taskUrls.TryGetValue(request.TaskId.Value, out string url))
            {
                status.Status = 2;
                status.StatusStr = "success";
                status.Result = "[0:0.000,0:0.000]  " + Uri.UnescapeDataString(url.Substring(url.LastIndexOf('/') + 1)) + "\n";
            }
            else
            {
                status.Status = 3;
                status.StatusStr = "failed";
                status.ErrorMsg = "task not found";
            }
            return new DescribeTaskStatusResponse { Data = status };
        }
    }
}

namespace TencentCloud.Asr.V20190614.Models
{
    /// <summary>
    /// Lacks the SDK request's Data and CallbackUrl fields, so audio can reach this stub only
    /// through Url.
    /// </summary>
    public class CreateRecTaskRequest : AbstractModel
    {
        public string EngineModelType { get; set; }
        public ulong? ChannelNum { get; set; }
        public long? SpeakerDiarization { get; set; }
        public long? SpeakerNumber { get; set; }
        public ulong? ResTextFormat { get; set; }
        public ulong? SourceType { get; set; }
        public string Url { get; set; }
    }

    public class RecTask
    {
        public ulong TaskId { get; set; }
    }

    public class CreateRecTaskResponse : AbstractModel
    {
        public RecTask Data { get; set; }
    }

    public class DescribeTaskStatusRequest : AbstractModel
    {
        public ulong? TaskId { get; set; }
    }

    public class TaskStatus
    {
        public ulong TaskId { get; set; }
        public long Status { get; set; }
        public string StatusStr { get; set; }
        public string Result { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class DescribeTaskStatusResponse : AbstractModel
    {
        public TaskStatus Data { get; set; }
    }
}
