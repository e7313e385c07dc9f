// Stand-in of Mono.Android: Android.Views.View, the base of every view. It keeps its state; nothing is drawn.
namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) : this(context, null, 0)
        {
        }

        public View(Android.Content.Context context, Android.Util.IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public View(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr)
        {
            Context = context;
        }

        public View(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr)
        {
        }

        protected View(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Android.Content.Context Context { get; private set; }
    }
}
