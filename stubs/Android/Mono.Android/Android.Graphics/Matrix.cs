// Stand-in of Mono.Android: Android.Graphics.Matrix, a real 3x3 affine transform (the perspective row is kept at 0 0 1).
using System;

namespace Android.Graphics
{
    public partial class Matrix : Java.Lang.Object
    {
        // x' = a*x + b*y + c ; y' = d*x + e*y + f
        float a = 1, b, c, d, e = 1, f;

        public Matrix()
        {
        }

        public Matrix(Matrix src)
        {
            Set(src);
        }

        public void Reset()
        {
            a = 1; b = 0; c = 0; d = 0; e = 1; f = 0;
        }

        public void Set(Matrix src)
        {
            if (src == null) { Reset(); return; }
            a = src.a; b = src.b; c = src.c; d = src.d; e = src.e; f = src.f;
        }

        // this = m * this (post) or this * m (pre)
        void Post(float ma, float mb, float mc, float md, float me, float mf)
        {
            float na = ma * a + mb * d, nb = ma * b + mb * e, nc = ma * c + mb * f + mc;
            float nd = md * a + me * d, ne = md * b + me * e, nf = md * c + me * f + mf;
            a = na; b = nb; c = nc; d = nd; e = ne; f = nf;
        }

        void Pre(float ma, float mb, float mc, float md, float me, float mf)
        {
            float na = a * ma + b * md, nb = a * mb + b * me, nc = a * mc + b * mf + c;
            float nd = d * ma + e * md, ne = d * mb + e * me, nf = d * mc + e * mf + f;
            a = na; b = nb; c = nc; d = nd; e = ne; f = nf;
        }

        static void Rotation(float degrees, float px, float py, out float ra, out float rb, out float rc, out float rd, out float re, out float rf)
        {
            double rad = degrees * Math.PI / 180;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            if (Math.Abs(cos) < 1e-6f) cos = 0;
            if (Math.Abs(sin) < 1e-6f) sin = 0;
            ra = cos; rb = -sin; rd = sin; re = cos;
            rc = px - cos * px + sin * py;
            rf = py - sin * px - cos * py;
        }

        public void SetScale(float sx, float sy) { Reset(); a = sx; e = sy; }

        public void SetTranslate(float dx, float dy) { Reset(); c = dx; f = dy; }

        public bool PostScale(float sx, float sy) { Post(sx, 0, 0, 0, sy, 0); return true; }

        public bool PostTranslate(float dx, float dy) { Post(1, 0, dx, 0, 1, dy); return true; }

        public bool PostRotate(float degrees) => PostRotate(degrees, 0, 0);

        public bool PostRotate(float degrees, float px, float py)
        {
            Rotation(degrees, px, py, out float ra, out float rb, out float rc, out float rd, out float re, out float rf);
            Post(ra, rb, rc, rd, re, rf);
            return true;
        }

        public bool PreScale(float sx, float sy) { Pre(sx, 0, 0, 0, sy, 0); return true; }

        public bool PreTranslate(float dx, float dy) { Pre(1, 0, dx, 0, 1, dy); return true; }

        public bool PreRotate(float degrees, float px, float py)
        {
            Rotation(degrees, px, py, out float ra, out float rb, out float rc, out float rd, out float re, out float rf);
            Pre(ra, rb, rc, rd, re, rf);
            return true;
        }

        public bool PreConcat(Matrix other) { Pre(other.a, other.b, other.c, other.d, other.e, other.f); return true; }

        public bool Invert(Matrix inverse)
        {
            float det = a * e - b * d;
            if (det == 0)
                return false;
            float ia = e / det, ib = -b / det, id = -d / det, ie = a / det;
            float ic = -(ia * c + ib * f), iF = -(id * c + ie * f);
            inverse.a = ia; inverse.b = ib; inverse.c = ic; inverse.d = id; inverse.e = ie; inverse.f = iF;
            return true;
        }

        public void MapPoints(float[] pts)
        {
            for (int i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = a * x + b * y + c;
                pts[i + 1] = d * x + e * y + f;
            }
        }

        /// <summary>Maps the rectangle and sets it to the bounds of the result; true when it stays a rectangle.</summary>
        public bool MapRect(RectF rect)
        {
            var pts = new[] { rect.Left, rect.Top, rect.Right, rect.Top, rect.Right, rect.Bottom, rect.Left, rect.Bottom };
            MapPoints(pts);
            rect.Left = Math.Min(Math.Min(pts[0], pts[2]), Math.Min(pts[4], pts[6]));
            rect.Right = Math.Max(Math.Max(pts[0], pts[2]), Math.Max(pts[4], pts[6]));
            rect.Top = Math.Min(Math.Min(pts[1], pts[3]), Math.Min(pts[5], pts[7]));
            rect.Bottom = Math.Max(Math.Max(pts[1], pts[3]), Math.Max(pts[5], pts[7]));
            return b == 0 && d == 0 || a == 0 && e == 0;
        }
    }
}
