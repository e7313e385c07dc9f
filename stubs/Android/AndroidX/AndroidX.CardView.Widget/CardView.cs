// Stand-in of AndroidX: AndroidX.CardView.Widget.CardView, a FrameLayout with rounded corners; it keeps
// its corner radius.
using Android.Content;
using Android.Util;

namespace AndroidX.CardView.Widget
{
    public partial class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The corner radius in pixels.</summary>
        public virtual float Radius { get; set; }
    }
}
