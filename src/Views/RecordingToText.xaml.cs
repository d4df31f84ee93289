/*
 * Lets a user collect up to eight audio files, turn their speech into text through a cloud
 * recognition service and save each result. Files enter the shared RecordingLists collection from
 * a drop, a file dialog or a folder dialog. Each path is filtered by extension, measured with
 * MediaInfo and given an id one above the last row's. StartConvert copies the rows and, on its own
 * thread, uploads each pending file with AliyunOssUtil, creates a recognition task with the
 * Tencent Cloud ASR client and polls its status once a second until it finishes or fails. A
 * finished row keeps the raw result in timedText and a bracket-free copy in text, which
 * Action_Preview shows and Action_Download writes as TXT, Word, PDF or SRT into the folder named
 * in outPath.
 */
using Microsoft.Win32;
using PeltaVio.Common;
using PeltaVio.Models;
using PeltaVio.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TencentCloud.Asr.V20190614;
using TencentCloud.Asr.V20190614.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MessageBox = System.Windows.MessageBox;

namespace PeltaVio.Views
{
    /// <summary>
    /// RecordingToText.xaml 的交互逻辑
    /// </summary>
    public partial class RecordingToText : UserControl
    {
        /// <summary>
        /// The rows shown in recordingLists once it is non-empty. Ids in it rise strictly from
        /// first to last, since each new row takes the last row's id plus one and rows are only
        /// appended or removed. An id therefore picks out at most one row.
        /// </summary>
        private ObservableCollection<Recording> RecordingLists = new ObservableCollection<Recording>();
        /// <summary>
        /// Looked up once, when the control is built, as the first open MainWindow; StartConvert
        /// uses it to raise the login and VIP popups.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public RecordingToText()
        {
            InitializeComponent();

            // Fills outPath before any download can read it.
            InitOutPath();
        }

        /// <summary>
        /// Each dropped entry is either a file or a folder. A folder contributes only the files
        /// directly inside it, not those in its subfolders, and entries that are neither are
        /// skipped.
        /// </summary>
        private void Recording_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // 检查拖拽数据是否是文件列表
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // 获取文件路径数组
                string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

                // 打印文件路径
                foreach (string file in files)
                {
                    // The limit is checked before each entry is looked at. With eight rows already
                    // present, any further entry shows the warning and ends the whole drop, which
                    // also skips the empty-list message at the end. Filling the eighth slot with
                    // the last entry shows no warning.
                    if (RecordingLists.Count == 8)
                    {
                        // Always true here, since the count is eight, so the list view is shown
                        // before the warning.
                        if (RecordingLists.Count != 0)
                        {
                            this.addRecording.Visibility = Visibility.Collapsed;
                            this.showRecordingLists.Visibility = Visibility.Visible;
                            this.recordingLists.ItemsSource = RecordingLists;
                        }
                        MessageBox.Show("最多同时上传8个文件！");
                        return;
                    }
                    if (System.IO.File.Exists(file))
                    {
                        System.Console.WriteLine("拖拽的文件：" + Path.GetFileName(file));
                        string ext = Path.GetExtension(Path.GetFileName(file)).ToLower(); //获取文件名后缀
                        // The comparison ignores case, so "song.MP3" is taken too.
                        if (ext != ".mp3" && ext != ".m4a" && ext != ".aac" && ext != ".flac" && ext != ".ac3" && ext != ".ape" && ext != ".wav")
                        {
                            continue;
                        }


                        // Ids start at 1 in an empty list. Example: rows 1, 2, 3 with row 2
                        // deleted leave 1, 3, so the next id is 4; deleting row 3 instead makes
                        // the next id 3 again.
                        int id = 1;
                        if (RecordingLists.Count != 0)
                        {
                            id = RecordingLists.Last().id + 1;
                        }
                        bool isSingle = false;
                        // isSingle is true for even ids, so rows alternate by id rather than by
                        // position, and after a deletion two neighbouring rows can share the same
                        // value.
                        if (id % 2 == 0)
                        {
                            isSingle = true;
                        }
                        else
                        {
                            isSingle = false;
                        }
                        string name = Path.GetFileName(file); //获取文件名
                        string path = file;
                        string fileSize = MediaInfo.GetMediaSize(file);
                        // MediaInfo returning "0" for size or duration drops the file without any
                        // message.
                        if ("0" == fileSize)
                        {
                            continue;
                        }
                        string time = MediaInfo.GetVideoTime(file);
                        if ("0" == time)
                        {
                            continue;
                        }
                        // The status pair "-1" and "待转换" is the same pending pair that
                        // ChangeConvertStatus sets, so a new row counts as not yet converted.
                        Recording recording = new Recording(id, isSingle, name, path, fileSize, time, "-1", "待转换","0", "", "");
                        RecordingLists.Add(recording);
                        // Always true right after an Add. Switching views per file means the list
                        // is shown even if a later entry ends the drop.
                        if (RecordingLists.Count != 0)
                        {
                            this.addRecording.Visibility = Visibility.Collapsed;
                            this.showRecordingLists.Visibility = Visibility.Visible;
                            this.recordingLists.ItemsSource = RecordingLists;
                        }
                    }
                    else if (System.IO.Directory.Exists(file))
                    {
                        System.Console.WriteLine("拖拽的文件夹：" + Path.GetDirectoryName(file));
                        string[] filePaths = Directory.GetFiles(file);
                        if (filePaths.Length == 0)
                        {
                            // An empty folder is passed over; later dropped entries are still read.
                            continue;
                        }
                        for (int i = 0; i < filePaths.Length; i++)
                        {
                            // Same limit as above, checked before each file of the folder, so the
                            // drop can stop partway through a folder.
                            if (RecordingLists.Count == 8)
                            {
                                if (RecordingLists.Count != 0)
                                {
                                    this.addRecording.Visibility = Visibility.Collapsed;
                                    this.showRecordingLists.Visibility = Visibility.Visible;
                                    this.recordingLists.ItemsSource = RecordingLists;
                                }
                                MessageBox.Show("最多同时上传8个文件！");
                                return;
                            }
                            string ext = Path.GetExtension(Path.GetFileName(filePaths[i])).ToLower(); //获取文件名后缀
                            if (ext != ".mp3" && ext != ".m4a" && ext != ".aac" && ext != ".flac" && ext != ".ac3" && ext != ".ape" && ext != ".wav")
                            {
                                continue;
                            }
                            int id = 1;
                            if (RecordingLists.Count != 0)
                            {
                                id = RecordingLists.Last().id + 1;
                            }
                            bool isSingle = false;
                            if (id % 2 == 0)
                            {
                                isSingle = true;
                            }
                            else
                            {
                                isSingle = false;
                            }

                            string name = Path.GetFileName(filePaths[i]); //获取文件名
                            string path = filePaths[i];
                            string fileSize = MediaInfo.GetMediaSize(filePaths[i]);
                            if ("0" == fileSize)
                            {
                                continue;
                            }
                            string time = MediaInfo.GetVideoTime(filePaths[i]);
                            if ("0" == time)
                            {
                                continue;
                            }
                            Recording recording = new Recording(id, isSingle, name, path, fileSize, time, "-1", "待转换","0", "", "");
                            RecordingLists.Add(recording);
                        }
                        if (RecordingLists.Count != 0)
                        {
                            this.addRecording.Visibility = Visibility.Collapsed;
                            this.showRecordingLists.Visibility = Visibility.Visible;
                            this.recordingLists.ItemsSource = RecordingLists;
                        }

                    }
                }
                // Shown only when the list is empty after the whole drop. Rows already present
                // suppress it even if nothing new was accepted.
                if (RecordingLists.Count == 0)
                {
                    MessageBox.Show("请选择音频文件");
                }
            }
        }

        /// <summary>
        /// Picks several files at once. The dialog's filter lists the same seven extensions, so no
        /// extension check is repeated here, but size and duration are still checked and a "0"
        /// skips the file silently.
        /// </summary>
        private void ChooseRecordingFile(object sender, RoutedEventArgs e)
        {
            OpenFileDialog selectRecordingFiles = new OpenFileDialog();
            selectRecordingFiles.RestoreDirectory = true;
            selectRecordingFiles.Multiselect = true;
            selectRecordingFiles.Filter = "音频文件|*.mp3;*.m4a;*.aac;*.flac;*.ac3;*.ape;*.wav;";
            selectRecordingFiles.Title = "录音鸭-选择音频文件";
            string[] files;
            // ShowDialog returns a nullable bool whose Value is false on cancel, which leaves the
            // list unchanged.
            if (selectRecordingFiles.ShowDialog().Value)
            {
                files = selectRecordingFiles.FileNames;
            }
            else
            {
                return;
            }
            for (int i = 0; i < files.Length; i++)
            {
                // With eight rows, the rest of the selection is dropped after the warning; the
                // rows added so far stay.
                if (RecordingLists.Count == 8)
                {
                    if (RecordingLists.Count != 0)
                    {
                        this.addRecording.Visibility = Visibility.Collapsed;
                        this.showRecordingLists.Visibility = Visibility.Visible;
                        this.recordingLists.ItemsSource = RecordingLists;
                    }
                    MessageBox.Show("最多同时上传8个文件！");
                    return;
                }
                int id = 1;
                if (RecordingLists.Count != 0)
                {
                    id = RecordingLists.Last().id + 1;
                }
                bool isSingle = false;
                if (id % 2 == 0)
                {
                    isSingle = true;
                }
                else
                {
                    isSingle = false;
                }
                string name = Path.GetFileName(files[i]); //获取文件名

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
                Recording recording = new Recording(id, isSingle, name, path, fileSize, time, "-1", "待转换","0", "", "");
                RecordingLists.Add(recording);
            }
            // Reached only when the loop ran to its end; the early return above does its own view
            // switch.
            if (RecordingLists.Count != 0)
            {
                this.addRecording.Visibility = Visibility.Collapsed;
                this.showRecordingLists.Visibility = Visibility.Visible;
                this.recordingLists.ItemsSource = RecordingLists;
            }
        }

        /// <summary>
        /// Takes the files directly inside one chosen folder and applies the same extension filter,
        /// eight-row limit and MediaInfo checks as a drop.
        /// </summary>
        private void ChooseRecordingFiles(object sender, RoutedEventArgs e)
        {
            // 创建 FolderBrowserDialog 对象
            System.Windows.Forms.FolderBrowserDialog selectRecordingFiles = new System.Windows.Forms.FolderBrowserDialog();
            selectRecordingFiles.Description = "录音鸭-选择包含音频文件夹";
            selectRecordingFiles.RootFolder = Environment.SpecialFolder.Desktop;
            string[] filePaths;
            if (selectRecordingFiles.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string folderPath = selectRecordingFiles.SelectedPath;
                filePaths = Directory.GetFiles(folderPath);
            }
            else
            {
                return;
            }

            // An empty folder ends the call without any message.
            if (filePaths.Length == 0)
            {
                return;
            }

            for (int i = 0; i < filePaths.Length; i++)
            {
                if (RecordingLists.Count == 8)
                {
                    if (RecordingLists.Count != 0)
                    {
                        this.addRecording.Visibility = Visibility.Collapsed;
                        this.showRecordingLists.Visibility = Visibility.Visible;
                        this.recordingLists.ItemsSource = RecordingLists;
                    }
                    MessageBox.Show("最多同时上传8个文件！");
                    return;
                }
                string ext = Path.GetExtension(Path.GetFileName(filePaths[i])).ToLower(); //获取文件名后缀
                if (ext != ".mp3" && ext != ".m4a" && ext != ".aac" && ext != ".flac" && ext != ".ac3" && ext != ".ape" && ext != ".wav")
                {
                    continue;
                }

                int id = 1;
                if (RecordingLists.Count != 0)
                {
                    id = RecordingLists.Last().id + 1;
                }
                bool isSingle = false;
                if (id % 2 == 0)
                {
                    isSingle = true;
                }
                else
                {
                    isSingle = false;
                }

                string name = Path.GetFileName(filePaths[i]); //获取文件名
                string path = filePaths[i];
                string fileSize = MediaInfo.GetMediaSize(filePaths[i]);
                if ("0" == fileSize)
                {
                    continue;
                }
                string time = MediaInfo.GetVideoTime(filePaths[i]);
                if ("0" == time)
                {
                    continue;
                }
                Recording recording = new Recording(id, isSingle, name, path, fileSize, time, "-1", "待转换","0", "", "");
                RecordingLists.Add(recording);
            }
            if (RecordingLists.Count != 0)
            {
                this.addRecording.Visibility = Visibility.Collapsed;
                this.showRecordingLists.Visibility = Visibility.Visible;
                this.recordingLists.ItemsSource = RecordingLists;
            }
        }

        /// <summary>
        /// An unset or empty RecordingPath setting falls back to the desktop; only ChooseOutPath
        /// writes this setting.
        /// </summary>
        private void InitOutPath()
        {
            string path = UserInfo.GetSettingString("RecordingPath");
            if ("" == path || null == path)
            {
                this.outPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            else
            {
                this.outPath.Text = path;
            }
        }

        private void ChooseOutPath(object sender, RoutedEventArgs e)
        {
            // 创建 FolderBrowserDialog 对象
            System.Windows.Forms.FolderBrowserDialog selectOutPath = new System.Windows.Forms.FolderBrowserDialog();
            selectOutPath.Description = "录音鸭-选择文件夹作为保存路径";
            selectOutPath.RootFolder = Environment.SpecialFolder.Desktop;

            // Cancelling keeps both the shown path and the stored setting as they are.
            if (selectOutPath.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string folderPath = selectOutPath.SelectedPath;
                this.outPath.Text = folderPath;
                // Stored so that the next InitOutPath, run when this control is built again,
                // starts from the same folder.
                UserInfo.UpdateSettingString("RecordingPath", folderPath);
            }
        }

        /// <summary>
        /// The clicked row's DataContext is its Recording, and the row is found again by id.
        /// Because ids are unique in the list, only that row is removed. Emptying the list returns
        /// to the add view, while ItemsSource stays bound to the collection.
        /// </summary>
        private void Action_Delete(object sender, RoutedEventArgs e)
        {
            Recording recording = (sender as FrameworkElement).DataContext as Recording;
            // 使用 LINQ 查询来获取 id 相同的元素
            var recordingToRemove = RecordingLists.FirstOrDefault(r => r.id == recording.id);

            if (recordingToRemove != null)
            {
                // 从集合中移除该元素
                RecordingLists.Remove(recordingToRemove);
                if (RecordingLists.Count() == 0)
                {
                    this.addRecording.Visibility = Visibility.Visible;
                    this.showRecordingLists.Visibility = Visibility.Collapsed;
                }
            }
        }
        private void Action_Preview(object sender, RoutedEventArgs e)
        {
            Recording recording = (sender as FrameworkElement).DataContext as Recording;
            // An empty text gets a fixed notice instead of an empty dialog.
            if (recording.text == "")
            {
                DialogUtil.ShowPreViewTextDialog("该音频无文字信息！");
            }
            else
            {
                DialogUtil.ShowPreViewTextDialog(recording.text);
            }
        }

        /// <summary>
        /// Writes one file per click to the folder currently in outPath, creating that folder if
        /// needed. The format is the first checked one in the order txt, Word, PDF, SRT, and the
        /// file takes the recording's name with its extension replaced.
        /// </summary>
        private async void Action_Download(object sender, RoutedEventArgs e)
        {
            Recording recording = (sender as FrameworkElement).DataContext as Recording;
            string text = recording.text;
            string filePath = this.outPath.Text;

            // IsChecked is a nullable bool, so comparing it with true treats an unset box as
            // unchecked.
            if (txt.IsChecked == true)
            {
                try
                {
                    // The base name is the name without its extension, so "a.b.mp3" gives
                    // "a.b.txt". An existing file with that name is overwritten.
                    string fileName = Path.GetFileNameWithoutExtension(recording.name) + ".txt";

                    // 确保指定的文件夹存在
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }

                    // 使用 Path.Combine 组合文件夹路径和文件名
                    string completeFilePath = Path.Combine(filePath, fileName);

                    // File.CreateText writes UTF-8 and truncates any existing file; the using
                    // block flushes and closes it after the awaited write.
                    using (StreamWriter writer = File.CreateText(completeFilePath))
                    {
                        await writer.WriteAsync(text);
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
                // Declared outside the try so that the catch can reach whatever was created before
                // a failure.
                Microsoft.Office.Interop.Word.Application wordApp = null;
                Microsoft.Office.Interop.Word.Document document = null;
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(recording.name) + ".docx";
                    // 确保指定的文件夹存在
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    // 使用 Path.Combine 组合文件夹路径和文件名
                    string completeFilePath = Path.Combine(filePath, fileName);
                    // Starts Word through COM automation, so this branch needs Word installed.
                    // These calls run on the UI thread and block it until Word returns.
                    wordApp = new Microsoft.Office.Interop.Word.Application();
                    Microsoft.Office.Interop.Word.Documents documents = wordApp.Documents;
                    // A new blank document; its whole range then takes the text.
                    document = documents.Add();

                    // 添加文字到Word文档
                    document.Range().Text = text;

                    // 保存Word文档
                    document.SaveAs2(completeFilePath);

                    // 关闭Word文档和应用程序
                    document.Close();
                    wordApp.Quit();

                    Console.WriteLine("Word文件保存成功！");
                }
                catch (Exception ex)
                {
                    // Word is closed on a failure too, so no hidden Word process stays behind.
                    document?.Close();
                    wordApp?.Quit();
                    MessageBox.Show("保存Word文件时出现错误：" + ex.Message);
                    return;
                }
            }
            else if (pdf.IsChecked == true)
            {
                // Held outside the try so that the catch can release the file handle if writing
                // fails.
                FileStream stream = null;
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(recording.name) + ".pdf";
                    // 确保指定的文件夹存在
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    // 使用 Path.Combine 组合文件夹路径和文件名
                    string completeFilePath = Path.Combine(filePath, fileName);
                    // Text is laid out on A4 pages; this Document is iTextSharp's, reached through
                    // the iTextSharp.text using.
                    Document document = new Document(PageSize.A4);
                    // 创建PDF文件流
                    PdfWriter writer = PdfWriter.GetInstance(document, stream = new FileStream(completeFilePath, FileMode.Create));
                    //打开PDF文件
                    document.Open();
                    // The whole text goes in as one 12-point paragraph in the STSong-Light font
                    // with the UniGB-UCS2-H encoding, an iTextSharp CJK font that lets Chinese
                    // characters be drawn. The font is referenced, not embedded in the file.
                    document.Add(new Paragraph(text, new Font(BaseFont.CreateFont("STSong-Light", "UniGB-UCS2-H", BaseFont.NOT_EMBEDDED), 12)));
                    // 关闭PDF文件
                    document.Close();
                    writer.Close();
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
                    // The SRT body is built from timedText, the raw result that still has its
                    // bracketed parts, not from the cleaned text.
                    string fileName = Path.GetFileNameWithoutExtension(recording.name) + ".srt";
                    // 确保指定的文件夹存在
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }

                    // 使用 Path.Combine 组合文件夹路径和文件名
                    string completeFilePath = Path.Combine(filePath, fileName);
                    // 创建或打开SRT文件，如果文件已存在，则覆盖其内容
                    using (StreamWriter writer = new StreamWriter(completeFilePath, false, Encoding.UTF8))
                    {
                        // 写入SRT字幕内容：每句一个编号、时间轴和文字，空行分隔不同的字幕块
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
        /// Opens the folder holding the source audio, not the output folder. The path is cut at its
        /// last backslash; a path without one makes LastIndexOf return -1, Substring then throws,
        /// and the exception text is shown.
        /// </summary>
        private void Action_OpenFolder(object sender, MouseButtonEventArgs e) {
            try
            {
                Recording recording = (sender as FrameworkElement).DataContext as Recording;
                System.Console.WriteLine(recording.path);
                string path = recording.path.Substring(0, recording.path.LastIndexOf(@"\"));
                // Passing a folder path to Process.Start lets the shell open it in Explorer.
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void RemoveRecordingFiles(object sender, RoutedEventArgs e)
        {
            // Only Yes clears; No or closing the box leaves the list as it is.
            MessageBoxResult result = MessageBox.Show("确定清除所有文件？", "录音鸭", MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    RecordingLists.Clear();
                    // Because ItemsSource is unbound here, the next added file binds it again when
                    // the list view is shown.
                    recordingLists.ItemsSource = null;
                    this.addRecording.Visibility = Visibility.Visible;
                    this.showRecordingLists.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxResult.No:
                    break;
            }

        }

        /// <summary>
        /// Converts only for a logged-in user who has either VIP flag set to "1"; otherwise it
        /// opens the matching popup and returns. The button is disabled before the worker thread
        /// starts, so no second pass begins while this one uploads.
        /// </summary>
        private async void StartConvert(object sender, RoutedEventArgs e)
        {
            if (null == UserInfo.GetSettingString("userid") || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            if (RecordingLists.Count == 0)
            {
                MessageBox.Show("请先选择文件！");
                return;
            }
            convertBtn.IsEnabled = false;
            // The pass works on the rows as they are now and carries each row itself, so deleting
            // or clearing rows meanwhile leaves the other rows' results where they belong.
            List<Recording> recordings = RecordingLists.ToList();

            // A plain Thread keeps the blocking upload and task-creation calls off the UI thread.
            // Files are handled one after another in list order.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                for (int i = 0; i < recordings.Count; i++)
                {
                    // Items whose Action is "1" are done, and those in "0" are still converting
                    // from an earlier pass: both are left out of this pass.
                    if ("1" == recordings[i].Action || "0" == recordings[i].convertStatus)
                    {
                        continue;
                    }
                    // Marked as converting before the upload, so the row shows progress and a
                    // later pass skips it.
                    ChangeConvertStatus(recordings[i], "0");
                    try
                    {
                        // A failure in the upload or in task creation, such as an answer without a
                        // TaskId, resets only this row to pending, and the loop goes on with the
                        // next row.
                        Upload(recordings[i], recordings[i].path);
                    }
                    catch (Exception)
                    {
                        System.Windows.MessageBox.Show(recordings[i].path + "解析失败");
                        ChangeConvertStatus(recordings[i], "-1");
                    }
                }
                // The button comes back once every file is uploaded and has its task.
                Dispatcher.Invoke(() => convertBtn.IsEnabled = true);

            }));
            thread.Start();
        }

        /// <summary>
        /// Maps a status code to the stored status and its tooltip text: "-1" is pending, "0" is
        /// converting and "1" is done. Any other code changes nothing. Moving back to "-1" leaves
        /// action as it was.
        /// </summary>
        private void ChangeConvertStatus(Recording recording, string status)
        {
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
                // This also sets action to "1", which makes the item template hide the grey close
                // and folder icons and show the red delete, preview and download icons.
                recording.action = "1";
            }
        }

        /// <summary>
        /// Uploads the local file to OSS and hands the returned address to getTaskId. The object
        /// key is web2/music/ followed by the local year, month and day without zero padding (March
        /// gives "3"). Next comes the user id joined directly to the UTC seconds since 1970, a
        /// double that can carry a fraction, and then a fixed .mp3 suffix whatever the source
        /// format is.
        /// </summary>
        private void Upload(Recording recording, string filePath)
        {
            DateTime timenow = DateTime.Now;
            Uri url = AliyunOssUtil.upload("web2/music/" + timenow.Year.ToString() + "/" + timenow.Month.ToString() + "/" + timenow.Day.ToString() + "/" + APP.UserId + (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds.ToString() + ".mp3", filePath, false);
            getTaskId(recording, url.ToString());
        }

        /// <summary>
        /// Creates a recognition task for the audio at url and starts polling it; an empty or null
        /// url returns "" without contacting the service. The request asks for one channel and no
        /// speaker diarization, and the call blocks the calling thread.
        /// </summary>
        public string getTaskId(Recording recording, string url)
        {
            if (url == "" || null == url)
            {
                return "";
            }
            Credential cred = new Credential
            {
                SecretId = APP.TxRecordID,
                SecretKey = APP.TxRecordKey
            };
            ClientProfile clientProfile = new ClientProfile();
            HttpProfile httpProfile = new HttpProfile();
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            AsrClient client = new AsrClient(cred, "", clientProfile);
            CreateRecTaskRequest req = new CreateRecTaskRequest();
            req.EngineModelType = "16k_zh";
            req.ChannelNum = 1;
            req.SpeakerDiarization = 0;
            req.SpeakerNumber = 0;
            req.ResTextFormat = 0;
            req.SourceType = 0;
            req.Url = url;

            // The response is turned back into JSON and read by path, so a response without
            // Data.TaskId throws here, before any polling starts.
            CreateRecTaskResponse resp = client.CreateRecTaskSync(req);
            Newtonsoft.Json.Linq.JObject createResult;
            createResult = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(AbstractModel.ToJsonString(resp));

            string taskId = createResult["Data"]["TaskId"].ToString();
            // DescribeTaskStatus is async void, so this call returns at its first await. The task
            // id then comes back while polling goes on in the background.
            DescribeTaskStatus(recording, taskId);
            return taskId;
        }

        /// <summary>
        /// Polls the task once per second until the service reports status "2" or "3". Each call
        /// that sees another status waits a second and then starts a new call without awaiting it.
        /// The chain therefore runs on after its caller has moved on, with no limit on its number
        /// of rounds.
        /// </summary>
        public async void DescribeTaskStatus(Recording recording, string taskId)
        {
            Credential cred = new Credential
            {
                SecretId = APP.TxRecordID,
                SecretKey = APP.TxRecordKey
            };
            ClientProfile clientProfile = new ClientProfile();
            HttpProfile httpProfile = new HttpProfile();
            httpProfile.Endpoint = "asr.tencentcloudapi.com";
            clientProfile.HttpProfile = httpProfile;
            AsrClient client = new AsrClient(cred, "", clientProfile);
            DescribeTaskStatusRequest req = new DescribeTaskStatusRequest();
            // The id arrives as text; it is parsed as a signed 64-bit value and then cast to the
            // unsigned field type.
            req.TaskId = (ulong)Convert.ToInt64(taskId);

            try
            {
                DescribeTaskStatusResponse resp = client.DescribeTaskStatusSync(req);
                Newtonsoft.Json.Linq.JObject statusResult;
                statusResult = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(AbstractModel.ToJsonString(resp));
                // Status "2" is handled as success. The raw result is kept in timedText for SRT
                // output, and text gets a copy with every bracketed run removed, so "[abc]hello"
                // becomes "hello".
                if (statusResult["Data"]["Status"].ToString() == "2")
                {
                    string result = statusResult["Data"]["Result"].ToString();
                    recording.timedText = result;
                    result = System.Text.RegularExpressions.Regex.Replace(result, @"\[[^\]]+\]", "");
                    recording.text = result;
                    ChangeConvertStatus(recording, "1");
                }
                else if (statusResult["Data"]["Status"].ToString() == "3")
                {
                    System.Windows.MessageBox.Show(recording.path + "解析失败");
                    ChangeConvertStatus(recording, "-1");
                }
                else
                {
                    // The chain began on the worker thread, so after the delay the continuation
                    // has no UI context to return to. Later rounds and their status changes run on
                    // thread-pool threads.
                    await Task.Delay(1000);
                    DescribeTaskStatus(recording, taskId);
                }
            }
            catch  {
                // A failed status request or an answer without its fields ends this file's
                // conversion: it goes back to pending, so it can be converted again.
                System.Windows.MessageBox.Show(recording.path + "解析失败");
                ChangeConvertStatus(recording, "-1");
            }

        }

        /// <summary>
        /// Fits outPath to the space left in rightAction after 145 units, capped at 280. Example: a
        /// width of 500 gives 355, which is capped to 280, while a width of 350 gives 205.
        /// </summary>
        private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            double outPathWidth = rightAction.ActualWidth - 145;
            if (outPathWidth > 280)
            {
                outPathWidth = 280;
            }
            outPath.Width = outPathWidth;
        }

    }
}
