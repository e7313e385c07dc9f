// Stand-in of Mono.Android: Android.Widget.VideoView. Nothing plays here: it keeps the file, the playing state and
// the controller; StopPlayback ends it.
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

        public virtual void SetVideoPath(string path) => VideoPath = path;

        public virtual void SetMediaController(MediaController controller) => MediaController = controller;

        public virtual void SetOnCompletionListener(Android.Media.MediaPlayer.IOnCompletionListener l) => onCompletion = l;

        public virtual bool IsPlaying { get; private set; }

        public virtual void Start() => IsPlaying = VideoPath != null;

        public virtual void Pause() => IsPlaying = false;

        public virtual void StopPlayback() => IsPlaying = false;
    }
}
