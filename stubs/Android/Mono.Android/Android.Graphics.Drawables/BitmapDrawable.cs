// Stand-in of Mono.Android: Android.Graphics.Drawables.BitmapDrawable, a drawable showing a bitmap.
namespace Android.Graphics.Drawables
{
    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable()
        {
        }

        public BitmapDrawable(Bitmap bitmap) : this(null, bitmap)
        {
        }

        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
            if (bitmap != null)
                SetBounds(0, 0, bitmap.Width, bitmap.Height);
        }

        public BitmapDrawable(Android.Content.Res.Resources res, string filepath)
            : this(res, BitmapFactory.DecodeFile(filepath))
        {
        }

        public Bitmap Bitmap { get; private set; }

        public Paint Paint { get; } = new Paint(PaintFlags.FilterBitmap);

        public int Gravity { get; set; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void SetColorFilter(ColorFilter colorFilter)
        {
            base.SetColorFilter(colorFilter);
            Paint.SetColorFilter(colorFilter);
        }

        public override void Draw(Canvas canvas)
        {
            if (canvas == null || Bitmap == null)
                return;
            var paint = new Paint(Paint);
            paint.Alpha = Alpha;
            canvas.DrawBitmap(Bitmap, null, Bounds, paint);
        }
    }
}
