// Stand-in of Mono.Android: Android.Widget.RelativeLayout, children placed by rules (kept, not measured).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : this(context, null, 0)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            // Only gravity is read in this stub; Android also reads android:ignoreGravity.
            if (attrs is XmlAttributeSet set && set.GetFrameworkValue("gravity") is string gravity)
                Gravity = GravityParser.Parse(gravity);
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr)
        {
        }

        protected RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.Top;

        /// <summary>
        /// Stores the value as given; Android's setGravity adds Start when no horizontal flag is
        /// set and Top when no vertical one is.
        /// </summary>
        public virtual void SetGravity(GravityFlags gravity) => Gravity = gravity;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) =>
            p is MarginLayoutParams m ? new LayoutParams(m) : new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        /// <summary>Margins plus the placement rules (verb -> anchor id, or -1 for "true").</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            static readonly (string Attribute, LayoutRules Rule)[] RuleAttributes =
            {
                ("layout_toLeftOf", LayoutRules.LeftOf), ("layout_toRightOf", LayoutRules.RightOf), ("layout_above", LayoutRules.Above),
                ("layout_below", LayoutRules.Below), ("layout_alignBaseline", LayoutRules.AlignBaseline), ("layout_alignLeft", LayoutRules.AlignLeft),
                ("layout_alignTop", LayoutRules.AlignTop), ("layout_alignRight", LayoutRules.AlignRight), ("layout_alignBottom", LayoutRules.AlignBottom),
                ("layout_alignParentLeft", LayoutRules.AlignParentLeft), ("layout_alignParentTop", LayoutRules.AlignParentTop),
                ("layout_alignParentRight", LayoutRules.AlignParentRight), ("layout_alignParentBottom", LayoutRules.AlignParentBottom),
                ("layout_centerInParent", LayoutRules.CenterInParent), ("layout_centerHorizontal", LayoutRules.CenterHorizontal),
                ("layout_centerVertical", LayoutRules.CenterVertical), ("layout_toStartOf", LayoutRules.StartOf), ("layout_toEndOf", LayoutRules.EndOf),
                ("layout_alignStart", LayoutRules.AlignStart), ("layout_alignEnd", LayoutRules.AlignEnd),
                ("layout_alignParentStart", LayoutRules.AlignParentStart), ("layout_alignParentEnd", LayoutRules.AlignParentEnd),
            };

            readonly int[] rules = new int[22];

            public LayoutParams(int w, int h) : base(w, h)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(MarginLayoutParams source) : base(source)
            {
                if (source is LayoutParams l)
                    Array.Copy(l.rules, rules, rules.Length);
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (!(attrs is XmlAttributeSet set))
                    return;
                // android:layout_alignWithParentIfMissing is not read here, unlike Android's
                // RelativeLayout.
                foreach (var (attribute, rule) in RuleAttributes)
                {
                    string value = set.GetFrameworkValue(attribute);
                    if (value == null)
                        continue;
                    if (value == "true")
                        rules[(int)rule] = (int)LayoutRules.True;
                    else if (value != "false")
                        rules[(int)rule] = Android.Stub.ResourceTable.IdOfReference(value);
                }
            }

            protected LayoutParams(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public void AddRule(LayoutRules verb) => rules[(int)verb] = (int)LayoutRules.True;

            public void AddRule(LayoutRules verb, int subject) => rules[(int)verb] = subject;

            public void RemoveRule(LayoutRules verb) => rules[(int)verb] = 0;

            /// <summary>Stand-in: the anchor of a rule (-1 for "true", 0 when unset).</summary>
            internal int RuleOf(LayoutRules verb) => rules[(int)verb];
        }
    }
}
