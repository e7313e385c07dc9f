// Stand-in of AndroidX: AndroidX.Core.Content.Resources.ResourcesCompat, the compatibility helpers of
// Resources.
using Android.Content;
using Android.Graphics;

namespace AndroidX.Core.Content.Resources
{
    public sealed partial class ResourcesCompat : Java.Lang.Object
    {
        ResourcesCompat()
        {
        }

        /// <summary>The font resource of the app (Resources/font), as a Typeface.</summary>
        public static Typeface GetFont(Context context, int id)
        {
            return context.Resources.GetFont(id);
        }
    }
}
