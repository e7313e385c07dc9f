// Stand-in of AndroidX: AndroidX.Core.Content.ContextCompat, the compatibility helpers of Context; they
// read the app's resources through the context.
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.StandIn;

namespace AndroidX.Core.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        protected ContextCompat()
        {
        }

        public static Drawable GetDrawable(Context context, int id)
        {
            return context.GetDrawable(id);
        }

        /// <summary>The colour resource as an ARGB int.</summary>
        public static int GetColor(Context context, int id)
        {
            return context.GetColor(id).ToArgb();
        }
    }
}
