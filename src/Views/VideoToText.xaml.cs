/*
 * Lets the user queue up to eight videos, turn their speech into text through Tencent Cloud ASR,
 * and save the text in a chosen format. Videos come from drag and drop, a file dialog or a folder
 * dialog, and each becomes a `Recording` row in the shared `RecordingLists` collection.
 * `StartConvert` runs the rows on a worker thread: `Upload` puts the file into object storage,
 * `getTaskId` creates a recognition task for the returned URL, and `DescribeTaskStatus` polls that
 * task until it succeeds or fails. `ChangeConvertStatus` writes each step back onto the row. The
 * row actions then preview, copy or download the finished text, and the output folder is kept in
 * the user settings.
 */
using Microsoft.Win32;
using PeltaVio.Common;
using PeltaVio.Models;
using TencentCloud.Asr.V20190614;
using TencentCloud.Asr.V20190614.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PeltaVio.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComboBox = System.Windows.Controls.ComboBox;
using DragEventArgs = System.Windows.DragEventArgs;
using File = System.IO.File;
using Path = System.IO.Path;
using UserControl = System.Windows.Controls.UserControl;
using TencentCloud.Common.Profile;
using TencentCloud.Common;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PeltaVio.Views
{
    /// <summary>
    /// VideoToText.xaml 的交互逻辑
    /// </summary>
    public partial class VideoToText : UserControl
    {
        /// <summary>
        /// Backs the list view, and every input path keeps it at eight rows or fewer. Row ids only
        /// grow along the list, because each new id is the last row's id plus one. That keeps ids
        /// unique among the rows present, which `Action_Delete` depends on. Deleting the last row
        /// lets its id be given out again.
        /// </summary>
        private ObservableCollection<Recording> RecordingLists = new ObservableCollection<Recording>();
        /// <summary>
        /// Picks the first open window that is a `MainWindow`. The login and VIP popups in
        /// `StartConvert` go through it. If no such window is open yet when this control is built,
        /// the field stays null.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public VideoToText()
        {
            InitializeComponent();
            // Fills the output path box before the user can press download, so `Action_Download`
            // always has a folder to write to.
            InitOutPath();
        }

        /// <summary>
        /// Takes in a drop of files, folders or both, keeping only videos whose extension is on the
        /// accepted list and whose size and duration are not "0". Files sitting directly in a
        /// dropped folder are read, but subfolders are not. It stops with a warning as soon as the
        /// list already holds eight rows. For example, with six rows queued and three valid files
        /// dropped, the first two are added and the third brings up the limit message.
        /// </summary>
        private void Recording_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                foreach (string file in files)
                {
                    // The limit is checked before an item is read, so dropping exactly enough
                    // files to reach eight shows no warning. Only a ninth item triggers it.
                    if (RecordingLists.Count == 8)
                    {
                        // This branch runs only when there are eight rows, so the count test
                        // inside it always holds. It switches to the list panel before returning.
                        if (RecordingLists.Count != 0)
                        {
                            addRecording.Visibility = Visibility.Collapsed;
                            showRecordingLists.Visibility = Visibility.Visible;
                            recordingLists.ItemsSource = RecordingLists;
                        }
                        MessageBox.Show("最多同时上传8个文件！");
                        return;
                    }
                    // 判断拖拽的是否是文件
                    if (File.Exists(file))
                    {

                        Console.WriteLine("拖拽的文件：" + System.IO.Path.GetFileName(file));

                        string fileExtension = Path.GetExtension(Path.GetFileName(file)).ToLower();

                        // The comparison ignores case, so ".MP4" is taken too.
                        if (fileExtension != ".mp4" && fileExtension != ".avi" && fileExtension != ".mov" && fileExtension != ".wmv" && fileExtension != ".flv" && fileExtension != ".mkv")
                        {
                            continue;
                        }

                        // Ids continue from the last row. With rows 1 to 3 queued the next id is
                        // 4, so `even` becomes true.
                        int id = 1;
                        if (RecordingLists.Count != 0)
                        {
                            id = RecordingLists.Last().id + 1;
                        }
                        bool even = false;
                        if (id % 2 == 0)
                        {
                            even = true;
                        }
                        else
                        {
                            even = false;
                        }
                        string name = Path.GetFileName(file);
                        string path = file;
                        string fileSize = MediaInfo.GetMediaSize(file);
                        // Size or duration reported as "0" means the file could not be read as
                        // media, so it is dropped silently and no row is added.
                        if ("0" == fileSize)
                        {
                            continue;
                        }
                        string time = MediaInfo.GetVideoTime(file);
                        if ("0" == time)
                        {
                            continue;
                        }
                        // New rows start in the pending state "-1" with the same label
                        // `ChangeConvertStatus` uses for pending.
                        Recording recording = new Recording(id, even, name, path, fileSize, time, "-1", "待转换", "0", "", "");
                        RecordingLists.Add(recording);

                        if (RecordingLists.Count != 0)
                        {
                            addRecording.Visibility = Visibility.Collapsed;
                            showRecordingLists.Visibility = Visibility.Visible;
                            recordingLists.ItemsSource = RecordingLists;
                        }
                    }
                    // 判断拖拽的是否是文件夹
                    else if (Directory.Exists(file))
                    {
                        Console.WriteLine("拖拽的文件夹：" + Path.GetDirectoryName(file));
                        // Only files directly in the folder are listed. Their extensions are
                        // checked one at a time below.
                        string[] videoFiles = Directory.GetFiles(file);
                        // An empty folder is passed over; the other dropped items are still read.
                        if (videoFiles.Length == 0)
                        {
                            continue;
                        }
                        for (int i = 0; i < videoFiles.Length; i++)
                        {
                            if (RecordingLists.Count == 8)
                            {
                                if (RecordingLists.Count != 0)
                                {
                                    addRecording.Visibility = Visibility.Collapsed;
                                    showRecordingLists.Visibility = Visibility.Visible;
                                    recordingLists.ItemsSource = RecordingLists;
                                }
                                MessageBox.Show("最多同时上传8个文件！");
                                return;
                            }
                            string fileExtension = Path.GetExtension(Path.GetFileName(videoFiles[i])).ToLower();
                            if (fileExtension != ".mp4" && fileExtension != ".avi" && fileExtension != ".mov" && fileExtension != ".wmv" && fileExtension != ".flv" && fileExtension != ".mkv")
                            {
                            }
                            else
                            {
                                // 将文件转化为Recording对象并添加到视频列表中
                                int id = 1;
                                if (RecordingLists.Count != 0)
                                {
                                    id = RecordingLists.Last().id + 1;
                                }
                                bool even = false;
                                if (id % 2 == 0)
                                {
                                    even = true;
                                }
                                else
                                {
                                    even = false;
                                }
                                string name = Path.GetFileName(videoFiles[i]);
                                string path = videoFiles[i];
                                string fileSize = MediaInfo.GetMediaSize(videoFiles[i]);
                                if ("0" == fileSize)
                                {
                                    continue;
                                }
                                string time = MediaInfo.GetVideoTime(videoFiles[i]);
                                if ("0" == time)
                                {
                                    continue;
                                }
                                Recording recording = new Recording(id, even, name, path, fileSize, time, "-1", "待转换", "0", "", "");
                                RecordingLists.Add(recording);
                            }
                        }
                        if (RecordingLists.Count != 0)
                        {
                            addRecording.Visibility = Visibility.Collapsed;
                            showRecordingLists.Visibility = Visibility.Visible;
                            recordingLists.ItemsSource = RecordingLists;
                        }
                    }
                }
                // This runs only if the loop did not return early, that is, when nothing usable
                // was dropped and the list is still empty.
                if (RecordingLists.Count == 0)
                {
                    MessageBox.Show("请选择视频文件");
                }
            }
        }
        /// <summary>
        /// Adds videos picked in a multi-select file dialog. The extension list is applied only
        /// through the dialog filter, so unlike the drop path there is no extension check in the
        /// loop. The eight-row limit and the "0" size and duration checks still apply.
        /// </summary>
        private void ChooseRecordingFile(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.RestoreDirectory = true;
            fd.Multiselect = true;  // 设置多选为true
            fd.Filter = "视频文件|*.mp4;*.avi;*.mov;*.wmv;*.flv;*.mkv;";
            fd.Title = "录音鸭-选择视频文件";
            // A cancelled dialog returns before anything changes.
            if (fd.ShowDialog() == true)
            {
            }
            else
            {
                return;
            }

            string[] files = fd.FileNames;

            for (int i = 0; i < files.Length; i++)
            {
                if (RecordingLists.Count == 8)
                {
                    if (RecordingLists.Count != 0)
                    {
                        addRecording.Visibility = Visibility.Collapsed;
                        showRecordingLists.Visibility = Visibility.Visible;
                        recordingLists.ItemsSource = RecordingLists;
                    }
                    MessageBox.Show("最多同时上传8个文件！");
                    return;
                }
                int id = 1;
                if (RecordingLists.Count != 0)
                {
                    id = RecordingLists.Last().id + 1;
                }
                bool even = false;
                if (id % 2 == 0)
                {
                    even = true;
                }
                else
                {
                    even = false;
                }
                string name = Path.GetFileName(files[i]);
                string path = files[i];
                string fileSize = MediaInfo.GetMediaSize(files[i]);
                if ("0" == fileSize)
                {
                    continue;
                }
                string time = MediaInfo.GetVideoTime(files[i]);
                if ("0" == time)
                {
                    continue;
                }
                Recording recording = new Recording(id, even, name, path, fileSize, time, "-1", "待转换", "0", "", "");
                RecordingLists.Add(recording);
            }
            // The panels are switched and the collection is bound again only if at least one row
            // exists, so an empty pick leaves the add panel showing.
            if (RecordingLists.Count != 0)
            {
                addRecording.Visibility = Visibility.Collapsed;
                showRecordingLists.Visibility = Visibility.Visible;
                recordingLists.ItemsSource = RecordingLists;
            }
        }
        /// <summary>
        /// Adds the accepted videos that sit directly in one picked folder, using the same
        /// extension filter, row limit and media checks as a dropped folder. A cancelled dialog or
        /// an empty folder changes nothing.
        /// </summary>
        private void ChooseRecordingFiles(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowser.Description = "录音鸭-选择包含视频文件夹";
            folderBrowser.RootFolder = Environment.SpecialFolder.Desktop;

            string[] files;

            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string selectedFolderPath = folderBrowser.SelectedPath;

                files = System.IO.Directory.GetFiles(selectedFolderPath);
            }
            else
            {
                return;
            }
            if (files.Length == 0)
            {
                return;
            }
            for (int i = 0; i < files.Length; i++)
            {
                if (RecordingLists.Count == 8)
                {
                    if (RecordingLists.Count != 0)
                    {
                        addRecording.Visibility = Visibility.Collapsed;
                        showRecordingLists.Visibility = Visibility.Visible;
                        recordingLists.ItemsSource = RecordingLists;
                    }
                    MessageBox.Show("最多同时上传8个文件！");
                    return;
                }
                string fileExtension = Path.GetExtension(Path.GetFileName(files[i])).ToLower();
                if (fileExtension != ".mp4" && fileExtension != ".avi" && fileExtension != ".mov" && fileExtension != ".wmv" && fileExtension != ".flv" && fileExtension != ".mkv")
                {
                }
                else
                {
                    // 将文件转化为Recording对象并添加到视频列表中
                    int id = 1;
                    if (RecordingLists.Count != 0)
                    {
                        id = RecordingLists.Last().id + 1;
                    }
                    bool even = false;
                    if (id % 2 == 0)
                    {
                        even = true;
                    }
                    else
                    {
                        even = false;
                    }
                    string name = Path.GetFileName(files[i]);
                    string path = files[i];
                    string fileSize = MediaInfo.GetMediaSize(files[i]);
                    if ("0" == fileSize)
                    {
                        continue;
                    }
                    string time = MediaInfo.GetVideoTime(files[i]);
                    if ("0" == time)
                    {
                        continue;
                    }
                    Recording recording = new Recording(id, even, name, path, fileSize, time, "-1", "待转换", "0", "", "");
                    RecordingLists.Add(recording);
                }
            }
            if (RecordingLists.Count != 0)
            {
                addRecording.Visibility = Visibility.Collapsed;
                showRecordingLists.Visibility = Visibility.Visible;
                recordingLists.ItemsSource = RecordingLists;
            }
        }

        /// <summary>
        /// Shows the saved "VideoPath" setting, or the desktop when it is null or empty.
        /// </summary>
        private void InitOutPath()
        {
            string path = UserInfo.GetSettingString("VideoPath");
            if ("" == path || null == path)
            {
                outPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            else
            {
                outPath.Text = path;
            }
        }

        /// <summary>
        /// The picked folder is saved to the settings, so `InitOutPath` shows it again the next
        /// time this control is built.
        /// </summary>
        private void ChooseOutPath(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowser.Description = "录音鸭-选择文件夹作为保存路径";
            folderBrowser.RootFolder = Environment.SpecialFolder.Desktop;

            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string selectedFolderPath = folderBrowser.SelectedPath;

                // 保存文件夹路径到设置文件中
                UserInfo.UpdateSettingString("VideoPath", selectedFolderPath);

                // 将保存的文件夹路径显示在UI中
                outPath.Text = selectedFolderPath;
            }
        }

        /// <summary>
        /// Finds the clicked row through its data context and removes the entry with the same id.
        /// When the last row goes, the view returns to the add panel.
        /// </summary>
        private void Action_Delete(object sender, RoutedEventArgs e)
        {
            var item = sender as FrameworkElement;
            var recording = item.DataContext as Recording;

            var recordingToRemove = RecordingLists.FirstOrDefault(r => r.id == recording.id);
            if (recordingToRemove != null)
            {
                RecordingLists.Remove(recordingToRemove);
                if (RecordingLists.Count() == 0)
                {
                    addRecording.Visibility = Visibility.Visible;
                    showRecordingLists.Visibility = Visibility.Collapsed;
                }
            }

        }
        /// <summary>
        /// An empty text shows a fixed notice. This is also what a row that has not finished
        /// converting shows, if its text is still empty.
        /// </summary>
        private void Action_Preview(object sender, RoutedEventArgs e)
        {
            var item = sender as FrameworkElement;
            var recording = item.DataContext as Recording;

            if (recording.text == "")
            {
                DialogUtil.ShowPreViewTextDialog("该视频无文字信息！");
            }
            else
            {
                DialogUtil.ShowPreViewTextDialog(recording.text);
            }
        }
        /// <summary>
        /// Writes the row's text in the format whose option is checked, testing TXT, Word, PDF and
        /// SRT in that order. The file goes into the folder shown in the output box, which is
        /// created if missing. Its name is the video name with a new extension. Any failure shows
        /// the error and returns before the completion message.
        /// </summary>
        private void Action_Download(object sender, RoutedEventArgs e)
        {
            var item = sender as FrameworkElement;
            var recording = item.DataContext as Recording;
            string text = recording.text;
            string selectedFolderPath = outPath.Text;// 获取保存文件夹路径


            if (txt.IsChecked == true)
            {

                try
                {
                    // The name is the name without its extension, so "a.b.mp4" becomes "a.b.txt". An
                    // existing file with that name is overwritten.
                    string fileName = $"{Path.GetFileNameWithoutExtension(recording.name)}.txt"; // 文件名
                    if (!Directory.Exists(selectedFolderPath))
                    {
                        Directory.CreateDirectory(selectedFolderPath);
                    }
                    string filePath = System.IO.Path.Combine(selectedFolderPath, fileName); // 文件保存路径
                    using (StreamWriter outputFile = File.CreateText(filePath))
                    {
                        outputFile.Write(text);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("保存TXT文件时出现错误：" + ex.Message);
                    return;
                }
            }
            else if (word.IsChecked == true)
            {
                // Both are declared outside the try so the catch can close whichever one was
                // already created.
                Microsoft.Office.Interop.Word.Application wordApp = null;
                Microsoft.Office.Interop.Word.Document wordDoc = null;
                try
                {
                    string fileName = $"{Path.GetFileNameWithoutExtension(recording.name)}.docx"; // 文件名
                    if (!Directory.Exists(selectedFolderPath))
                    {
                        Directory.CreateDirectory(selectedFolderPath);
                    }
                    string filePath = System.IO.Path.Combine(selectedFolderPath, fileName); // 文件保存路径

                    // This starts a Word instance through Office interop, so Word must be
                    // installed on the machine. The whole text goes into the document's single
                    // range, and the document is then saved under the chosen path.
                    wordApp = new Microsoft.Office.Interop.Word.Application();
                    wordDoc = wordApp.Documents.Add();
                    wordDoc.Range().Text = text;
                    wordDoc.SaveAs2(filePath);
                    wordDoc.Close();
                    wordApp.Quit();
                    Console.WriteLine("Word文件保存成功！");
                }
                catch (Exception ex)
                {
                    // Word is closed on a failure too, so no hidden Word process stays behind.
                    wordDoc?.Close();
                    wordApp?.Quit();
                    MessageBox.Show("保存Word文件时出现错误：" + ex.Message);
                    return;
                }
            }
            else if (pdf.IsChecked == true)
            {
                // Kept outside the try so the catch can release the file handle if writing the PDF
                // fails partway through.
                FileStream stream = null;
                try
                {
                    string fileName = $"{Path.GetFileNameWithoutExtension(recording.name)}.pdf"; // 文件名
                    if (!Directory.Exists(selectedFolderPath))
                    {
                        Directory.CreateDirectory(selectedFolderPath);
                    }
                    string filePath = System.IO.Path.Combine(selectedFolderPath, fileName); // 文件保存路径
                    // 创建PDF文档对象
                    Document pdfDocument = new Document(PageSize.A4);

                    // 创建PDF写入器对象
                    PdfWriter pdfWriter = PdfWriter.GetInstance(pdfDocument, stream = new FileStream(filePath, FileMode.Create));

                    // 打开PDF文档
                    pdfDocument.Open();

                    // 添加文本到PDF文档
                    pdfDocument.Add(new Paragraph(text, new Font(BaseFont.CreateFont("STSong-Light", "UniGB-UCS2-H", BaseFont.NOT_EMBEDDED), 12)));

                    // 关闭PDF文档
                    pdfDocument.Close();
                    pdfWriter.Close();
                }
                catch (Exception ex)
                {
                    stream?.Dispose();
                    MessageBox.Show("保存PDF文件时出现错误：" + ex.Message);
                    return;
                }
            }
            else if (srt.IsChecked == true)
            {

                try
                {
                    string fileName = $"{Path.GetFileNameWithoutExtension(recording.name)}.srt"; // 文件名
                    if (!Directory.Exists(selectedFolderPath))
                    {
                        Directory.CreateDirectory(selectedFolderPath);
                    }
                    string filePath = System.IO.Path.Combine(selectedFolderPath, fileName); // 文件保存路径
                    // The `false` argument overwrites any existing file with that name, and the
                    // file is written as UTF-8.
                    using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
                    {
                        // Each recognized line becomes one cue, numbered from 1, with its time line.
                        writer.Write(SrtUtil.ToSrt(recording.timedText));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("下载SRT文件时出现错误：" + ex.Message);
                    return;
                }
            }
            // This is shown only when the file was written: every catch above returns.
            MessageBox.Show("下载完成");
        }

        /// <summary>
        /// Opens the folder that holds the source video by cutting the path at its last backslash
        /// and handing that folder to the shell. A path without a backslash makes `Substring`
        /// throw, and the exception text is then shown in a message box.
        /// </summary>
        private void Action_OpenFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = sender as FrameworkElement;
                var recording = item.DataContext as Recording;
                Console.WriteLine(recording.path);
                string directoryPath = recording.path.Substring(0, recording.path.LastIndexOf("\\"));
                System.Diagnostics.Process.Start(directoryPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }


        /// <summary>
        /// Only a Yes answer clears the rows. Setting `ItemsSource` to null unbinds the list, and
        /// each add path binds it again once rows exist.
        /// </summary>
        private void RemoveRecordingFiles(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("确定清除所有文件？", "录音鸭", MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    RecordingLists.Clear();
                    recordingLists.ItemsSource = null;
                    addRecording.Visibility = Visibility.Visible;
                    showRecordingLists.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxResult.No:
                    break;
            }
        }

        /// <summary>
        /// Checks the conditions in order: there must be a saved user id (otherwise the login popup
        /// opens), then either VIP flag must be "1" (otherwise the VIP popup opens), and then at
        /// least one row must be queued. The button stays disabled until the worker has started a
        /// task for every row it takes.
        /// </summary>
        async private void StartConvert(object sender, RoutedEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            if (RecordingLists.Count == 0)
            {
                MessageBox.Show("请先选择文件！");
                return;
            }
            convertBtn.IsEnabled = false;
            // Items are handled one after another on a separate thread. Upload blocks until the
            // task is created, and the result polling then continues separately. Rows whose Action
            // is "1" are skipped, and so are rows still converting from an earlier pass. The pass
            // works on the rows as they are now and carries each row itself, so deleting or
            // clearing rows meanwhile leaves the other rows' results where they belong.
            List<Recording> recordings = RecordingLists.ToList();
            // The thread has no synchronization context, so `MessageBox` calls and status changes
            // made from it run off the UI thread. Only re-enabling the button is sent through the
            // Dispatcher.
            Thread thread = new Thread(() =>
            {
                for (int i = 0; i < recordings.Count; i++)
                {
                    if ("1" == recordings[i].Action || "0" == recordings[i].convertStatus)
                    {
                        continue;
                    }
                    // The row is marked converting before upload, so a second press of the button
                    // while the worker is busy passes over it.
                    ChangeConvertStatus(recordings[i], "0");
                    try
                    {
                        Upload(recordings[i], recordings[i].path);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(recordings[i].path + "解析失败");
                        // A failed upload or task creation puts the row back to pending, so a
                        // later pass tries it again.
                        ChangeConvertStatus(recordings[i], "-1");
                    }
                }
                // The button comes back once every video is uploaded and has its task.
                Dispatcher.Invoke(() => convertBtn.IsEnabled = true);
            });
            thread.Start();
        }

        /// <summary>
        /// The states are "-1" pending, "0" converting and "1" done, and only "1" also sets
        /// action. Any other value changes nothing.
        /// </summary>
        private void ChangeConvertStatus(Recording recording, string status)
        {
            // The three ifs are independent, so exactly one of them matches a known code.
            if ("-1" == status)
            {
                recording.convertStatus = "-1";
                recording.convertStatusToolTip = "待转换";
            }
            if ("0" == status)
            {
                recording.convertStatus = "0";
                recording.convertStatusToolTip = "转换中";
            }
            if ("1" == status)
            {
                recording.convertStatus = "1";
                recording.convertStatusToolTip = "转换完成";
                recording.action = "1";
            }
        }

        /// <summary>
        /// Uploads the video to object storage under a key built from "web2/music/", the local
        /// year, month and day without zero padding, the user id, the seconds since the Unix epoch,
        /// and ".mp3". The key ends in ".mp3" even for other video types. Then it starts
        /// recognition on the returned URL.
        /// </summary>
        private void Upload(Recording recording, string filePath)
        {
            DateTime nowDateTime = DateTime.Now;
            Uri uri = AliyunOssUtil.upload("web2/music/" + nowDateTime.Year + "/" + nowDateTime.Month + "/" + nowDateTime.Day + "/"
                + APP.UserId + (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds.ToString() + ".mp3", filePath, false);
            // Because `DescribeTaskStatus` is async void and is not awaited, the first status
            // query runs on this worker thread before this call returns. Only the waits and later
            // queries continue off it.
            getTaskId(recording, uri.ToString());
        }
        /// <summary>
        /// Creates a recognition task for the audio at `url` and starts polling it, then returns
        /// the task id. A null or empty URL returns an empty string with no request sent and no
        /// polling started.
        /// </summary>
        public string getTaskId(Recording recording, string url)
        {
            if (url == "" || url == null)
            {
                return ""; // 返回一个默认的文本
            }

            Credential cred = new Credential
            {
                //腾讯语音SecretId
                SecretId = APP.TxRecordID,
                //腾讯语音SecretKey
                SecretKey = APP.TxRecordKey
            };

            // 实例化一个client选项，可选的，没有特殊需求可以跳过
            ClientProfile clientProfile = new ClientProfile();
            // 实例化一个http选项，可选的，没有特殊需求可以跳过
            HttpProfile httpProfile = new HttpProfile();
            // Both methods build their own client against this same endpoint with the same
            // credentials. The region argument below is left empty.
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            // 实例化要请求产品的client对象,clientProfile是可选的
            AsrClient client = new AsrClient(cred, "", clientProfile);

            CreateRecTaskRequest req = new CreateRecTaskRequest();
            // The request is for 16 kHz Mandarin with one channel and speaker separation off.
            // `SourceType` 0 goes with the `Url` field, so the service fetches the audio from the
            // uploaded object itself rather than receiving it in the request.
            req.EngineModelType = "16k_zh";
            req.ChannelNum = 1;
            req.SpeakerDiarization = 0;
            req.SpeakerNumber = 0;
            req.ResTextFormat = 0;
            req.SourceType = 0;
            req.Url = url; // 使用指定的URL
            CreateRecTaskResponse resp = client.CreateRecTaskSync(req);
            // The response is turned into JSON text and parsed again so the id can be read by
            // path. If `Data` or `TaskId` is missing, the read throws, and that exception reaches
            // the try/catch in `StartConvert`.
            JObject createResult =
                (JObject)JsonConvert
                    .DeserializeObject(AbstractModel.ToJsonString(resp));
            string taskId = createResult["Data"]["TaskId"].ToString();
            // 异步获取结果
            DescribeTaskStatus(recording, taskId);
            return taskId;
        }

        /// <summary>
        /// Polls once a second until the task reaches Status "2" (success) or "3" (failure). Each
        /// wait ends with a fresh call that is not awaited, so the chain continues on its own.
        /// A failed status request or an answer without its fields returns the row to pending.
        /// </summary>
        public async void DescribeTaskStatus(Recording recording, string taskId)
        {
            Credential cred = new Credential
            {
                //腾讯语音SecretId
                SecretId = APP.TxRecordID,
                //腾讯语音SecretKey
                SecretKey = APP.TxRecordKey
            };

            // 实例化一个client选项，可选的，没有特殊需求可以跳过
            ClientProfile clientProfile = new ClientProfile();
            // 实例化一个http选项，可选的，没有特殊需求可以跳过
            HttpProfile httpProfile = new HttpProfile();
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            // 实例化要请求产品的client对象,clientProfile是可选的
            AsrClient client = new AsrClient(cred, "", clientProfile);

            DescribeTaskStatusRequest req = new DescribeTaskStatusRequest();
            // The id text goes through a signed 64-bit parse and is then cast to the unsigned type
            // the request expects.
            req.TaskId = (ulong)Convert.ToInt64(taskId);
            try
            {
                DescribeTaskStatusResponse resp = client.DescribeTaskStatusSync(req);
                JObject statusResult =
                    (JObject)JsonConvert
                        .DeserializeObject(AbstractModel.ToJsonString(resp));

                // On success the raw result, which still carries its bracketed segments, is kept
                // in `timedText` for the SRT export. `text` gets the same result with every
                // bracketed part removed. For example, "[a,b] hello" becomes " hello".
                if (statusResult["Data"]["Status"].ToString() == "2")
                {
                    string result = statusResult["Data"]["Result"].ToString();
                    recording.timedText = result;
                    string removedText = Regex.Replace(result, @"\[[^\]]+\]", "");
                    recording.text = removedText;
                    ChangeConvertStatus(recording, "1");
                }
                else if (statusResult["Data"]["Status"].ToString() == "3")
                {
                    MessageBox.Show(recording.path + "解析失败");
                    ChangeConvertStatus(recording, "-1");
                }
                else
                {
                    // 处理其他情况或轮询结果
                    await Task.Delay(1000);
                    DescribeTaskStatus(recording, taskId);
                }
            }
            catch
            {
                MessageBox.Show(recording.path + "解析失败");
                ChangeConvertStatus(recording, "-1");
            }
        }

        /// <summary>
        /// Copying works only for rows in status "1". Clicks on other rows do nothing.
        /// </summary>
        private void Copy(object sender, MouseButtonEventArgs e)
        {
            var item = sender as FrameworkElement;
            var recording = item.DataContext as Recording;
            if (recording.convertStatus == "1")
            {
                Clipboard.SetText(recording.text);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The path box takes the right panel's width minus 145, capped at 280. For example, a
            // panel 500 wide gives 355, which is cut to 280, and a panel 300 wide gives 155.
            double rightActionActualWidth = rightAction.ActualWidth - 145;
            if (rightActionActualWidth > 280)
            {
                rightActionActualWidth = 280;
            }
            outPath.Width = rightActionActualWidth;
        }
    }
}
