// Stand-in of Mono.Android: Android.Widget.ImageView, keeps what it shows (a drawable, bitmap or resource).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ImageView : View
    {
        public ImageView(Context context) : this(context, null, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (attrs is XmlAttributeSet set && set.GetFrameworkValue("src") is string src)
            {
                ImageResource = Android.Stub.ResourceTable.IdOfReference(src);
                drawable = Android.Content.Res.Resources.System.ResolveDrawable(src);
            }
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr)
        {
        }

        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        Drawable drawable;

        public virtual Drawable Drawable => drawable;

        /// <summary>Stand-in: the bitmap last given to SetImageBitmap (null after another image is set).</summary>
        public Bitmap ImageBitmap { get; private set; }

        /// <summary>Stand-in: the resource last given to SetImageResource or android:src (0 after another image is set).</summary>
        public int ImageResource { get; private set; }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            this.drawable = drawable;
            ImageBitmap = null;
            ImageResource = 0;
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            drawable = bm == null ? null : BitmapDrawableOf(bm);
            ImageBitmap = bm;
            ImageResource = 0;
        }

        public virtual void SetImageResource(int resId)
        {
            drawable = resId == 0 ? null : Resources.GetDrawable(resId);
            ImageBitmap = null;
            ImageResource = resId;
        }

        /// <summary>A BitmapDrawable of the bitmap.</summary>
        Drawable BitmapDrawableOf(Bitmap bitmap) => new BitmapDrawable(Resources, bitmap);

        /// <summary>Stand-in: how the image fits (FitCenter until set).</summary>
        public ScaleType ImageScaleType { get; private set; } = ScaleType.FitCenter;

        public virtual void SetScaleType(ScaleType scaleType) => ImageScaleType = scaleType;

        public virtual void SetColorFilter(Color color) => ColorFilterColor = color;

        /// <summary>Stand-in: the color last given to SetColorFilter.</summary>
        public Color? ColorFilterColor { get; private set; }

        /// <summary>How the image fits the view (a Java enum, bound as a class with static members).</summary>
        public sealed partial class ScaleType : Java.Lang.Object
        {
            readonly string name;

            ScaleType(string name)
            {
                this.name = name;
            }

            public static readonly ScaleType FitXy = new ScaleType("FIT_XY");
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public static readonly ScaleType CenterInside = new ScaleType("CENTER_INSIDE");

            public override string ToString() => name;
        }
    }
}
