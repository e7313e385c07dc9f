// Stand-in of Mono.Android: Android.Graphics.Drawables.StateListDrawable (a <selector>): it keeps its
// (state set, drawable) pairs and picks the first that matches the current state as Current.
using System.Collections.Generic;
using System.Linq;

namespace Android.Graphics.Drawables
{
    public partial class StateListDrawable : Drawable
    {
        readonly List<(int[] states, Drawable drawable)> items = new List<(int[], Drawable)>();
        Drawable current;

        public StateListDrawable()
        {
        }

        public void AddState(int[] stateSet, Drawable drawable)
        {
            if (drawable == null)
                return;
            items.Add((stateSet ?? new int[0], drawable));
            OnStateChange(GetState());
        }

        protected override bool OnStateChange(int[] state)
        {
            // A required state is a positive id; a negative id means "must not be set".
            var chosen = items.FirstOrDefault(item => item.states.All(s => s > 0 ? state.Contains(s) : !state.Contains(-s))).drawable;
            bool changed = chosen != current;
            current = chosen;
            current?.SetBounds(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
            return changed;
        }

        protected override void OnBoundsChange(Rect bounds) => current?.SetBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);

        public override Drawable Current => current ?? this;

        public override int IntrinsicWidth => current?.IntrinsicWidth ?? -1;

        public override int IntrinsicHeight => current?.IntrinsicHeight ?? -1;

        public override void Draw(Canvas canvas) => current?.Draw(canvas);
    }
}
