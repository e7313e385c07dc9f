// Stand-in of Mono.Android: Android.Views.ViewGroup, a view that holds children.
namespace Android.Views
{
    public abstract partial class ViewGroup : View
    {
        protected ViewGroup(Android.Content.Context context) : base(context)
        {
        }

        protected ViewGroup(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
