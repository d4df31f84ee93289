/*
 * Holds a template's title and content strings, set once through the constructor.
 */
namespace PeltaVio.Models
{
    public class TemplateModel
    {
        public string title { get; set; }

        public string content { get; set; }

        public TemplateModel(string title, string content)
        {
            this.title = title;
            this.content = content;
        }
    }
}
