/*
 * Shared base for playback controls. Subclasses supply the raw player operations, which work in
 * milliseconds, and the base builds the display and skip members of IMediaPlaybackControlData on
 * top of them. Those members are explicit interface implementations, so they can only be reached
 * through the interface, and the base casts this to call them.
 */
#nullable enable
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Data.MediaPlayback
{
    public abstract class PlaybackControlDataBase : IMediaPlaybackControlData
    {
        public abstract Task PrepareAndStartMediaAsync(bool startMedia);
        public abstract int GetMediaDuration();
        public abstract int GetCurrentMediaPosition();
        public abstract void PauseMedia();
        public abstract void StartMedia();
        public abstract bool IsPlaying();
        public abstract void SeekMediaPositionTo(int newPosition);

        /// <summary>
        /// Both flags are fixed to true, so every subclass reports time-flow and forward/rewind
        /// controls.
        /// </summary>
        bool IMediaPlaybackControlData.ShowTimeFlowControls()
        {
            return true;
        }
        bool IMediaPlaybackControlData.ShowForwardRewindControls()
        {
            return true;
        }
        string IMediaPlaybackControlData.GetMediaDurationDisplayable()
        {
            return ConvertToDisplayableTime(((IMediaPlaybackControlData)this).GetMediaDuration());
        }

        string IMediaPlaybackControlData.GetCurrentMediaPositionDisplayable()
        {
            return ConvertToDisplayableTime(((IMediaPlaybackControlData)this).GetCurrentMediaPosition());
        }

        /// <summary>
        /// Moves 5000 ms and clamps the result to the media's range. Example: with duration 60000
        /// and position 57000, forward gives min(60000, 62000) = 60000; from position 3000,
        /// backward gives max(0, -2000) = 0.
        /// </summary>
        protected int GetNewMediaCurrentPositionMs(bool forward)
        {
            int mediaPlayerDuration = ((IMediaPlaybackControlData)this).GetMediaDuration();
            int mediaPlayerCurrentPosition = ((IMediaPlaybackControlData)this).GetCurrentMediaPosition();

            int newMediaPlayerCurrentPosition = forward ?
                Math.Min(mediaPlayerDuration, mediaPlayerCurrentPosition + 5000) :
                Math.Max(0, mediaPlayerCurrentPosition - 5000);

            return newMediaPlayerCurrentPosition;
        }

        void IMediaPlaybackControlData.ChangeMediaCurrentPosition(bool forward)
        {
            SeekMediaPositionTo(GetNewMediaCurrentPositionMs(forward));
        }

        /// <summary>
        /// Negative input, such as the -1 a failed duration read returns, gives an empty string.
        /// Example: 3725000 ms gives "1:02:05", and 125000 ms gives "02:05" because the hour part
        /// is left out when it is zero.
        /// </summary>
        private static string ConvertToDisplayableTime(int milliSeconds)
        {
            try
            {
                if (milliSeconds < 0)
                {
                    return string.Empty;
                }
                TimeSpan ts = TimeSpan.FromMilliseconds(milliSeconds);
                int hours = ts.Hours;
                int minutes = ts.Minutes;
                int seconds = ts.Seconds;

                if (hours > 0)
                {
                    return $"{hours}:{minutes:00}:{seconds:00}";
                }
                else
                {
                    return $"{minutes:00}:{seconds:00}";
                }
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
