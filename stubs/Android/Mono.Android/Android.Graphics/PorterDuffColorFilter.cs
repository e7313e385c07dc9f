// Stand-in of Mono.Android: Android.Graphics.PorterDuffColorFilter, a colour filter compositing one colour with a mode.
namespace Android.Graphics
{
    public partial class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }

        public PorterDuff.Mode Mode { get; }

        internal override int Apply(int color) => PorterDuff.Composite(Color.ToArgb(), color, Mode);
    }
}
