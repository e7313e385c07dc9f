// Stand-in of Mono.Android: Android.Content.Res.TypedArray, the values of a styleable's attributes for one layout
// element (Context.ObtainStyledAttributes). Index i is the i-th attribute of the styleable; values come from the
// element's attributes (android:x for framework attributes, any other namespace for the app's own).
using System;
using Android.Graphics;
using Android.Util;

namespace Android.Content.Res
{
    public partial class TypedArray : Java.Lang.Object
    {
        readonly Resources resources;
        readonly string[] names;
        readonly Func<string, string> lookup;

        internal TypedArray(Resources resources, string[] attributeNames, Func<string, string> lookup)
        {
            this.resources = resources;
            names = attributeNames ?? new string[0];
            this.lookup = lookup;
        }

        public int Length() => names.Length;

        string Raw(int index) => index >= 0 && index < names.Length && names[index] != null ? lookup(names[index]) : null;

        public bool HasValue(int index) => Raw(index) != null;

        public string GetString(int index)
        {
            string raw = Raw(index);
            return raw == null ? null : resources.ResolveString(raw);
        }

        public string GetText(int index) => GetString(index);

        public bool GetBoolean(int index, bool defValue)
        {
            string raw = Raw(index);
            if (raw == null)
                return defValue;
            raw = ResolvePlain(raw);
            return raw == "true" ? true : raw == "false" ? false : defValue;
        }

        public int GetInt(int index, int defValue)
        {
            string raw = Raw(index);
            if (raw == null)
                return defValue;
            raw = ResolvePlain(raw);
            if (raw.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && int.TryParse(raw.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out int hex))
                return hex;
            return int.TryParse(raw, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int value) ? value : defValue;
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public float GetFloat(int index, float defValue)
        {
            string raw = Raw(index);
            if (raw == null)
                return defValue;
            return float.TryParse(ResolvePlain(raw), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value) ? value : defValue;
        }

        public Android.Graphics.Color GetColor(int index, int defValue)
        {
            string raw = Raw(index);
            if (raw == null)
                return new Android.Graphics.Color(defValue);
            try
            {
                return new Android.Graphics.Color(resources.ResolveColorArgb(raw));
            }
            catch (Resources.NotFoundException)
            {
                return new Android.Graphics.Color(defValue);
            }
        }

        public float GetDimension(int index, float defValue)
        {
            string raw = Raw(index);
            if (raw == null)
                return defValue;
            try
            {
                return resources.ResolveDimension(raw);
            }
            catch (Resources.NotFoundException)
            {
                return defValue;
            }
        }

        public int GetDimensionPixelSize(int index, int defValue)
        {
            string raw = Raw(index);
            // This only adds 0.5 and truncates. Android also makes any nonzero size at least 1
            // pixel, so 0.3 gives 0 here and 1 on Android.
            return raw == null ? defValue : (int)(GetDimension(index, defValue) + 0.5f);
        }

        public int GetDimensionPixelOffset(int index, int defValue) => (int)GetDimension(index, defValue);

        public int GetResourceId(int index, int defValue)
        {
            string raw = Raw(index);
            if (raw == null)
                return defValue;
            int id = Android.Stub.ResourceTable.IdOfReference(raw);
            return id != 0 ? id : defValue;
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int index)
        {
            string raw = Raw(index);
            return raw == null ? null : resources.ResolveDrawable(raw);
        }

        string ResolvePlain(string raw)
        {
            if (!raw.StartsWith("@", StringComparison.Ordinal))
                return raw.Trim();
            int id = Android.Stub.ResourceTable.IdOfReference(raw);
            switch (Android.Stub.ResourceTable.TypeOf(id))
            {
                case "integer":
                    return resources.GetInteger(id).ToString(System.Globalization.CultureInfo.InvariantCulture);
                case "bool":
                    return resources.GetBoolean(id) ? "true" : "false";
                case "string":
                    return resources.GetString(id);
                default:
                    return raw;
            }
        }

        /// <summary>
        /// This does nothing. Android returns the array to a pool and throws if it is read or
        /// recycled again afterwards.
        /// </summary>
        public void Recycle()
        {
        }

        public Resources Resources => resources;
    }
}
