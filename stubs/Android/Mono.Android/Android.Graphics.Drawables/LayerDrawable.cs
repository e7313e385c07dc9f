// Stand-in of Mono.Android: Android.Graphics.Drawables.LayerDrawable (a <layer-list>) and AdaptiveIconDrawable
// (background and foreground layers of an app icon). They keep their layers and draw them in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Graphics.Drawables
{
    public partial class LayerDrawable : Drawable
    {
        readonly List<Drawable> layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = (layers ?? Array.Empty<Drawable>()).ToList();
        }

        public int NumberOfLayers => layers.Count;

        public Drawable GetDrawable(int index) => layers[index];

        public bool SetDrawable(int index, Drawable drawable)
        {
            layers[index] = drawable;
            return true;
        }

        public int AddLayer(Drawable drawable)
        {
            layers.Add(drawable);
            return layers.Count - 1;
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            foreach (var layer in layers)
                layer?.SetBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
        }

        public override int IntrinsicWidth => layers.Count == 0 ? -1 : layers.Max(l => l?.IntrinsicWidth ?? -1);

        public override int IntrinsicHeight => layers.Count == 0 ? -1 : layers.Max(l => l?.IntrinsicHeight ?? -1);

        public override void Draw(Canvas canvas)
        {
            foreach (var layer in layers)
                layer?.Draw(canvas);
        }
    }

    public partial class AdaptiveIconDrawable : Drawable
    {
        public AdaptiveIconDrawable(Drawable backgroundDrawable, Drawable foregroundDrawable)
        {
            Background = backgroundDrawable;
            Foreground = foregroundDrawable;
        }

        public Drawable Background { get; }

        public Drawable Foreground { get; }

        public Drawable Monochrome { get; set; }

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
