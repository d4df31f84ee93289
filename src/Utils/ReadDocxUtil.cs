/*
 * Extracts the text of a .docx file with NPOI as one string of paragraphs joined by HTML-style
 * line breaks.
 */
using NPOI.XWPF.UserModel;
using System;
using System.Collections.Generic;


namespace PeltaVio.Utils
{
    public class ReadDocxUtil
    {
        /// <summary>
        /// Docx文档阅读
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string ReadFileContentDoc(string filePath)
        {
            string strPath = filePath;
            string strDocContent = "";
            if (System.IO.File.Exists(strPath))
            {
                System.IO.FileStream sr = new System.IO.FileStream(strPath, System.IO.FileMode.Open);
                try
                {
                    XWPFDocument doc = new XWPFDocument(sr);
                    System.Collections.Generic.IList<XWPFParagraph> paras = doc.Paragraphs;
                    foreach (XWPFParagraph p in paras)
                    {
                        // Each paragraph is followed by the separator, so paragraphs "A" and "B"
                        // give "A<br>&nbsp&nbspB<br>&nbsp&nbsp". A missing file gives "".
                        strDocContent += p.ParagraphText + "<br>&nbsp&nbsp"; 
                    }
                    sr.Close();
                }
                catch (Exception ex)
                {
                    // The stream is closed before the parse error is rethrown to the caller.
                    sr.Close();
                    throw;
                }
            }
            return strDocContent;
        }


    }
}
