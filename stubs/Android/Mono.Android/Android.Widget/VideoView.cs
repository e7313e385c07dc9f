// Stand-in of Mono.Android: Android.Widget.VideoView. Nothing is shown: it keeps the file and the controller and
// plays through the MediaPlayer stand-in's clock (duration from the file size), so the completion listener is told
// when the video ends; StopPlayback ends it.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class VideoView : View
    {
        public VideoView(Context context) : this(context, null, 0)
        {
        }

        public VideoView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public VideoView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected VideoView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Stand-in: the file given to SetVideoPath.</summary>
        public string VideoPath { get; private set; }

        public MediaController MediaController { get; private set; }

        Android.Media.MediaPlayer.IOnCompletionListener onCompletion;

        /// <summary>
        /// The path is only stored, so a player already made keeps the old file until StopPlayback;
        /// Android releases it and opens the new file at once.
        /// </summary>
        public virtual void SetVideoPath(string path) => VideoPath = path;

        public virtual void SetMediaController(MediaController controller) => MediaController = controller;

        public virtual void SetOnCompletionListener(Android.Media.MediaPlayer.IOnCompletionListener l)
        {
            onCompletion = l;
            player?.SetOnCompletionListener(l);
        }

        Android.Media.MediaPlayer player;

        public virtual bool IsPlaying => player != null && player.IsPlaying;

        public virtual void Start()
        {
            if (VideoPath == null)
                return;
            if (player == null)
            {
                var created = new Android.Media.MediaPlayer();
                created.SetDataSource(VideoPath.StartsWith("content:") ? new Android.Content.ContentResolver(Context).FileOf(Android.Net.Uri.Parse(VideoPath)) ?? VideoPath : VideoPath);
                try
                {
                    created.Prepare();
                }
                catch (System.IO.IOException)
                {
                    // A file that fails to prepare makes Start do nothing; Android reports it to
                    // the error listener or shows an error dialog.
                    return;
                }
                created.SetOnCompletionListener(onCompletion);
                player = created;
            }
            player.Start();
        }

        public virtual void Pause()
        {
            if (IsPlaying)
                player.Pause();
        }

        public virtual void StopPlayback()
        {
            player?.Release();
            player = null;
        }
    }
}
