/*
 * Data holder for one dubbing anchor: string fields describing it, a show flag and a collection of
 * DubbingAnchorSampleModel entries. Nothing here raises change notifications, so later edits to
 * the scalar properties don't reach bound UI.
 */
using System.Collections.ObjectModel;

namespace PeltaVio.Models
{
    public class DubbingAnchorModel
    {
        public string id { get; set; }
        public string name { get; set; }

        public string vaild { get; set; }

        public string url { get; set; }

        public string desc { get; set; }

        public string country { get; set; }

        public string price { get; set; }

        public string gender { get; set; }
        public string type { get; set; }

        public string lg { get; set; }

        public string character { get; set; }

        public string icon { get; set; }

        public string tag { get; set; }
        public string issvip { get; set; }

        public bool show { get; set; }
        public string index { get; set; }
        

        public string collection { get; set; }
        /// <summary>
        /// Being an ObservableCollection, adding or removing samples does notify bound lists,
        /// unlike the scalar properties.
        /// </summary>
        public ObservableCollection<DubbingAnchorSampleModel> sample { get; set; }

        /// <summary>
        /// The last three parameters are optional: show defaults to false, index to "0" and
        /// collection to "0". The rest are positional strings, so swapping two of them compiles
        /// silently.
        /// </summary>
        public DubbingAnchorModel(string id, string name, string vaild, string url, string desc, string country,string price, string gender, string type, string lg,string character, string icon, string tag, string issvip, ObservableCollection<DubbingAnchorSampleModel> sample, bool show = false, string index = "0", string collection = "0")
        {
            this.id = id;
            this.name = name;
            this.vaild = vaild;
            this.url = url;
            this.desc = desc;
            this.country = country;
            this.price = price;
            this.gender = gender;
            this.type = type;
            this.lg = lg;
            this.character = character;
            this.icon = icon;
            this.tag = tag;
            this.issvip = issvip;
            this.sample = sample;
            this.show = show;
            this.index = index;
            this.collection = collection;
        }
    }
}
