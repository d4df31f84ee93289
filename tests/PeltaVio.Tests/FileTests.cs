/*
 * Checks three file-facing helpers on temporary files: reading paragraphs from a .docx, keeping a
 * playback-stop notice when nothing listens, and measuring a WAV file's size and duration,
 * including what each gives for a missing file.
 */
using NAudio.Wave;
using NPOI.XWPF.UserModel;
using PeltaVio.Common;
using PeltaVio.Utils;
using System.IO;
using System.Windows;
using Xunit;

namespace PeltaVio.Tests
{
    [Collection("server")]
    public class FileTests
    {
        [Fact]
        public void CopywritingReadsTheParagraphsOfADocument()
        {
            string path = Path.Combine(Path.GetTempPath(), "PeltaVio-copywriting.docx");
            using (XWPFDocument document = new XWPFDocument())
            {
                document.CreateParagraph().CreateRun().SetText("第一段");
                document.CreateParagraph().CreateRun().SetText("第二段");
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    document.Write(stream);
                }
            }

            string content = ReadDocxUtil.ReadFileContentDoc(path);

            // Stripping <br> and &nbsp removes the reader's layout markup, so only the paragraph
            // text is compared.
            Assert.Equal("第一段第二段", content.Replace("<br>", "").Replace("&nbsp", ""));
            Assert.Equal("", ReadDocxUtil.ReadFileContentDoc(path + ".missing"));
        }

        [Fact]
        public void PlaybackStopNoticeIsKeptWithoutAListener()
        {
            Delegate_PlayStopped.Send = "0";

            Assert.Equal("0", Delegate_PlayStopped.Send);
        }

        [Fact]
        public void MediaInfoGivesSizeAndDuration()
        {
            string path = Path.Combine(Path.GetTempPath(), "PeltaVio-media.wav");
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 1)))
            {
                // Three seconds of 8 kHz, 16-bit mono silence: 8000 × 2 × 3 = 48000 data bytes,
                // about 0.046 MB, which shows as 0.05MB.
                byte[] silence = new byte[8000 * 2 * 3];
                writer.Write(silence, 0, silence.Length);
            }

            Assert.Equal("0.05MB", MediaInfo.GetMediaSize(path));
            Assert.Equal("00:00:03", MediaInfo.GetVideoTime(path));

            // Cleared first so the one recorded message must come from the missing-file call.
            MessageBox.Shown.Clear();
            Assert.Equal("0", MediaInfo.GetMediaSize(path + ".missing"));
            Assert.Single(MessageBox.Shown);
        }
    }
}
