/*
 * Tracks a text split into frames. It holds parallel textArray and urlArray entries plus counters
 * for the frame being synthesized, the frame being played and the total, alongside a taskId,
 * bgmUrl and intactUrl.
 */
using System.Management;
using System.Security.Policy;

namespace PeltaVio.Models
{
    public class SplitDataModel
    {
        public int currentSynthFrame { set; get; }

        public int currentPlayFrame { set; get; }

        public int totalFrames { set; get; }

        public string[] textArray { set; get; }
        public string[] urlArray { set; get; }
        
        public string taskId { set; get; }

        public string bgmUrl { set; get; }

        public string intactUrl { set; get; }
        /// <summary>
        /// The arrays are stored by reference, so later edits by the caller show up here; the three
        /// trailing strings default to empty.
        /// </summary>
        public SplitDataModel(int currentSynthFrame, int currentPlayFrame, int totalFrames,  string[] textArray,string[] urlArray,string taskId="", string bgmUrl = "", string intactUrl = "")
        {
            this.currentSynthFrame = currentSynthFrame;
            this.currentPlayFrame = currentPlayFrame;
            this.totalFrames = totalFrames;
            this.textArray = textArray;
            this.urlArray = urlArray;
            this.taskId = taskId;
            this.bgmUrl = bgmUrl;
            this.intactUrl = intactUrl;

        }
    }
}
