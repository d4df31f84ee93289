// Stand-in for Microsoft.Office.Interop.Word. There is no Word here: a document keeps its text,
// and SaveAs2 writes that text as a .docx with NPOI, one paragraph a line.
using NPOI.XWPF.UserModel;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public Documents Documents { get; } = new Documents();

        public void Quit()
        {
        }
    }

    public class Documents
    {
        public Document Add()
        {
            return new Document();
        }
    }

    public class Document
    {
        private readonly Range range = new Range();

        public Range Range()
        {
            return range;
        }

        public void SaveAs2(string fileName)
        {
            using (XWPFDocument document = new XWPFDocument())
            {
                foreach (string line in (range.Text ?? "").Replace("\r\n", "\n").Split('\n'))
                {
                    document.CreateParagraph().CreateRun().SetText(line);
                }
                using (FileStream stream = new FileStream(fileName, FileMode.Create))
                {
                    document.Write(stream);
                }
            }
        }

        public void Close()
        {
        }
    }

    public class Range
    {
        public string Text { get; set; }
    }
}
