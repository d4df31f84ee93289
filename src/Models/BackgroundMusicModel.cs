/*
 * Plain data holder for one background music entry, keeping an id, name and url exactly as the
 * constructor receives them.
 */
using Newtonsoft.Json.Linq;
using PeltaVio.Api;
using System.Collections.Concurrent;
using static System.Net.Mime.MediaTypeNames;

namespace PeltaVio.Models
{
    public class BackgroundMusicModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public BackgroundMusicModel(string id, string name, string url)
        {
            this.id = id;
            this.name = name;
            this.url = url;
        }

    }
}
