// Stand-in of Mono.Android: Android.Media.ThumbnailUtils. Video frames are not decoded here, so a video
// thumbnail is only made when the file is in fact an image; otherwise null, as for an unreadable video.
using System;
using System.Threading.Tasks;

namespace Android.Media
{
    public partial class ThumbnailUtils : Java.Lang.Object
    {
        static Graphics.Bitmap CreateVideoThumbnail(string filePath, Android.Provider.ThumbnailKind kind)
        {
            var bitmap = Graphics.BitmapFactory.DecodeFile(filePath);
            if (bitmap == null)
                return null;
            int max = kind == Android.Provider.ThumbnailKind.MicroKind ? 96 : 512;
            return Graphics.Bitmap.CreateScaledBitmap(bitmap, Math.Min(max, bitmap.Width), Math.Min(max, bitmap.Height), true);
        }

        public static Task<Graphics.Bitmap> CreateVideoThumbnailAsync(string filePath, Android.Provider.ThumbnailKind kind)
            => Task.Run(() => CreateVideoThumbnail(filePath, kind));
    }
}
