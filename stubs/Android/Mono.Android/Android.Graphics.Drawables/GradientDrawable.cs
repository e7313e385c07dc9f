// Stand-in of Mono.Android: Android.Graphics.Drawables.GradientDrawable (the drawable of a <shape>): it keeps
// shape, fill colour(s), corner radii, stroke and orientation; Draw fills its bounds with the colour.
namespace Android.Graphics.Drawables
{
    public partial class GradientDrawable : Drawable
    {
        public const int Rectangle = 0;
        public const int Oval = 1;
        public const int Line = 2;
        public const int Ring = 3;

        public GradientDrawable()
        {
        }

        int[] colorsValue;

        public Color? FillColor { get; private set; }

        public int[] GetColors() => colorsValue;

        public void SetColors(int[] colors)
        {
            colorsValue = colors;
            FillColor = null;
        }

        public void SetColor(int argb)
        {
            FillColor = new Color(argb);
            colorsValue = null;
        }

        public int Shape { get; private set; } = Rectangle;

        public void SetShape(int shape) => Shape = shape;

        public float CornerRadius { get; private set; }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
            cornerRadii = null;
        }

        float[] cornerRadii;

        public void SetCornerRadii(float[] radii) => cornerRadii = radii;

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public void SetStroke(int width, int color)
        {
            StrokeWidth = width;
            StrokeColor = new Color(color);
        }

        int width = -1, height = -1;

        public void SetSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public override int IntrinsicWidth => width;

        public override int IntrinsicHeight => height;

        /// <summary>
        /// Unlike Android, this stub draws no gradient, corners, shape or stroke. It only fills the
        /// bounds with the solid colour or with the first gradient colour.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            if (FillColor.HasValue)
                FillBounds(canvas, FillColor.Value);
            else if (colorsValue != null && colorsValue.Length > 0)
                FillBounds(canvas, new Color(colorsValue[0]));
        }
    }
}
