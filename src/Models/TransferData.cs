/*
 * Bundles anchor id and name, speed, text and intactUrl as public fields, which WPF bindings
 * cannot target since they resolve properties only.
 */
namespace PeltaVio.Models
{
    public class TransferData
    
    {
        public string anchorId;
        public string anchorName;
        public string speed;
        public string text;
        public string intactUrl;

        public TransferData(string anchorId, string anchorName, string speed, string text,string intactUrl)
        {
            this.anchorId = anchorId;
            this.anchorName = anchorName;
            this.speed = speed;
            this.text = text;
            this.intactUrl = intactUrl;
        }
    }
}
