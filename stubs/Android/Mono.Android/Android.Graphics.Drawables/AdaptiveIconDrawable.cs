// Stand-in of Mono.Android: Android.Graphics.Drawables.AdaptiveIconDrawable, the background and foreground layers of an app icon.
namespace Android.Graphics.Drawables
{
    public partial class AdaptiveIconDrawable : Drawable
    {
        public AdaptiveIconDrawable(Drawable backgroundDrawable, Drawable foregroundDrawable)
        {
            Background = backgroundDrawable;
            Foreground = foregroundDrawable;
        }

        public Drawable Background { get; }

        public Drawable Foreground { get; }

        protected override void OnBoundsChange(Rect bounds)
        {
            Background?.SetBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
            Foreground?.SetBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
        }

        // An adaptive icon is 108dp with a 72dp visible part; at density 1 that is 108 pixels.
        public override int IntrinsicWidth => 108;

        public override int IntrinsicHeight => 108;

        public override void Draw(Canvas canvas)
        {
            Background?.Draw(canvas);
            Foreground?.Draw(canvas);
        }
    }
}
