// Stand-in of Mono.Android: Android.Provider.MediaStore (and ThumbnailKind, VideoThumbnailKind), the media
// provider's uris, columns and thumbnail helpers. Its rows are the files under the device folder's sdcard/
// (see Android.Content.ContentResolver).
using System;

namespace Android.Provider
{
    public enum ThumbnailKind
    {
        MiniKind = 1,
        FullScreenKind = 2,
        MicroKind = 3,
    }

    public enum VideoThumbnailKind
    {
        MiniKind = 1,
        FullScreenKind = 2,
        MicroKind = 3,
    }

    public sealed partial class MediaStore : Java.Lang.Object
    {
        public partial interface IMediaColumns
        {
            public const string DisplayName = "_display_name";
        }

        /// <summary>The image of a media row scaled to the kind (micro 96 px, mini 512 px), or null.</summary>
        static Graphics.Bitmap Thumbnail(Android.Content.ContentResolver cr, Android.Net.Uri table, long id, int kind)
        {
            var bitmap = cr.DecodeMedia(Android.Content.ContentUris.WithAppendedId(table, id));
            if (bitmap == null)
                return null;
            // Android's thumbnails have fixed sizes (micro is 96 by 96, mini is 512 by 384). Here
            // only the longer side is capped, at 96 or 512, and the shape is kept. For example, a
            // 2048 by 1024 image at mini kind becomes 512 by 256, and full-screen kind keeps the
            // full size.
            int max = kind == 3 ? 96 : kind == 1 ? 512 : Math.Max(bitmap.Width, bitmap.Height);
            float scale = Math.Min(1f, (float)max / Math.Max(bitmap.Width, bitmap.Height));
            return scale >= 1f ? bitmap : Graphics.Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)), true);
        }

        public sealed partial class Images : Java.Lang.Object
        {
            public sealed partial class Media : Java.Lang.Object
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

                public static partial class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string DisplayName = "_display_name";
                    public const string Size = "_size";
                    public const string DateTaken = "datetaken";
                    public const string BucketDisplayName = "bucket_display_name";
                }

                /// <summary>The decoded image of a media/file uri (throws when there is no such file, as a failed open does).</summary>
                public static Graphics.Bitmap GetBitmap(Android.Content.ContentResolver cr, Android.Net.Uri url)
                {
                    using (var stream = cr.OpenInputStream(url))
                        return Graphics.BitmapFactory.DecodeStream(stream);
                }
            }

            public sealed partial class Thumbnails : Java.Lang.Object
            {
                public static Graphics.Bitmap GetThumbnail(Android.Content.ContentResolver cr, long origId, ThumbnailKind kind, Graphics.BitmapFactory.Options options)
                    => Thumbnail(cr, Media.ExternalContentUri, origId, (int)kind);
            }
        }

        public sealed partial class Video : Java.Lang.Object
        {
            public sealed partial class Media : Java.Lang.Object
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/video/media");

                public static partial class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string DisplayName = "_display_name";
                    public const string Size = "_size";
                    public const string DateTaken = "datetaken";
                    public const string BucketDisplayName = "bucket_display_name";
                }
            }

            public sealed partial class Thumbnails : Java.Lang.Object
            {
                /// <summary>A frame of the video; video files are not decoded here, so null unless the file is an image.</summary>
                public static Graphics.Bitmap GetThumbnail(Android.Content.ContentResolver cr, long origId, VideoThumbnailKind kind, Graphics.BitmapFactory.Options options)
                    => Thumbnail(cr, Media.ExternalContentUri, origId, (int)kind);
            }
        }

        public sealed partial class Audio : Java.Lang.Object
        {
            public sealed partial class Media : Java.Lang.Object
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/audio/media");

                public static partial class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string DisplayName = "_display_name";
                    public const string DateAdded = "date_added";
                    public const string DateTaken = "datetaken";
                    public const string BucketDisplayName = "bucket_display_name";
                }
            }
        }
    }
}
