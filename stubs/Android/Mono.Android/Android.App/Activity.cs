// Stand-in of Mono.Android: Android.App.Activity.
namespace Android.App
{
    public partial class Activity : Android.Views.ContextThemeWrapper
    {
        public Activity() : base(null)
        {
        }

        protected Activity(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
