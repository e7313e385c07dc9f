// Stand-in of Mono.Android: Android.Views.InputMethods.InputMethodManager (Context.InputMethodService). There is no
// keyboard on screen; it keeps whether the app asked for it and for which view.
namespace Android.Views.InputMethods
{
    public partial class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        InputMethodManager()
        {
        }

        /// <summary>Stand-in: the view the keyboard was last shown for, while it is shown.</summary>
        public View KeyboardTarget { get; private set; }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            KeyboardTarget = view;
            return true;
        }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            bool wasShown = KeyboardTarget != null;
            KeyboardTarget = null;
            return wasShown;
        }
    }

    [System.Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [System.Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [System.Flags]
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeMaskAction = 255,
        ImeFlagNoExtractUi = 268435456,
        ImeFlagNoFullscreen = 33554432,
    }
}
