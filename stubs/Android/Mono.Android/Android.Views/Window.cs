// Stand-in of Mono.Android: Android.Views.Window, the window of an activity or dialog: a decor view (a frame the
// size of the display) that holds the content view. Its owner (activity, dialog) creates it and shows it with
// Android.Stub.ViewTree.AddWindow(DecorView, owner).
using Android.Content;

namespace Android.Views
{
    public partial class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }

        View decorView;

        /// <summary>The root of the window's views (created on first use).</summary>
        public virtual View DecorView => decorView ??= CreateDecor();

        View CreateDecor()
        {
            var decor = new Android.Widget.FrameLayout(Context);
            decor.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            return decor;
        }

        public virtual void SetContentView(View view)
        {
            var decor = (ViewGroup)DecorView;
            decor.RemoveAllViews();
            decor.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public virtual void SetContentView(int layoutResID)
        {
            var decor = (ViewGroup)DecorView;
            decor.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, decor, true);
        }

        public virtual T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);

        public virtual View FindViewById(int id) => DecorView.FindViewById(id);

        public virtual View CurrentFocus => DecorView.FindFocus();

        public virtual WindowManagerFlags Flags { get; private set; }

        public virtual void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public virtual void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
    }
}
