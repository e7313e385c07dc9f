// Stand-in of Mono.Android: Android.Graphics.PointF, a pair of float coordinates.
namespace Android.Graphics
{
    public partial class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }

        public override string ToString() => $"PointF({X}, {Y})";
    }
}
