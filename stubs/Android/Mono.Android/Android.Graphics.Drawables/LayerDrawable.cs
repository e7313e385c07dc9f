// Stand-in of Mono.Android: Android.Graphics.Drawables.LayerDrawable (a <layer-list>): it keeps its layers and
// draws them in order.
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
}
