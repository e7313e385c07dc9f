// Stand-in of AndroidX: AndroidX.Palette.Graphics.Palette. It really reads the bitmap's pixels: the
// colours are sampled on a grid, grouped into buckets (5 bits per channel), the most common bucket is
// the dominant swatch and the best saturated mid-light bucket is the vibrant one.
using System;
using System.Collections.Generic;
using Android.Graphics;
using AndroidX.StandIn;

namespace AndroidX.Palette.Graphics
{
    public sealed partial class Palette : Java.Lang.Object
    {
        const int MaxSamplesPerSide = 112;

        Palette(Swatch dominant, Swatch vibrant)
        {
            DominantSwatch = dominant;
            VibrantSwatch = vibrant;
        }

        /// <summary>The swatch of the most common colour, or null for an empty bitmap.</summary>
        public Swatch DominantSwatch { get; }

        /// <summary>The most vibrant swatch (saturated, neither dark nor light), or null.</summary>
        public Swatch VibrantSwatch { get; }

        public static Builder From(Bitmap bitmap)
        {
            return new Builder(bitmap);
        }

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly Bitmap bitmap;

            public Builder(Bitmap bitmap)
            {
                this.bitmap = bitmap ?? throw new ArgumentException("Bitmap is not valid");
            }

            public Palette Generate()
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                var buckets = new Dictionary<int, long[]>();
                if (width > 0 && height > 0)
                {
                    // The stub reads every step-th pixel (1000 px wide gives step 8, so 125
                    // columns); AndroidX first scales the bitmap down to about 112×112 pixels of
                    // area.
                    int stepX = Math.Max(1, width / MaxSamplesPerSide);
                    int stepY = Math.Max(1, height / MaxSamplesPerSide);
                    for (int y = 0; y < height; y += stepY)
                    {
                        for (int x = 0; x < width; x += stepX)
                        {
                            int argb = bitmap.GetPixel(x, y);
                            if (((argb >> 24) & 0xff) < 128)
                                continue;
                            int r = (argb >> 16) & 0xff, g = (argb >> 8) & 0xff, b = argb & 0xff;
                            int key = ((r >> 3) << 10) | ((g >> 3) << 5) | (b >> 3);
                            if (!buckets.TryGetValue(key, out var sums))
                                buckets[key] = sums = new long[4];
                            sums[0] += r;
                            sums[1] += g;
                            sums[2] += b;
                            sums[3]++;
                        }
                    }
                }

                Swatch dominant = null, vibrant = null;
                double bestVibrant = double.MinValue;
                // Every 5-bit bucket becomes its own swatch with its pixels' mean colour; AndroidX
                // merges buckets by median cut into at most 16 swatches and by default drops
                // near-black and near-white colours.
                foreach (var sums in buckets.Values)
                {
                    int population = (int)sums[3];
                    int rgb = unchecked((int)0xff000000)
                        | ((int)(sums[0] / population) << 16)
                        | ((int)(sums[1] / population) << 8)
                        | (int)(sums[2] / population);
                    var swatch = new Swatch(rgb, population);
                    if (dominant == null || population > dominant.Population)
                        dominant = swatch;
                    float[] hsl = swatch.GetHsl();
                    if (hsl[1] >= 0.35f && hsl[2] >= 0.3f && hsl[2] <= 0.7f)
                    {
                        double score = hsl[1] * 3 + (1 - Math.Abs(hsl[2] - 0.5f)) * 6.5 + population / (double)Math.Max(1, dominant.Population);
                        if (score > bestVibrant)
                        {
                            bestVibrant = score;
                            vibrant = swatch;
                        }
                    }
                }
                return new Palette(dominant, vibrant);
            }
        }

        /// <summary>One colour of the palette and how many sampled pixels have it.</summary>
        public sealed partial class Swatch : Java.Lang.Object
        {
            public Swatch(int rgb, int population)
            {
                Rgb = rgb;
                Population = population;
            }

            public int Rgb { get; }

            public int Population { get; }

            /// <summary>Hue (0..360), saturation and lightness (0..1).</summary>
            public float[] GetHsl()
            {
                float r = ((Rgb >> 16) & 0xff) / 255f, g = ((Rgb >> 8) & 0xff) / 255f, b = (Rgb & 0xff) / 255f;
                float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
                float l = (max + min) / 2f, h = 0f, s = 0f;
                float d = max - min;
                if (d > 0f)
                {
                    s = d / (1f - Math.Abs(2f * l - 1f));
                    if (max == r)
                        h = ((g - b) / d) % 6f;
                    else if (max == g)
                        h = (b - r) / d + 2f;
                    else
                        h = (r - g) / d + 4f;
                    h *= 60f;
                    if (h < 0f)
                        h += 360f;
                }
                return new[] { h, s, l };
            }
        }
    }
}
