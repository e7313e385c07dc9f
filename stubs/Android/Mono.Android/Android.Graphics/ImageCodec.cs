// Part of the Android stand-in (not an Android type): reads image file headers and writes/reads plain PNG files
// for Android.Graphics.Bitmap and BitmapFactory.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    internal static partial class ImageCodec
    {
        static readonly uint[] CrcTable = MakeCrcTable();

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        static uint Crc(byte[] type, byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in type) c = CrcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            foreach (byte b in data) c = CrcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(t, data));
        }

        /// <summary>Writes an 8-bit RGBA PNG of the bitmap.</summary>
        public static void WritePng(Bitmap bitmap, Stream stream)
        {
            int w = bitmap.Width, h = bitmap.Height;
            stream.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            ihdr[0] = (byte)(w >> 24); ihdr[1] = (byte)(w >> 16); ihdr[2] = (byte)(w >> 8); ihdr[3] = (byte)w;
            ihdr[4] = (byte)(h >> 24); ihdr[5] = (byte)(h >> 16); ihdr[6] = (byte)(h >> 8); ihdr[7] = (byte)h;
            ihdr[8] = 8; ihdr[9] = 6;
            WriteChunk(stream, "IHDR", ihdr);
            var raw = new byte[h * (w * 4 + 1)];
            int i = 0;
            for (int y = 0; y < h; y++)
            {
                raw[i++] = 0;
                for (int x = 0; x < w; x++)
                {
                    int c = bitmap.GetPixel(x, y);
                    raw[i++] = (byte)(c >> 16); raw[i++] = (byte)(c >> 8); raw[i++] = (byte)c; raw[i++] = (byte)(c >> 24);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true))
                z.Write(raw, 0, raw.Length);
            WriteChunk(stream, "IDAT", packed.ToArray());
            WriteChunk(stream, "IEND", Array.Empty<byte>());
        }

        /// <summary>A bitmap of the image's real size (PNG, JPEG, GIF, BMP, WebP headers), with the pixels when it
        /// is a plain 8-bit RGB/RGBA PNG; null when the bytes are no image.</summary>
        public static Bitmap Decode(byte[] data)
        {
            if (data == null || data.Length < 10)
                return null;
            try
            {
                if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
                    return DecodePng(data);
                // For GIF, BMP, JPEG and WebP only the size is read and the pixels are not
                // decoded, unlike BitmapFactory, which decodes them.
                if (data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
                    return new Bitmap(data[6] | data[7] << 8, data[8] | data[9] << 8, Bitmap.Config.Argb8888);
                if (data[0] == 'B' && data[1] == 'M' && data.Length > 26)
                    return new Bitmap(BitConverter.ToInt32(data, 18), Math.Abs(BitConverter.ToInt32(data, 22)), Bitmap.Config.Argb8888);
                if (data[0] == 0xFF && data[1] == 0xD8)
                    return DecodeJpegSize(data);
                // Only the extended VP8X WebP header is read, so simple lossy or lossless WebP
                // gives null here, unlike BitmapFactory.
                if (data.Length > 30 && data[0] == 'R' && data[1] == 'I' && data[8] == 'W' && data[9] == 'E' && data[12] == 'V' && data[13] == 'P' && data[15] == 'X')
                    return new Bitmap(1 + (data[24] | data[25] << 8 | data[26] << 16), 1 + (data[27] | data[28] << 8 | data[29] << 16), Bitmap.Config.Argb8888);
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        static Bitmap DecodeJpegSize(byte[] d)
        {
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                int length = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new Bitmap(d[i + 7] << 8 | d[i + 8], d[i + 5] << 8 | d[i + 6], Bitmap.Config.Argb8888);
                i += 2 + length;
            }
            return null;
        }

        static Bitmap DecodePng(byte[] d)
        {
            int width = BigEndian(d, 16), height = BigEndian(d, 20);
            var bitmap = new Bitmap(width, height, Bitmap.Config.Argb8888);
            int bitDepth = d[24], colorType = d[25], interlace = d[28];
            // PNGs with other bit depths, palette or grey colour, or interlacing come back with
            // the size only, unlike BitmapFactory, which decodes every standard PNG.
            if (bitDepth != 8 || (colorType != 6 && colorType != 2) || interlace != 0)
                return bitmap;
            var idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= d.Length)
            {
                int len = BigEndian(d, pos);
                string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                if (type == "IDAT")
                    idat.Write(d, pos + 8, len);
                if (type == "IEND")
                    break;
                pos += 12 + len;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
                z.CopyTo(raw);
            byte[] r = raw.ToArray();
            int bpp = colorType == 6 ? 4 : 3, stride = width * bpp;
            var prev = new byte[stride];
            var line = new byte[stride];
            int idx = 0;
            for (int y = 0; y < height; y++)
            {
                int filter = r[idx++];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= bpp ? line[x - bpp] : 0, b = prev[x], c = x >= bpp ? prev[x - bpp] : 0;
                    int v = r[idx++];
                    switch (filter)
                    {
                        case 1: v += a; break;
                        case 2: v += b; break;
                        case 3: v += (a + b) / 2; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            v += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                    }
                    line[x] = (byte)v;
                }
                for (int x = 0; x < width; x++)
                {
                    int o = x * bpp;
                    int alpha = bpp == 4 ? line[o + 3] : 255;
                    bitmap.Pixels[y * width + x] = alpha << 24 | line[o] << 16 | line[o + 1] << 8 | line[o + 2];
                }
                (prev, line) = (line, prev);
            }
            return bitmap;
        }
    }
}
