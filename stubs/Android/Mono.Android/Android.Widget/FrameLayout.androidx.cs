// Stand-in of Mono.Android: Android.Widget.FrameLayout — minimal partial declaration added by the androidx helper so that
// the AndroidX stand-in compiles before the owner's version is merged; the owner's file replaces it.
namespace Android.Widget
{
    public partial class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Android.Content.Context context) : base(context)
        {
        }

        public FrameLayout(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected FrameLayout(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
