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

        LayoutInflater inflater;

        /// <summary>The layout inflater of this context (views it inflates get this context, e.g. the activity).</summary>
        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
                return inflater ??= LayoutInflater.From(this);
            return base.GetSystemService(name);
        }
    }
}
