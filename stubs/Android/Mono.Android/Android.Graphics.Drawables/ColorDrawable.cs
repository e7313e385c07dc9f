// Stand-in of Mono.Android: Android.Graphics.Drawables.ColorDrawable, a solid colour.
namespace Android.Graphics.Drawables
{
    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override int Alpha
        {
            get => Color.A;
            // Android scales the base colour's alpha by the value; this stub overwrites the
            // colour's alpha instead.
            set { var c = Color; c.A = (byte)System.Math.Clamp(value, 0, 255); Color = c; }
        }

        public override void Draw(Canvas canvas) => FillBounds(canvas, Color);

        public override string ToString() => "ColorDrawable(" + Color + ")";
    }
}
