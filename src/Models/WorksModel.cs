/*
 * Data holder for one saved work. It covers the title and output url, fee, text and speed, and the
 * background music's url, name, start and end times and volume ratio. It also holds the anchor
 * with its volume, image url and name, timing values around the text, loopTime, textInterval, a
 * lrcUrl, a time and a newOrOld marker.
 */
namespace PeltaVio.Models
{
    public class WorksModel
    {

        /// <summary>
        /// Every member is a string, numeric ones included, so consumers must parse values such as
        /// volumes and times themselves.
        /// </summary>
        public string id {  get; set; }
        public string title { get; set; }

        public string url { get; set; }

        public string fee { get; set; }
        public string text { get; set; }
        public string speed { get; set; }
        public string musicurl { get; set; }
        public string musicname { get; set; }
        public string anchor { get; set; }
        public string anchorVolume { get; set; }
        public string afterTextTime { get; set; }
        public string beforeTextTime { get; set; }
        public string loopTime { get; set; }
        public string musicStartTime { get; set; }
        public string musicEndTime { get; set; }
        public string musicVolumeRatio { get; set; }
        public string textInterval { get; set; }
        public string textVolumeRatio { get; set; }

        public string time { get; set; }
        public string lrcUrl { get; set; }

        public string anchorImgUrl { get; set; }
        public string anchorName { get; set; }
        public string newOrOld { get; set; }

        /// <summary>
        /// Takes 22 positional strings plus newOrOld, which defaults to "old". Since all share one
        /// type, passing two in swapped order compiles without error; note that afterTextTime comes
        /// before beforeTextTime.
        /// </summary>
        public WorksModel(string id, string title, string url, string fee, string text, string speed, string musicurl,string musicname, string anchor, string anchorVolume, string afterTextTime, string beforeTextTime, string loopTime, string musicStartTime, string musicEndTime, string musicVolumeRatio, string textInterval, string textVolumeRatio, string time, string lrcUrl, string anchorImgUrl,string anchorName,string newOrOld = "old")
        {
            this.id = id;
            this.title = title;
            this.url = url;
            this.fee = fee;
            this.text = text;
            this.speed = speed;
            this.musicurl = musicurl;
            this.musicname = musicname;
            this.anchor = anchor;
            this.anchorVolume = anchorVolume;
            this.afterTextTime = afterTextTime;
            this.beforeTextTime = beforeTextTime;
            this.loopTime = loopTime;
            this.musicStartTime = musicStartTime;
            this.musicEndTime = musicEndTime;
            this.musicVolumeRatio = musicVolumeRatio;
            this.textInterval = textInterval;
            this.textVolumeRatio = textVolumeRatio;
            this.time = time;
            this.lrcUrl = lrcUrl;
            this.anchorImgUrl = anchorImgUrl;
            this.anchorName = anchorName;
            this.newOrOld = newOrOld;
        }
    }
}
