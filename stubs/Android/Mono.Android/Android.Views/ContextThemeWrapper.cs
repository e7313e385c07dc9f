// Stand-in of Mono.Android: Android.Views.ContextThemeWrapper.
namespace Android.Views
{
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper(Android.Content.Context baseContext) : base(baseContext)
        {
        }

        protected ContextThemeWrapper(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
