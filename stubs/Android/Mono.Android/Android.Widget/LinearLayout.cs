// Stand-in of Mono.Android: Android.Widget.LinearLayout, children in a row or a column (kept, not measured).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : this(context, null, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (attrs is XmlAttributeSet set)
            {
                // Only orientation and gravity are read here; weightSum, baselineAligned and other
                // attributes are ignored, unlike Android.
                if (set.GetFrameworkValue("orientation") == "vertical")
                    Orientation = Orientation.Vertical;
                string gravity = set.GetFrameworkValue("gravity");
                if (gravity != null)
                    Gravity = GravityParser.Parse(gravity);
            }
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr)
        {
        }

        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Orientation Orientation { get; set; } = Orientation.Horizontal;

        public virtual GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.Top;

        /// <summary>
        /// Stores the value as given; Android's setGravity adds Start when no horizontal flag is
        /// set and Top when no vertical one is.
        /// </summary>
        public virtual void SetGravity(GravityFlags gravity) => Gravity = gravity;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Horizontal
                ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) =>
            p is MarginLayoutParams m ? new LayoutParams(m) : new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        /// <summary>Margins plus a gravity.</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams p) : base(p)
            {
                if (p is LayoutParams l)
                    Gravity = l.Gravity;
            }

            public LayoutParams(MarginLayoutParams source) : base(source)
            {
                if (source is LayoutParams l)
                    Gravity = l.Gravity;
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (!(attrs is XmlAttributeSet set))
                    return;
                // Only layout_gravity is read in this stub; Android also reads layout_weight.
                string gravity = set.GetFrameworkValue("layout_gravity");
                if (gravity != null)
                    Gravity = GravityParser.Parse(gravity);
            }

            protected LayoutParams(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }
}
