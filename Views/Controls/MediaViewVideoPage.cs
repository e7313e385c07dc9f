/*
 * A media viewer page that plays one video in a VideoView with a MediaController. Playback starts
 * when the page is selected and pauses when it is unselected. When a video finishes, the viewer is
 * asked to move to the next page. Dispose stops playback and detaches the completion listener
 * before disposing the view and controller.
 */
using Android.Content;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class MediaViewVideoPage : MediaViewPageBase, MediaPlayer.IOnCompletionListener
    {
        private VideoView mediaViewerVideoView;
        private MediaController controller;

        public MediaViewVideoPage(Context context) : base(context)
        {
        }

        public MediaViewVideoPage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MediaViewVideoPage(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MediaViewVideoPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Expects the inflated layout to contain MediaViewerVideoView. Otherwise FindViewById
        /// returns null and the listener call throws.
        /// </summary>
        protected override void InitializeChild()
        {
            mediaViewerVideoView = FindViewById<VideoView>(Resource.Id.MediaViewerVideoView);
            mediaViewerVideoView.SetOnCompletionListener(this);
            PopulatingMediaView(this.fileUri);
        }

        /// <summary>
        /// The progress bar is shown and hidden within this one synchronous call, not when the
        /// video is ready. SetVideoPath only queues the source, and errors while setting up are
        /// swallowed.
        /// </summary>
        private void PopulatingMediaView(string fileUri)
        {
            try
            {
                this.mediaViewerProgressBar.Visibility = Android.Views.ViewStates.Visible;

                mediaViewerVideoView.SetVideoPath(fileUri);

                controller = new MediaController(this.mainActivity);
                this.mediaViewerVideoView.SetMediaController(controller);
            }
            catch { }
            finally
            {
                // Touching the progress bar is skipped once the page is disposed.
                if (!this.isDisposed)
                {
                    this.mediaViewerProgressBar.Visibility = Android.Views.ViewStates.Gone;
                }
            }
        }

        public override void OnSelection()
        {
            // Resumes from the current position after an earlier pause.
            this.mediaViewerVideoView?.Start();
        }

        public override void OnUnselection()
        {
            PausePlayingVideo();
        }

        private void OnMoveBackOrMinimizeShell()
        {
            this.PausePlayingVideo();
        }

        private void PausePlayingVideo()
        {
            this.mediaViewerVideoView?.Pause();
        }

        /// <summary>
        /// A finished video moves the viewer to its next page, which gives continuous play through
        /// the list.
        /// </summary>
        void MediaPlayer.IOnCompletionListener.OnCompletion(MediaPlayer mp)
        {
            this.mediaViewer.MoveToNextPageOnContinuousPlay();
        }

        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed) return;

            if (disposing)
            {
                if (this.mediaViewerVideoView != null)
                {
                    try
                    {
                        // Playback is stopped only if it is running. The completion listener is
                        // detached afterwards, so disposal cannot trigger a page move.
                        if (this.mediaViewerVideoView.IsPlaying)
                        { this.mediaViewerVideoView.StopPlayback(); }
                    }
                    catch { }



                    try
                    {
                        this.mediaViewerVideoView?.SetOnCompletionListener(null);
                    }
                    catch { }

                    try
                    {
                        this.mediaViewerVideoView?.Dispose();
                    }
                    catch { }

                    this.controller?.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
