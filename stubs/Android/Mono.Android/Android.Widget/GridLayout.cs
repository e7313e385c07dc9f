// Stand-in of Mono.Android: Android.Widget.GridLayout, children in cells (kept, not measured).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class GridLayout : ViewGroup
    {
        public const int Undefined = int.MinValue;

        public GridLayout(Context context) : this(context, null, 0)
        {
        }

        public GridLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public GridLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (!(attrs is XmlAttributeSet set))
                return;
            // Only columnCount is read in this stub; Android's GridLayout also applies rowCount,
            // orientation, useDefaultMargins and its other attributes.
            if (int.TryParse(set.GetFrameworkValue("columnCount"), out int columns))
                ColumnCount = columns;
        }

        protected GridLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int ColumnCount { get; set; } = Undefined;

        public static Spec InvokeSpec(int start) => new Spec(start, 1);

        public static Spec InvokeSpec(int start, int size) => new Spec(start, size);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams();

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) =>
            p is MarginLayoutParams m ? new LayoutParams(m) : new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        /// <summary>A range of cells: start and size.</summary>
        public partial class Spec : Java.Lang.Object
        {
            internal Spec(int start, int size)
            {
                Start = start;
                Size = size;
            }

            internal int Start { get; }

            internal int Size { get; }

            public override string ToString() => "Spec(" + Start + ", " + Size + ")";
        }

        /// <summary>Margins plus the row and column of the child.</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            /// <summary>
            /// RowSpec and ColumnSpec stay null in this stub, while Android's LayoutParams() starts
            /// both at an undefined spec.
            /// </summary>
            public LayoutParams() : base(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
            }

            public LayoutParams(Spec rowSpec, Spec columnSpec) : this()
            {
                RowSpec = rowSpec;
                ColumnSpec = columnSpec;
            }

            public LayoutParams(ViewGroup.LayoutParams p) : base(p)
            {
            }

            public LayoutParams(MarginLayoutParams p) : base(p)
            {
                if (p is LayoutParams l)
                {
                    RowSpec = l.RowSpec;
                    ColumnSpec = l.ColumnSpec;
                }
            }

            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                if (!(attrs is XmlAttributeSet set))
                    return;
                // Without layout_row the spec stays null here and layout_rowSpan is dropped;
                // Android still builds an undefined-start spec with that span, layout_gravity and
                // weight.
                if (int.TryParse(set.GetFrameworkValue("layout_row"), out int row))
                    RowSpec = InvokeSpec(row, int.TryParse(set.GetFrameworkValue("layout_rowSpan"), out int rs) ? rs : 1);
                if (int.TryParse(set.GetFrameworkValue("layout_column"), out int column))
                    ColumnSpec = InvokeSpec(column, int.TryParse(set.GetFrameworkValue("layout_columnSpan"), out int cs) ? cs : 1);
            }

            protected LayoutParams(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public Spec RowSpec { get; set; }

            public Spec ColumnSpec { get; set; }
        }
    }

}
