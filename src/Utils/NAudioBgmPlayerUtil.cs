/*
 * Singleton background-music player that loops one track. Play replaces the output device and
 * reader with new ones for the URL. When playback stops while _isPlaying is still set, the stop
 * handler calls Play again with the same URL. DisPose clears _isPlaying, which ends the loop.
 */
using NAudio.Wave;
using System.Windows;
using System.Windows.Threading;

namespace PeltaVio.Utils
{
    public class NAudioBgmPlayerUtil
    {
        private IWavePlayer player;
        private MediaFoundationReader reader;
        private string _url;
        /// <summary>
        /// Set to true by each Play; only DisPose sets it back to false.
        /// </summary>
        private bool _isPlaying = false;
        private static readonly NAudioBgmPlayerUtil instance = new NAudioBgmPlayerUtil();

        private NAudioBgmPlayerUtil()
        {
            player = new WaveOutEvent();
        }
        public void Play(string url)
        {
            _url = url;
            // The old player's stop must not start the music again.
            player.PlaybackStopped -= OnPlaybackStopped;
            if (player.PlaybackState != PlaybackState.Stopped)
            {
                player?.Stop();
            }
            player?.Dispose();
            reader?.Dispose();

            // Opening the reader can throw for a bad URL, and by then the old player is already
            // disposed.
            reader = new MediaFoundationReader(url);
            player = new WaveOutEvent();
            player.Init(reader);
            player.PlaybackStopped += OnPlaybackStopped;
            player?.Play();
            _isPlaying = true;
        }

        public void DisPose()
        {
            if (player != null)
            {
                player?.Stop();
                player?.Dispose();
                reader?.Dispose();
                _isPlaying = false;
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (_isPlaying == true)
            {
                Play(_url);
            }
        }

        public static NAudioBgmPlayerUtil Instance => instance;
    }
}
