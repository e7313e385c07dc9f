// Stand-in of Mono.Android: Android.Graphics.Bitmap, a width x height grid of ARGB pixels kept in memory.
using System;
using System.IO;

namespace Android.Graphics
{
    public sealed partial class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        int[] pixels;

        internal Bitmap(int width, int height, Config config)
        {
            Width = Math.Max(1, width);
            Height = Math.Max(1, height);
            BitmapConfig = config ?? Config.Argb8888;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public Config BitmapConfig { get; private set; }

        public bool IsRecycled { get; private set; }

        /// <summary>The pixels, allocated on first use (a fresh bitmap is transparent).</summary>
        internal int[] Pixels => pixels ??= new int[Width * Height];

        public void Recycle()
        {
            IsRecycled = true;
            pixels = null;
        }

        public int GetPixel(int x, int y)
        {
            CheckXY(x, y);
            return pixels == null ? 0 : pixels[y * Width + x];
        }

        public void SetPixel(int x, int y, int color)
        {
            CheckXY(x, y);
            Pixels[y * Width + x] = color;
        }

        public void GetPixels(int[] target, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                    target[offset + row * stride + col] = GetPixel(x + col, y + row);
        }

        void CheckXY(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                throw new ArgumentException("x and y must be inside the bitmap");
        }

        /// <summary>Writes the bitmap: PNG as a real PNG file, the other formats as the same PNG bytes.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (IsRecycled || stream == null)
                return false;
            ImageCodec.WritePng(this, stream);
            return true;
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap(width, height, config);
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

        /// <summary>A part of the source, transformed by the matrix (nearest pixel).</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new ArgumentException("the area must lie inside the source bitmap");
            var matrix = m ?? new Matrix();
            var bounds = new RectF(0, 0, width, height);
            matrix.MapRect(bounds);
            int newWidth = Math.Max(1, (int)Math.Round(bounds.Width()));
            int newHeight = Math.Max(1, (int)Math.Round(bounds.Height()));
            var result = new Bitmap(newWidth, newHeight, source.BitmapConfig);
            if (source.pixels == null)
                return result;
            var inverse = new Matrix();
            if (!matrix.Invert(inverse))
                return result;
            var point = new float[2];
            for (int row = 0; row < newHeight; row++)
                for (int col = 0; col < newWidth; col++)
                {
                    point[0] = col + 0.5f + bounds.Left;
                    point[1] = row + 0.5f + bounds.Top;
                    inverse.MapPoints(point);
                    int sx = (int)Math.Floor(point[0]), sy = (int)Math.Floor(point[1]);
                    if (sx >= 0 && sy >= 0 && sx < width && sy < height)
                        result.Pixels[row * newWidth + col] = source.pixels[(y + sy) * source.Width + x + sx];
                }
            return result;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var matrix = new Matrix();
            matrix.SetScale((float)dstWidth / src.Width, (float)dstHeight / src.Height);
            var result = CreateBitmap(src, 0, 0, src.Width, src.Height, matrix, filter);
            if (result.Width == dstWidth && result.Height == dstHeight)
                return result;
            var exact = new Bitmap(dstWidth, dstHeight, src.BitmapConfig);
            if (result.pixels != null)
                for (int row = 0; row < dstHeight; row++)
                    for (int col = 0; col < dstWidth; col++)
                        exact.Pixels[row * dstWidth + col] = result.pixels[Math.Min(row, result.Height - 1) * result.Width + Math.Min(col, result.Width - 1)];
            return exact;
        }

        protected override void Dispose(bool disposing)
        {
            pixels = null;
            base.Dispose(disposing);
        }

        /// <summary>The pixel formats (a class of static values, as the binding has it).</summary>
        public sealed partial class Config : Java.Lang.Object
        {
            Config(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Config Rgb565 { get; } = new Config("RGB_565");
            public static Config Argb8888 { get; } = new Config("ARGB_8888");

            public override string ToString() => Name;
        }

        public sealed partial class CompressFormat : Java.Lang.Object
        {
            CompressFormat(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public static CompressFormat Webp { get; } = new CompressFormat("WEBP");

            public override string ToString() => Name;
        }
    }
}
