// Stand-in of Mono.Android: Android.Graphics.Drawables.BitmapDrawable, a drawable showing a bitmap.
namespace Android.Graphics.Drawables
{
    public partial class BitmapDrawable : Drawable
    {
        /// <summary>
        /// Unlike Android, this stub sets the bounds to the bitmap's size and ignores res, so there
        /// is no density scaling.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
            if (bitmap != null)
                SetBounds(0, 0, bitmap.Width, bitmap.Height);
        }

        public Bitmap Bitmap { get; private set; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (canvas == null || Bitmap == null)
                return;
            var paint = new Paint(PaintFlags.FilterBitmap);
            paint.SetColorFilter(ColorFilter);
            paint.Alpha = Alpha;
            canvas.DrawBitmap(Bitmap, null, Bounds, paint);
        }
    }
}
