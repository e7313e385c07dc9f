// Stand-in of Mono.Android: Android.Graphics.Drawables.Drawable, the base of drawables. It keeps bounds, alpha,
// colour filter, tint and state; Draw paints into a bitmap canvas where the subclass can (colour, bitmap).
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

        public Rect CopyBounds() => new Rect(bounds);

        public virtual void SetBounds(int left, int top, int right, int bottom)
        {
            bounds = new Rect(left, top, right, bottom);
            OnBoundsChange(bounds);
        }

        public void SetBounds(Rect rect) => SetBounds(rect.Left, rect.Top, rect.Right, rect.Bottom);

        protected virtual void OnBoundsChange(Rect bounds)
        {
        }

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual int MinimumWidth => Math.Max(0, IntrinsicWidth);

        public virtual int MinimumHeight => Math.Max(0, IntrinsicHeight);

        int alpha = 255;

        public virtual int Alpha
        {
            get => alpha;
            set => alpha = Math.Clamp(value, 0, 255);
        }

        public virtual void SetAlpha(int value) => Alpha = value;

        public virtual int Opacity => -3;

        public virtual ColorFilter ColorFilter { get; private set; }

        public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => SetColorFilter(new PorterDuffColorFilter(color, mode));

        public void ClearColorFilter() => SetColorFilter(null);

        public Color? Tint { get; private set; }

        public virtual void SetTint(int tintColor) => Tint = new Color(tintColor);

        public virtual bool IsVisible => visible;

        bool visible = true;

        public virtual bool SetVisible(bool visible, bool restart)
        {
            bool changed = this.visible != visible;
            this.visible = visible;
            return changed;
        }

        int[] state = Array.Empty<int>();

        public virtual bool IsStateful => false;

        public virtual bool SetState(int[] stateSet)
        {
            state = stateSet ?? Array.Empty<int>();
            return OnStateChange(state);
        }

        public virtual int[] GetState() => state;

        protected virtual bool OnStateChange(int[] state) => false;

        /// <summary>The drawable in use now (itself, or the chosen child of a container).</summary>
        public virtual Drawable Current => this;

        bool mutated;

        public virtual Drawable Mutate()
        {
            mutated = true;
            return this;
        }

        internal bool IsMutated => mutated;

        public int Level { get; private set; }

        public bool SetLevel(int level)
        {
            bool changed = Level != level;
            Level = level;
            return changed;
        }

        public virtual void InvalidateSelf()
        {
            InvalidateCount++;
        }

        internal int InvalidateCount { get; private set; }

        public abstract void Draw(Canvas canvas);

        /// <summary>A bitmap drawable of an image file, or null when the file is no readable image.</summary>
        public static Drawable CreateFromPath(string pathName)
        {
            var bitmap = BitmapFactory.DecodeFile(pathName);
            return bitmap == null ? null : new BitmapDrawable(null, bitmap);
        }

        public static Drawable CreateFromStream(Stream stream, string srcName)
        {
            var bitmap = BitmapFactory.DecodeStream(stream);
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
