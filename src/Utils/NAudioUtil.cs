/*
 * Singleton player for previewing audio, tied to the main window. If a clip is still playing, Play
 * first stops it and tells the window to reset its preview state, then starts the new clip. When a
 * clip ends, the stop handler releases the device and reader and makes the same StopPlay call.
 * DisPose also deletes the local preview file 试听.mp3 from the base directory.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace PeltaVio.Utils
{
    public class NAudioUtil
    {
        private IWavePlayer player;
        private MediaFoundationReader reader;
        private string _url;
        private bool _isPlaying = false;
        /// <summary>
        /// Looked up once, when the singleton is created at the first Instance access; it is null
        /// if no MainWindow is open at that time.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private static readonly NAudioUtil instance = new NAudioUtil();

        private NAudioUtil()
        {
            player = new WaveOutEvent();
        }
        public void Play(string url)
        {

            try
            {
                _url = url;
                //针对2次以上播放的时 前一次播放时预览试听按钮状态改为停止播放
                if (player.PlaybackState != PlaybackState.Stopped)
                {
                    // The old player's stop must not release the new one.
                    player.PlaybackStopped -= OnPlaybackStopped;
                    // When the previous clip ended on its own, OnPlaybackStopped has already
                    // released it, so this cleanup covers only a clip that is still playing or
                    // paused.
                    reader?.Dispose();
                    player?.Stop();
                    player?.Dispose();
                    _mainWindow.StopPlay(null, null);
                }

                // Any failure while creating or starting the new player lands in the catch, which
                // releases what exists and shows a generic failure message.
                reader = new MediaFoundationReader(url);
                player = new WaveOutEvent();
                player.Init(reader);
                player.PlaybackStopped += OnPlaybackStopped;
                player?.Play();
                _isPlaying = true;
            }
            catch (Exception)
            {
                reader?.Dispose();
                player?.Stop();
                player?.Dispose();
                MessageBox.Show("生成失败！");
            }
        }

        public void DisPose()
        {
            if (player != null)
            {
                reader?.Dispose();
                player?.Stop();
                player?.Dispose();
                _isPlaying = false;
                string previewPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
                // DeletePath ignores deletion errors.
                DeletePath(previewPath);//删除本地音频资源
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Also runs after DisPose's Stop, because DisPose keeps the subscription. Play
            // unsubscribes first and calls StopPlay itself.
            reader?.Dispose();
            player?.Stop();
            player?.Dispose();
            //通知资源试听停止
            _mainWindow.StopPlay(null, null);
        }

        public static NAudioUtil Instance => instance;

        /// <summary>
        /// Removes the file if it is present and swallows any error, such as the file still being
        /// open.
        /// </summary>
        public static void DeletePath(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
