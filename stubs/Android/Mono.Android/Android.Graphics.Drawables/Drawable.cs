// Stand-in of Mono.Android: Android.Graphics.Drawables.Drawable, the base of drawables. It keeps bounds, alpha,
// colour filter and state set; Draw paints into a bitmap canvas where the subclass can (colour, bitmap).
using System;
using System.IO;

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        protected Drawable()
        {
        }

        protected Drawable(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        Rect bounds = new Rect();

        public Rect Bounds
        {
            get => bounds;
            set => SetBounds(value.Left, value.Top, value.Right, value.Bottom);
        }

        public virtual void SetBounds(int left, int top, int right, int bottom)
        {
            bounds = new Rect(left, top, right, bottom);
            OnBoundsChange(bounds);
        }

        protected virtual void OnBoundsChange(Rect bounds)
        {
        }

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        int alpha = 255;

        public virtual int Alpha
        {
            get => alpha;
            set => alpha = Math.Clamp(value, 0, 255);
        }

        public virtual ColorFilter ColorFilter { get; private set; }

        public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        int[] state = Array.Empty<int>();

        public virtual bool SetState(int[] stateSet)
        {
            state = stateSet ?? Array.Empty<int>();
            return OnStateChange(state);
        }

        public virtual int[] GetState() => state;

        protected virtual bool OnStateChange(int[] state) => false;

        /// <summary>The drawable in use now (itself, or the chosen child of a container).</summary>
        public virtual Drawable Current => this;

        /// <summary>Makes the drawable's state its own; each stand-in drawable already owns its state.</summary>
        public virtual Drawable Mutate() => this;

        public abstract void Draw(Canvas canvas);

        /// <summary>A bitmap drawable of an image file, or null when the file is no readable image.</summary>
        public static Drawable CreateFromPath(string pathName)
        {
            var bitmap = BitmapFactory.DecodeFile(pathName);
            return bitmap == null ? null : new BitmapDrawable(null, bitmap);
        }

        /// <summary>Paints a solid colour over the bounds on a bitmap canvas (used by the subclasses).</summary>
        internal void FillBounds(Canvas canvas, Color color)
        {
            if (canvas == null)
                return;
            var paint = new Paint { Color = color };
            if (ColorFilter != null)
                paint.Color = new Color(ColorFilter.Apply(color.ToArgb()));
            var c = paint.Color;
            c.A = (byte)(c.A * Alpha / 255);
            paint.Color = c;
            canvas.DrawRect(bounds, paint);
        }
    }
}
