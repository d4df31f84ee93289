/*
 * Pairs a title with an isChecked flag that defaults to false when omitted.
 */
namespace PeltaVio.Models
{
    public class TypeModel
    {
        public string title { get; set; }

        public bool isChecked { get; set; }

        public TypeModel(string title,bool isChecked=false)
        {
            this.title = title;
            this.isChecked = isChecked;
        }
    }
}
