// Stand-in of AndroidX: AndroidX.AppCompat.Widget.AppCompatSeekBar, a SeekBar with AppCompat tinting
// (nothing is drawn, so it adds nothing to the SeekBar).
using Android.Content;
using Android.Util;

namespace AndroidX.AppCompat.Widget
{
    public partial class AppCompatSeekBar : Android.Widget.SeekBar
    {
        public AppCompatSeekBar(Context context) : base(context)
        {
        }

        public AppCompatSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
