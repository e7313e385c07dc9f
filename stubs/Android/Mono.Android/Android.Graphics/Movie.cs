// Stand-in of Mono.Android: Android.Graphics.Movie, an animated GIF. It reads the real size and the total
// frame delay from the GIF data and keeps the current time; drawing only counts.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
    public partial class Movie : Java.Lang.Object
    {
        readonly int width, height, duration;

        Movie(int width, int height, int duration)
        {
            this.width = width;
            this.height = height;
            this.duration = duration;
        }

        public int Width() => width;

        public int Height() => height;

        public int Duration() => duration;

        public int Time { get; private set; }

        public int DrawCount { get; private set; }

        public bool SetTime(int relativeMilliseconds)
        {
            Time = relativeMilliseconds;
            return true;
        }

        public void Draw(Canvas canvas, float x, float y) => Draw(canvas, x, y, null);

        public void Draw(Canvas canvas, float x, float y, Paint paint)
        {
            DrawCount++;
        }

        /// <summary>A movie of the GIF data, or null when the data is no GIF.</summary>
        public static Movie DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || length < 10 || data[offset] != 'G' || data[offset + 1] != 'I' || data[offset + 2] != 'F')
                return null;
            int w = data[offset + 6] | data[offset + 7] << 8, h = data[offset + 8] | data[offset + 9] << 8;
            int total = 0;
            for (int i = offset; i + 5 < offset + length; i++)
                if (data[i] == 0x21 && data[i + 1] == 0xF9 && data[i + 2] == 0x04)
                    total += (data[i + 4] | data[i + 5] << 8) * 10;
            return new Movie(w, h, total);
        }

        public static Movie DecodeStream(Stream stream)
        {
            if (stream == null)
                return null;
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var bytes = buffer.ToArray();
            return DecodeByteArray(bytes, 0, bytes.Length);
        }

        public static Task<Movie> DecodeStreamAsync(Stream stream) => Task.Run(() => DecodeStream(stream));
    }
}
