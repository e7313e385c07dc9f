// Stand-in of Mono.Android: Android.Graphics.Drawables.Icon, an icon given by a bitmap, a resource or a file.
namespace Android.Graphics.Drawables
{
    public sealed partial class Icon : Java.Lang.Object
    {
        public const int TypeBitmap = 1;
        public const int TypeResource = 2;
        public const int TypeUri = 4;
        public const int TypeAdaptiveBitmap = 5;

        Bitmap bitmap;
        string path;

        Icon(int type)
        {
            Type = type;
        }

        public int Type { get; }

        public string ResPackage { get; private set; }

        public int ResId { get; private set; }

        public static Icon CreateWithBitmap(Bitmap bits) => new Icon(TypeBitmap) { bitmap = bits };

        public static Icon CreateWithAdaptiveBitmap(Bitmap bits) => new Icon(TypeAdaptiveBitmap) { bitmap = bits };

        public static Icon CreateWithResource(string resPackage, int resId) => new Icon(TypeResource) { ResPackage = resPackage, ResId = resId };

        public static Icon CreateWithFilePath(string path) => new Icon(TypeUri) { path = path };

        /// <summary>The icon as a drawable: the bitmap, the image file, or the resource (of this app's Resources).</summary>
        public Drawable LoadDrawable(Android.Content.Context context)
        {
            switch (Type)
            {
                case TypeBitmap:
                case TypeAdaptiveBitmap:
                    return bitmap == null ? null : new BitmapDrawable(null, bitmap);
                case TypeResource:
                    return DrawableResources.Load(ResId);
                default:
                    return Drawable.CreateFromPath(path);
            }
        }
    }
}
