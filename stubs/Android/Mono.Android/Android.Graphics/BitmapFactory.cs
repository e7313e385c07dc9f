// Stand-in of Mono.Android: Android.Graphics.BitmapFactory. Decodes the real size of PNG/JPEG/GIF/BMP/WebP data
// (and the pixels of plain PNGs); other bytes give null, as a failed decode does.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
    public partial class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (data == null)
                return null;
            var slice = new byte[Math.Max(0, Math.Min(length, data.Length - offset))];
            Array.Copy(data, offset, slice, 0, slice.Length);
            return Finish(ImageCodec.Decode(slice), opts);
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (string.IsNullOrEmpty(pathName) || !File.Exists(pathName))
                return null;
            return Finish(ImageCodec.Decode(File.ReadAllBytes(pathName)), opts);
        }

        public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.Run(() => DecodeFile(pathName));

        public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts) => Task.Run(() => DecodeFile(pathName, opts));

        public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd, Rect outPadding, Options opts) => fd?.Path == null ? null : DecodeFile(fd.Path, opts);

        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
                return null;
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return Finish(ImageCodec.Decode(buffer.ToArray()), opts);
        }

        public static Task<Bitmap> DecodeStreamAsync(Stream stream) => Task.Run(() => DecodeStream(stream));

        public static Task<Bitmap> DecodeStreamAsync(Stream stream, Rect outPadding, Options opts) => Task.Run(() => DecodeStream(stream, outPadding, opts));

        /// <summary>Decodes the drawable resource's file from the app's Resources folder; a resource whose file is
        /// no readable image (an XML drawable, a blank placeholder) gives a 1x1 bitmap.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => DecodeResource(res, id, null);

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
        {
            if (res is Android.Stub.PackageResources package)
                return Finish(package.DecodeFile(id) ?? new Bitmap(1, 1, Bitmap.Config.Argb8888), opts);
            string file = ResourceFiles.Find(id);
            if (file == null)
                return null;
            return Finish(ImageCodec.Decode(File.ReadAllBytes(file)) ?? new Bitmap(1, 1, Bitmap.Config.Argb8888), opts);
        }

        static Bitmap Finish(Bitmap bitmap, Options opts)
        {
            if (bitmap == null)
                return null;
            if (opts != null)
            {
                opts.OutWidth = bitmap.Width;
                opts.OutHeight = bitmap.Height;
                if (opts.InJustDecodeBounds)
                    return null;
                if (opts.InSampleSize > 1)
                    return Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, bitmap.Width / opts.InSampleSize), Math.Max(1, bitmap.Height / opts.InSampleSize), false);
            }
            return bitmap;
        }

        public partial class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }

            public bool InMutable { get; set; }

            public Bitmap.Config InPreferredConfig { get; set; }
        }
    }
}
