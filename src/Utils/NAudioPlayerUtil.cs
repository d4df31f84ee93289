/*
 * Singleton player for single clips. Play swaps in a new output device and reader. When a clip
 * played as a synthesis result stops, the handler sets Delegate_PlayStopped.Send to "0" so
 * listeners learn it ended. DisPose stops playback and sets _isSwitchPlayer, which keeps that stop
 * from being reported until the next Play.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using PeltaVio.Common;
using System.Windows;

namespace PeltaVio.Utils
{
    public class NAudioPlayerUtil
    {
        private IWavePlayer player;
        private MediaFoundationReader reader;
        private bool _isPlaying = false;
        private bool _isSwitchPlayer = true;
        private bool _isSynth = false;//是否是合成
        private static readonly NAudioPlayerUtil instance = new NAudioPlayerUtil();

        private NAudioPlayerUtil()
        {
            player = new WaveOutEvent();
        }

        public void Play(string url, bool isSynth = false)
        {
            // Cleared first so that the stop of the clip started here gets reported.
            _isSwitchPlayer = false;
            _isSynth = isSynth;
            // The old player is released without a stop notice; the new clip's stop is reported.
            player.PlaybackStopped -= OnPlaybackStopped;
            if (player.PlaybackState != PlaybackState.Stopped)
            {
                player?.Stop();
            }
            player?.Dispose();
            reader?.Dispose();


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
                _isPlaying = false;
                _isSwitchPlayer = true;
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Stops of plain, non-synthesis playback are not reported.
            if (!_isSynth)// 不是合成
            {
                return;
            }

            else
            {//是合成
                if (_isSwitchPlayer)
                    return;


                if (_isPlaying == true)
                {
                    Delegate_PlayStopped.Send = "0";
                }
            }



        }

        public static NAudioPlayerUtil Instance => instance;
    }
}
