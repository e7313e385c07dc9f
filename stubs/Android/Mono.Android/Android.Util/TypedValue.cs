// Stand-in of Mono.Android: Android.Util.TypedValue, a resolved resource value (here: the data of a theme attribute).
namespace Android.Util
{
    public partial class TypedValue : Java.Lang.Object
    {
        public TypedValue()
        {
        }

        public int Data { get; set; }

        public int ResourceId { get; set; }

        public DataType Type { get; set; }

        public string String { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In:
                    return value * metrics.Xdpi;
                case ComplexUnitType.Mm:
                    return value * metrics.Xdpi / 25.4f;
                // Any other unit gives the value unchanged in this stub, where Android's
                // ApplyDimension returns 0 for a unit it does not know.
                default:
                    return value;
            }
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public enum DataType
    {
        Null = 0,
        Reference = 1,
        Attribute = 2,
        String = 3,
        Float = 4,
        Dimension = 5,
        Fraction = 6,
        IntDec = 16,
        IntHex = 17,
        IntBoolean = 18,
        IntColorArgb8 = 28,
        IntColorRgb8 = 29,
        IntColorArgb4 = 30,
        IntColorRgb4 = 31,
    }
}
