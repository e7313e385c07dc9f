// Stand-in of Mono.Android: Android.Util.Size, a width and height in pixels.
namespace Android.Util
{
    public sealed partial class Size : Java.Lang.Object
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public override bool Equals(object obj) => obj is Size other && other.Width == Width && other.Height == Height;

        public override int GetHashCode() => Width * 31 + Height;

        public override string ToString() => Width + "x" + Height;
    }
}
