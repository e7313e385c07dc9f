/*
 * Wraps an Android MediaPlayer that plays one audio URI and exposes it through the playback
 * contract of PlaybackControlDataBase. Preparation is lazy: the first PrepareAndStartMediaAsync
 * call resets the player, loads the URI through the activity's application context and prepares it
 * synchronously, and the prepared flag lets later calls go straight to starting. The query and
 * control methods catch every exception and fall back to neutral values: position 0, duration -1,
 * not playing, or no action. Dispose only drops the references to the activity and player.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using Android.Media;

namespace Com.TalmeRex.Launcher.WinX.Data.MediaPlayback
{
    public class AudioPlaybackControlData : PlaybackControlDataBase, IMediaPlaybackControlData, IDisposable
    {
        private MainActivityBase? mainActivity;
        private MediaPlayer? audioMediaPlayer;
        private string? fileUri;
        private bool disposedValue;

        /// <summary>
        /// Set only after Prepare succeeds; while it is false, each PrepareAndStartMediaAsync call
        /// resets the player and loads the source again.
        /// </summary>
        private bool prepared;

        public AudioPlaybackControlData(MainActivityBase? mainActivity, MediaPlayer? audioMediaPlayer, string? fileUri)
        {
            this.mainActivity = mainActivity;
            this.audioMediaPlayer = audioMediaPlayer;
            this.fileUri = fileUri;
        }

        public override int GetCurrentMediaPosition()
        {
            try
            {
                return audioMediaPlayer!.CurrentPosition;

            }
            catch
            {
                // Any failure, including a player reference already cleared by Dispose, reports
                // the start of the media.
                return 0;
            }
        }

        public override int GetMediaDuration()
        {
            try
            {
                return audioMediaPlayer!.Duration;
            }
            catch
            {
                // The base class turns -1 into an empty display string, so a failed read shows no
                // duration.
                return -1;
            }
        }

        public override void PauseMedia()
        {
            try
            {
                audioMediaPlayer!.Pause();
            }
            catch
            {

            }
        }

        public override async Task PrepareAndStartMediaAsync(bool startMedia)
        {
            if (!prepared)
            {
                // Reset puts the player back in its idle state, which SetDataSource needs before a
                // new source can be set.
                audioMediaPlayer!.Reset();
                var audioUrl = Android.Net.Uri.Parse(fileUri!);
                await audioMediaPlayer.SetDataSourceAsync(mainActivity!.ApplicationContext!, audioUrl!);
                try
                {
                    // If Prepare throws, prepared stays false and the next call retries the whole
                    // reset-and-load sequence.
                    audioMediaPlayer.Prepare();
                    prepared = true;
                }
                catch
                {

                }
            }
            // The 100 ms wait runs on every call, even when preparation was skipped or startMedia
            // is false.
            await Task.Delay(100);
            try
            {
                // With startMedia false the call only loads and prepares the file.
                if (startMedia)
                {
                    audioMediaPlayer!.Start();
                }
            }
            catch
            {

            }
        }

        public override void StartMedia()
        {
            try
            {
                // The returned task is not awaited, so this method returns before preparation and
                // Start have finished.
                PrepareAndStartMediaAsync(true);
            }
            catch
            {

            }
        }

        public override bool IsPlaying()
        {
            try
            {
                return audioMediaPlayer!.IsPlaying;
            }
            catch
            {
                return false;
            }
        }

        public override void SeekMediaPositionTo(int newPosition)
        {
            try
            {
                audioMediaPlayer!.SeekTo(newPosition);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="disposing"></param> 
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // After the references are cleared, every control method lands in its catch block
                // and returns its fallback.
                if (disposing)
                {
                    mainActivity = null;
                    audioMediaPlayer = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
