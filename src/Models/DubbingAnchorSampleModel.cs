/*
 * Data holder for one sample belonging to an anchor, carrying degree, desc, name, style, url, id,
 * the owning anchorName, icon and an emoticon image path.
 */
namespace PeltaVio.Models
{
    public class DubbingAnchorSampleModel
    {

        public string degree { get; set; }
  
        public string desc { get; set; }

        public string name { get; set; }

        public string style { get; set; }

        public string url { get; set; }

        public string id { get; set; }

        public string anchorName { get; set; }

        public string icon { get; set; }

        public string emoticon { get; set; }

        /// <summary>
        /// Every field is a string stored as passed; when emoticon is omitted it falls back to a
        /// fixed relative path under Assets/Images/Mood.
        /// </summary>
        public DubbingAnchorSampleModel(string degree, string desc, string name, string style, string url, string id, string anchorName, string icon, string emoticon = "../Assets/Images/Mood/.png")
        {
            this.degree = degree;
            this.desc = desc;
            this.name = name;
            this.style = style;
            this.url = url;
            this.id = id;
            this.anchorName = anchorName;
            this.icon = icon;
            this.emoticon = emoticon;
        }
    }
}
