/*
 * Audio page of the media viewer: it owns a MediaPlayer, wraps it with the file URI in an
 * AudioPlaybackControlData and hands that to an embedded MediaPlaybackControl, which prepares and
 * starts playback. Selecting the page starts playback and leaving it pauses, both through the
 * control, and when the player reaches the end the viewer is asked to move to the next page.
 * Disposal stops and releases the player.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data.MediaPlayback;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Android.Media;
using System;
using System.Threading.Tasks;
using Android.Util;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class MediaViewAudioPage : MediaViewPageBase, MediaPlayer.IOnCompletionListener
    {
        private FrameLayout audioViewFrameLayout;
        private MediaPlayer audioMediaPlayer;
        private MediaPlaybackControl audioPlaybackControl;
        private AudioPlaybackControlData audioPlaybackControlData;

        public MediaViewAudioPage(Context context) : base(context)
        {
        }

        public MediaViewAudioPage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MediaViewAudioPage(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MediaViewAudioPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Called from the base Initialize after the file fields are set; the control must be
        /// initialized before data is given to it, and loading is started without being awaited, so
        /// this returns before the audio is ready.
        /// </summary>
        protected override void InitializeChild()
        {
            this.audioViewFrameLayout = this.FindViewById<FrameLayout>(Resource.Id.mediaviewer_audio_view);
            this.audioMediaPlayer = new MediaPlayer();
            this.audioMediaPlayer.SetOnCompletionListener(this);

            this.audioPlaybackControl = this.FindViewById<MediaPlaybackControl>(Resource.Id.mediaviewer_audioplayback_control);
            InitializePlaybackControls();
            this.TryPopulatingMediaViewAsync(this.fileUri, this.mediaType);
        }

        /// <summary>
        /// SetDataAndPlayAsync catches its own errors, so a failed start still returns true here;
        /// only errors while building the data or changing visibility give false. The progress bar
        /// is hidden in finally unless the page was disposed meanwhile.
        /// </summary>
        private async Task<bool> TryPopulatingMediaViewAsync(string fileUri, StorageMediaType storageMediaType)
        {
            try
            {
                this.mediaViewerProgressBar.Visibility = ViewStates.Visible;
                this.audioViewFrameLayout.Visibility = ViewStates.Visible;
                this.audioPlaybackControlData = new AudioPlaybackControlData(this.mainActivity, this.audioMediaPlayer, fileUri);
                await this.audioPlaybackControl.SetDataAndPlayAsync(this.audioPlaybackControlData);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (!this.isDisposed)
                {
                    this.mediaViewerProgressBar.Visibility = ViewStates.Gone;
                }
            }
        }

        private void InitializePlaybackControls()
        {
            this.audioPlaybackControl.Initialize();
        }

        private void StartPlayingAudio()
        {
            if (this.audioPlaybackControl != null)
            {
                this.audioPlaybackControl.Start();
            }
        }

        private void PausePlayingAudio()
        {
            if (this.audioPlaybackControl != null)
            {
                this.audioPlaybackControl.Pause();
            }
        }

        /// <summary>
        /// Called by the player when the track ends.
        /// </summary>
        void MediaPlayer.IOnCompletionListener.OnCompletion(MediaPlayer mp)
        {
            this.mediaViewer.MoveToNextPageOnContinuousPlay();
        }

        public override void OnSelection()
        {
            this.StartPlayingAudio();
        }

        public override void OnUnselection()
        {
            this.PausePlayingAudio();
        }

        private void OnMoveBackOrMinimizeShell()
        {
            this.PausePlayingAudio();
        }

        /// <summary>
        /// Each player teardown step has its own try, so a failure while stopping or releasing does
        /// not skip the later steps; the order is stop, detach listener, release, dispose, then the
        /// control and its data. base.Dispose then marks the page disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.audioMediaPlayer != null)
                {
                    try
                    {
                        if (this.audioMediaPlayer.IsPlaying)
                        {
                            audioMediaPlayer.Stop();
                        }
                    }
                    catch { }
                    try { this.audioMediaPlayer?.SetOnCompletionListener(null); }catch { }
                    try { this.audioMediaPlayer.Release(); }catch { }
                    try { this.audioMediaPlayer.Dispose(); } catch {}
                    try { this.audioPlaybackControl?.Dispose(); } catch {}
                    this.audioPlaybackControlData?.Dispose();
                    this.audioPlaybackControl = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
