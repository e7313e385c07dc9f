// Placeholder, NOT part of the final stand-in: the few types and members of OTHER helpers' namespaces
// (views: Android.Views/Android.Widget/Android.Content.Res; android: Android.Net/Android.Graphics/
// ContentResolver) that helper "core"'s files call, declared here only so that the h-core branch builds alone.
// DELETE THIS FILE AT MERGE: the owners' real declarations (same Xamarin signatures) replace it.
namespace Android.Net
{
    public partial class Uri
    {
        public static Uri Parse(string uriString) => throw new System.NotSupportedException("placeholder");

        public partial class Builder
        {
            public Builder AppendEncodedPath(string newSegment) => this;
        }
    }
}

namespace Android.Views
{
    public partial class LayoutInflater
    {
        public static LayoutInflater From(Android.Content.Context context) => null;

        public View Inflate(int resource, ViewGroup root) => null;
    }

    public partial class Window
    {
        public void SetContentView(View view)
        {
        }

        public View DecorView => null;

        public View FindViewById(int id) => null;

        public T FindViewById<T>(int id) where T : View => null;

        public View CurrentFocus => null;
    }

    public partial class View
    {
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public partial class ViewGroup
    {
        public partial class LayoutParams
        {
        }
    }

    public partial class KeyEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
        }

        public KeyEventActions Action => default;

        public Keycode KeyCode => default;
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public enum Keycode
    {
        Back = 4,
    }

    [System.Flags]
    public enum MetaKeyStates
    {
        CtrlOn = 4096,
        CtrlLeftOn = 8192,
    }

    [System.Flags]
    public enum SoftInput
    {
        AdjustNothing = 48,
    }

    public partial interface IWindowManager
    {
    }
}

namespace Android.Stub
{
    public static class ViewTree
    {
        public static void AddWindow(Android.Views.View root, object owner = null)
        {
        }

        public static void RemoveWindow(Android.Views.View root)
        {
        }

        public static object SystemService(Android.Content.Context context, string name) => null;
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public string GetString(int id) => null;

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => null;

        public Android.Graphics.Color GetColor(int id) => default;

        public Theme NewTheme() => null;

        public partial class Theme
        {
            public virtual void ApplyStyle(int resId, bool force)
            {
            }
        }

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => null;
    }

    public partial class Configuration
    {
    }
}

namespace Android.Content
{
    public partial class ContentResolver
    {
    }
}

namespace Android.Graphics
{
    public partial class Rect
    {
    }

    public partial class Bitmap
    {
        public int Width => 0;

        public int Height => 0;

        public int GetPixel(int x, int y) => 0;
    }

    public partial struct Color
    {
    }

    public partial class ColorObject
    {
        public static ColorObject ValueOf(int color) => null;
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable
    {
    }

    public partial class Icon
    {
    }
}

namespace Android.Widget
{
    public partial class RemoteViews
    {
    }
}
