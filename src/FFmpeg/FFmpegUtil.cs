/*
 * Runs the ffmpeg.exe in the application's base directory to edit audio files. Each operation
 * builds an argument string, starts ffmpeg with no window, blocks the calling thread until it
 * exits, then hands the output to Finish on exit code 0 or, after a 500 ms pause, closes the
 * loading view, stops playback and shows a failure box. UI work goes through the application
 * dispatcher. Several operations take a type defaulting to "0": "1" stops current playback first
 * and plays the result, any other value ends with a completion message. Format, ExtractAudio and
 * Md5 take no type and always end with the message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using PeltaVio.Utils;
using System.Windows;
using System.IO;

namespace PeltaVio.FFmpeg
{
    public class FFmpegUtil
    {
        private Process myProcess;
        private TaskCompletionSource<bool> eventHandled;
        //ffmpeg路径
        private static string ffmpegPath = AppDomain.CurrentDomain.BaseDirectory + @"ffmpeg.exe";

        /// <summary>
        /// 剪切音频
        /// </summary>
        /// <param name="inputFile">输入文件</param>
        /// <param name="outputFile">输出文件</param>
        /// <param name="start_time">开始时间(例如:00:05:23.332)</param>
        /// <param name="end_time">结束时间(例如:00:11:23.332)</param>
        public static void CutAudio(string inputFile, string outputFile, string start_time, string end_time, string type = "0")
        {
            // Deletes the preview file through DeletePath before each run; Format, ExtractAudio
            // and Md5 skip this step.
            DeletePath();
            // Only type "1" stops playback before ffmpeg starts, the same type that later plays
            // the output.
            if (type == "1")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopPlay();
                });
            }
            // -y overwrites an existing output; with -ss and -to after -i, ffmpeg decodes from the
            // start and keeps only start_time to end_time, so 00:05:23.332 to 00:11:23.332 yields
            // six minutes.
            string arg = $"-y -i \"{inputFile}\" -ss {start_time} -to {end_time} \"{outputFile}\" ";
            // Standard error is redirected and read asynchronously with no handler attached, which
            // drains ffmpeg's progress output so the pipe cannot fill and stall the process while
            // WaitForExit blocks.
            Process process = new Process();
            process.StartInfo.FileName = ffmpegPath;
            process.StartInfo.Arguments = arg;
            process.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            process.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            process.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            // 启动ffmpeg进程
            process.Start();

            // 开始输出重定向
            process.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            process.WaitForExit();

            // Success is judged by exit code 0 alone; Finish then sleeps on this same thread and
            // sends its own UI work to the dispatcher.
            if (process.ExitCode == 0)
            {
                Finish(type, outputFile);
            }
            else
            {
                // The pause runs on the calling thread; Dispatcher.Invoke then blocks until the
                // loading view is closed, playback stopped and the failure box dismissed.
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            process.Close();
            process.Dispose();
        }

        /// <summary>
        /// 拼接音频
        /// </summary>
        /// <param name="inputFile1">输入文件1路径</param>
        /// <param name="inputFile2">输入文件2路径</param>
        /// <param name="outputFile">输出文件路径</param>
        /// <param name="second">间隔秒</param>
        public static async Task Splicing(string inputFile1, string inputFile2, string outputFile, string second, string type = "0")
        {
            // Declared async but contains no await, so the whole run, including WaitForExit,
            // completes before the finished task is returned.
            DeletePath();
            if (type == "1")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopPlay();
                });
            }

            // Three inputs are joined in order: inputFile1, a silent lavfi source lasting second
            // seconds, then inputFile2, so second "1.5" puts 1.5 s of silence between them.
            // concat=n=3:v=0:a=1 expects three segments with no video and one audio stream,
            // labelled [aout] and mapped as the only output.
            string ffmpegArgs = $"-y -i \"{inputFile1}\" -f lavfi -i \"aevalsrc=0:d={second}\" -i \"{inputFile2}\" -filter_complex \"[0:a][1:a][2:a]concat=n=3:v=0:a=1[aout]\" -map \"[aout]\" \"{outputFile}\"";

            Process p = new Process();
            p.StartInfo.FileName = ffmpegPath;
            p.StartInfo.Arguments = ffmpegArgs;
            p.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            p.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            p.StartInfo.CreateNoWindow = true; // 不创建命令窗口

            p.Start();

            // 开始输出重定向
            p.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            p.WaitForExit();

            if (p.ExitCode == 0)
            {
                Finish(type, outputFile);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            p.Close();
            p.Dispose();
        }

        /// <summary>
        /// 提取音频
        /// </summary>
        /// <param name="inputFilePath">输入路径</param>
        /// <param name="outputFilePath">输出路径</param>
        /// <param name="sampleRate">采样率(8000,16000,24000,32000， 48000，44100等，单位Hz)</param>
        /// <param name="bitRate">比特率（单位Kbps）</param>
        /// <param name="channels">声道（1：单声道，2：立体声）</param>
        public static async Task Extract(string inputFilePath, string outputFilePath, string sampleRate, string bitRate, string channels, string type = "0")
        {
            // Also async with no await, so it runs synchronously like Splicing.
            DeletePath();
            if (type == "1")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopPlay();
                });
            }
            // Numbers are passed as text, so "44100", "128" and "2" give -ar 44100 -b:a 128k -ac
            // 2; the k is appended here, so bitRate must be a bare number of kilobits.
            string ffmpegArgs = $"-y -i \"{inputFilePath}\" -ar {sampleRate} -b:a {bitRate}k -ac {channels} \"{outputFilePath}\"";

            Process p = new Process();
            p.StartInfo.FileName = ffmpegPath;
            p.StartInfo.Arguments = ffmpegArgs;
            p.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            p.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            p.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            p.Start();

            // 开始输出重定向
            p.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            p.WaitForExit();

            if (p.ExitCode == 0)
            {
                Finish(type, outputFilePath);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            p.Close();
            p.Dispose();
        }

        /// <summary>
        /// 音量
        /// </summary>
        /// <param name="inputFilePath">输入路径</param>
        /// <param name="outputFilePath">输出路径</param>
        /// <param name="volume">音量</param>
        public static void Volume(string inputFilePath, string outputFilePath, string volume, string type = "0")
        {
            DeletePath();
            if (type == "1")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopPlay();
                });
            }
            // volume is a gain for ffmpeg's volume filter: "0.5" halves the amplitude and "2"
            // doubles it.
            string ffmpegArgs = $"-y -i \"{inputFilePath}\" -af \"volume={volume}\" \"{outputFilePath}\"";
            Process p = new Process();
            p.StartInfo.FileName = ffmpegPath;
            p.StartInfo.Arguments = ffmpegArgs;
            p.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            p.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            p.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            p.Start();

            // 开始输出重定向
            p.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            p.WaitForExit();

            if (p.ExitCode == 0)
            {
                Finish(type, outputFilePath);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            p.Close();
            p.Dispose();
        }

        /// <summary>
        /// 格式转换
        /// </summary>
        public static void Format(string inputFilePath, string outputFilePath)
        {
            // No codec options are given, so ffmpeg picks the output format from the
            // outputFilePath extension.
            string ffmpegArgs = $"-y -i \"{inputFilePath}\" \"{outputFilePath}\"";

            Process p = new Process();
            p.StartInfo.FileName = ffmpegPath;
            p.StartInfo.Arguments = ffmpegArgs;
            p.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            p.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            p.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            p.Start();

            // 开始输出重定向
            p.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            p.WaitForExit();

            if (p.ExitCode == 0)
            {
                // Passing "2" means this operation never plays the result and always ends with the
                // completion message; it also skips DeletePath and the stop-playback step.
                Finish("2", outputFilePath);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            p.Close();
            p.Dispose();
        }

        /// <summary>
        /// 添加背景音乐
        /// </summary>
        /// <param name="inputFilePath">输入文件路径</param>
        /// <param name="inputBackgroundPath">输入背景音乐文件路径</param>
        /// <param name="outputFilePath">输出文件路径</param>
        /// <param name="audioVolum">主音乐音量</param>
        /// <param name="bgmVolum">背景音效音量</param>
        /// <param name="delay">延迟播放时间</param>
        /// <param name="duration">音频时长</param>
        public static void AddBgm(string inputFilePath, string inputBackgroundPath, string outputFilePath, string audioVolum, string bgmVolum, int delay, int duration,string type = "0")
        {
            DeletePath();
            if (type == "1")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopPlay();
                });
            }
            // adelay takes milliseconds while delay arrives in seconds, so delay 3 gives
            // adelay=3000|3000, one value for each of two channels.
            var delayMilliseconds = delay * 1000;//延迟播放时间
            // Input 0 is the background track and input 1 the main audio. The background gets
            // bgmVolum and is looped indefinitely by aloop before atrim, the main audio is delayed
            // and given audioVolum, and amix with duration=longest runs until the longer of the
            // two ends.
            string ffmpegArgs = string.Format("-i  \"{0}\" -vn -i  \"{1}\"  -vn -y  -filter_complex [0:a]volume={2}[d0];[d0]aloop=loop=-1:size=2e+09[aconcat];[aconcat]atrim=00:{3}[acut];[1]adelay={4}|{5},volume={6}[del1];[acut][del1]amix=2:duration=longest  \"{7}\"", inputBackgroundPath, inputFilePath, bgmVolum, duration, delayMilliseconds, delayMilliseconds, audioVolum, outputFilePath);

            Process ffmpegProcess = new Process();

            ffmpegProcess.StartInfo.FileName = ffmpegPath;
            ffmpegProcess.StartInfo.Arguments = ffmpegArgs;
            ffmpegProcess.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            ffmpegProcess.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            ffmpegProcess.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            ffmpegProcess.Start();

            // 开始输出重定向
            ffmpegProcess.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            ffmpegProcess.WaitForExit();

            if (ffmpegProcess.ExitCode == 0)
            {
                Finish(type, outputFilePath);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            ffmpegProcess.Close();
            ffmpegProcess.Dispose();
        }

        /// <summary>
        /// mp4转换为mp3
        /// </summary>
        /// <param name="inputFilePath">输入mp4文件路径</param>
        /// <param name="outputFilePath">输出mp3文件路径</param>
        public static void ExtractAudio(string inputFilePath, string outputFilePath)
        {
            // -vn drops any video stream and libmp3lame encodes the audio as MP3, whatever
            // extension outputFilePath has.
            string ffmpegArgs = $"-y -i \"{inputFilePath}\" -vn -acodec libmp3lame \"{outputFilePath}\"";

            Process ffmpegProcess = new Process();

            ffmpegProcess.StartInfo.FileName = ffmpegPath;
            ffmpegProcess.StartInfo.Arguments = ffmpegArgs;
            ffmpegProcess.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            ffmpegProcess.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            ffmpegProcess.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            ffmpegProcess.Start();

            // 开始输出重定向
            ffmpegProcess.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            ffmpegProcess.WaitForExit();

            if (ffmpegProcess.ExitCode == 0)
            {
                Finish("2", outputFilePath);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            ffmpegProcess.Close();
            ffmpegProcess.Dispose();
        }

        /// <summary>
        /// 缩短停顿
        /// </summary>
        /// <param name="inputFilePath">输入文件路径</param>
        /// <param name="outputFilePath">输出文件路径</param>
        /// <param name="pause">停顿时长</param>
        public static void Shorten(string inputFilePath, string outputFilePath, int pause,string type = "0")
        {
            DeletePath();
            if (type == "1")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopPlay();
                });
            }
            // ffmpeg的参数:silenceremove(静音去除)
            //stop_duration:静音时长，单位：秒
            //stop_threshold：静音阈值
            var pauseSeconds = (pause*0.001).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // pause is in milliseconds and is formatted with the invariant culture, so 800 gives
            // "0.8" rather than a comma decimal that would break the filter string. With
            // stop_periods=-1, silence is removed throughout the file, where silence means staying
            // below -55 dB for at least that long.
            string ffmpegArgs = $" -y -i \"{inputFilePath}\" -af silenceremove=stop_periods=-1:stop_duration={pauseSeconds}:stop_threshold=-55dB \"{outputFilePath}\" ";

            Process ffmpegProcess = new Process();

            ffmpegProcess.StartInfo.FileName = ffmpegPath;
            ffmpegProcess.StartInfo.Arguments = ffmpegArgs;
            ffmpegProcess.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            ffmpegProcess.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            ffmpegProcess.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            ffmpegProcess.Start();

            // 开始输出重定向
            ffmpegProcess.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            ffmpegProcess.WaitForExit();

            if (ffmpegProcess.ExitCode == 0)
            {
                Finish(type, outputFilePath);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            ffmpegProcess.Close();
            ffmpegProcess.Dispose();
        }

        /// <summary>
        /// 音频MD5处理-改变文件MD5值
        /// </summary>
        /// <param name="inputFilePath">输入文件路径</param>
        /// <param name="outputFilePath">输出文件路径</param>
        public static void Md5(string inputFilePath, string outputFilePath)
        {
            // A new GUID with its dashes removed gives 32 hex digits, written as a metadata tag so
            // each run's output bytes differ from the input and from earlier runs.
            var md5 = Guid.NewGuid().ToString().Replace("-", "");
            string ffmpegArgs = $"-y -i \"{inputFilePath}\" -metadata md5={md5} \"{outputFilePath}\"";

            Process ffmpegProcess = new Process();

            ffmpegProcess.StartInfo.FileName = ffmpegPath;
            ffmpegProcess.StartInfo.Arguments = ffmpegArgs;
            ffmpegProcess.StartInfo.UseShellExecute = false; // 不使用shell启动进程
            ffmpegProcess.StartInfo.RedirectStandardError = true; // 重定向标准错误流到管道
            ffmpegProcess.StartInfo.CreateNoWindow = true; // 不创建命令窗口
            ffmpegProcess.Start();

            // 开始输出重定向
            ffmpegProcess.BeginErrorReadLine();

            // 等待ffmpeg进程结束
            ffmpegProcess.WaitForExit();

            if (ffmpegProcess.ExitCode == 0)
            {
                Finish("2", outputFilePath);
            }
            else
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.StopPlay(null, null);
                    MessageBox.Show($"生成失败！");
                });
            }

            // 关闭进程并释放资源
            ffmpegProcess.Close();
            ffmpegProcess.Dispose();
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public static void DeletePath()
        {
            // Runs on the UI thread via Dispatcher.Invoke and blocks the caller until the deletion
            // call returns; the path is the base directory joined with 试听.mp3.
            Application.Current.Dispatcher.Invoke(() =>
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
                NAudioUtil.DeletePath(file);
            });
        }

        private static void Finish(string type,string output)
        {
            // Waits 500 ms on the calling thread before any UI update, the same pause the failure
            // paths use.
            Thread.Sleep(500);
            // Type "1" closes the loading view, shows the stop button and plays the output file;
            // any other type closes the loading view and reports completion.
            if ("1" == type)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MainWindow.Instance.ShowStopPlayButton();
                    NAudioUtil.Instance.Play(output);
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MainWindow.Instance.CloseLoading();
                    MessageBox.Show("下载完成！");
                });
            }
        }

        /// <summary>
        /// Every call in this class reaches it through Application.Current.Dispatcher.Invoke, so
        /// MainWindow.StopPlay runs on the UI thread.
        /// </summary>
        private static void StopPlay()
        {
            MainWindow window = MainWindow.Instance;
            window.StopPlay(null, null);
        }
    }
}
