// Stand-in of Mono.Android: Android.Graphics.Point, a pair of int coordinates.
namespace Android.Graphics
{
    public partial class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public override bool Equals(object obj) => obj is Point other && other.X == X && other.Y == Y;

        public override int GetHashCode() => X * 31 + Y;

        public override string ToString() => $"Point({X}, {Y})";
    }
}
