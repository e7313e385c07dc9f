// Stand-in of Mono.Android: Android.Widget.MediaController, the play/pause bar of a VideoView (kept, not drawn).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class MediaController : FrameLayout
    {
        public MediaController(Context context) : this(context, null)
        {
        }

        public MediaController(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected MediaController(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual View Anchor { get; private set; }

        public virtual void SetAnchorView(View view) => Anchor = view;

        public virtual bool IsShowing { get; private set; }

        /// <summary>
        /// Stays showing until Hide; Android's Show() hides again after a three second default
        /// timeout.
        /// </summary>
        public virtual void Show() => IsShowing = true;

        public virtual void Hide() => IsShowing = false;
    }
}
