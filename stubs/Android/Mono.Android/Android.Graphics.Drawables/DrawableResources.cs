// Part of the Android stand-in (not an Android type): builds a drawable from a drawable resource of the app's
// Resources folder, as the Android resource loader does: <shape> gives a GradientDrawable, <selector> a
// StateListDrawable, <layer-list> a LayerDrawable, <color> a ColorDrawable, <adaptive-icon> an
// AdaptiveIconDrawable, an image file a BitmapDrawable of its real size (1x1 when it is no readable image).
// Other helpers (Resources.GetDrawable, Context.GetDrawable, inflated backgrounds) can call Load(id) or LoadFile(path).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Graphics.Drawables
{
    internal static partial class DrawableResources
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        // The framework ids of the view states a <selector> item names (android.R.attr.state_*).
        static readonly Dictionary<string, int> StateIds = new Dictionary<string, int>
        {
            ["state_pressed"] = 16842919,
            ["state_focused"] = 16842908,
            ["state_selected"] = 16842913,
            ["state_checkable"] = 16842911,
            ["state_checked"] = 16842912,
            ["state_enabled"] = 16842910,
            ["state_window_focused"] = 16842909,
            ["state_activated"] = 16843518,
            ["state_hovered"] = 16843623,
        };

        /// <summary>The drawable of a resource id, or null when the id names no drawable file.</summary>
        public static Drawable Load(int id)
        {
            string file = ResourceFiles.Find(id);
            return file == null ? null : LoadFile(file);
        }

        public static Drawable LoadFile(string file)
        {
            if (!file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                return new BitmapDrawable(null, ImageCodec.Decode(File.ReadAllBytes(file)) ?? new Bitmap(1, 1, Bitmap.Config.Argb8888));
            try
            {
                return FromElement(XDocument.Load(file).Root);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        static string Attr(XElement e, string name) => (string)e.Attribute(AndroidNs + name);

        static Drawable FromElement(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "shape":
                    return Shape(e);
                case "selector":
                    var list = new StateListDrawable();
                    foreach (var item in e.Elements().Where(i => i.Name.LocalName == "item"))
                    {
                        // Only the nine state attributes in StateIds are read, and any other state
                        // attribute is dropped. Android takes every state attribute of the item.
                        var states = item.Attributes()
                            .Where(a => a.Name.Namespace == AndroidNs && StateIds.ContainsKey(a.Name.LocalName))
                            .Select(a => a.Value == "true" ? StateIds[a.Name.LocalName] : -StateIds[a.Name.LocalName]).ToArray();
                        var child = ItemDrawable(item);
                        if (child != null)
                            list.AddState(states, child);
                    }
                    return list;
                case "layer-list":
                    return new LayerDrawable(e.Elements().Where(i => i.Name.LocalName == "item").Select(ItemDrawable).Where(d => d != null).ToArray());
                case "color":
                    return new ColorDrawable(ParseColor(Attr(e, "color")) ?? Color.Transparent);
                case "adaptive-icon":
                    var bg = e.Elements().FirstOrDefault(c => c.Name.LocalName == "background");
                    var fg = e.Elements().FirstOrDefault(c => c.Name.LocalName == "foreground");
                    return new AdaptiveIconDrawable(bg == null ? null : ItemDrawable(bg), fg == null ? null : ItemDrawable(fg));
                // Android wraps the source in a BitmapDrawable or NinePatchDrawable with its own
                // tiling and gravity, and it rejects a missing src. This stub returns the
                // referenced drawable itself, or a 1x1 bitmap.
                case "bitmap":
                case "nine-patch":
                    return Reference(Attr(e, "src")) ?? new BitmapDrawable(null, new Bitmap(1, 1, Bitmap.Config.Argb8888));
                // Android builds an InsetDrawable or RippleDrawable here. This stub returns the
                // inner drawable itself, so the insets and the ripple are lost.
                case "inset":
                case "ripple":
                    return ItemDrawable(e) ?? new ColorDrawable(Color.Transparent);
                default:
                    // vector and other drawables: a transparent drawable of the declared size.
                    var gradient = new GradientDrawable();
                    gradient.SetSize((int)(Dimension(Attr(e, "width")) ?? -1), (int)(Dimension(Attr(e, "height")) ?? -1));
                    return gradient;
            }
        }

        static Drawable ItemDrawable(XElement item)
        {
            var reference = Attr(item, "drawable");
            if (reference != null)
                return Reference(reference);
            var child = item.Elements().FirstOrDefault();
            return child == null ? null : FromElement(child);
        }

        static Drawable Reference(string reference)
        {
            if (reference == null)
                return null;
            if (reference.StartsWith("#", StringComparison.Ordinal) || reference.StartsWith("@color/", StringComparison.Ordinal) || reference.StartsWith("@android:color/", StringComparison.Ordinal))
                return new ColorDrawable(ParseColor(reference) ?? Color.Transparent);
            int slash = reference.IndexOf('/');
            if (slash < 0)
                return null;
            string name = reference.Substring(slash + 1);
            string dir = Stub.Device.ResourcesDir;
            if (!Directory.Exists(dir))
                return null;
            // Android picks the folder whose qualifiers best fit the device. This stub takes the
            // first drawable or mipmap folder, in enumeration order, that holds a file of that
            // name.
            foreach (var folder in Directory.EnumerateDirectories(dir).Where(d => Path.GetFileName(d).StartsWith("drawable", StringComparison.Ordinal) || Path.GetFileName(d).StartsWith("mipmap", StringComparison.Ordinal)))
            {
                var file = Directory.EnumerateFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Split('.')[0] == name);
                if (file != null)
                    return LoadFile(file);
            }
            return null;
        }

        static GradientDrawable Shape(XElement e)
        {
            var shape = new GradientDrawable();
            switch (Attr(e, "shape"))
            {
                case "oval": shape.SetShape(GradientDrawable.Oval); break;
                case "line": shape.SetShape(GradientDrawable.Line); break;
                case "ring": shape.SetShape(GradientDrawable.Ring); break;
            }
            foreach (var child in e.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "solid":
                        var solid = ParseColor(Attr(child, "color"));
                        if (solid.HasValue)
                            shape.SetColor(solid.Value.ToArgb());
                        break;
                    case "gradient":
                        var colors = new[] { Attr(child, "startColor"), Attr(child, "centerColor"), Attr(child, "endColor") }
                            .Select(ParseColor).Where(c => c.HasValue).Select(c => c.Value.ToArgb()).ToArray();
                        if (colors.Length > 0)
                            shape.SetColors(colors);
                        break;
                    case "corners":
                        var radius = Dimension(Attr(child, "radius"));
                        if (radius.HasValue)
                            shape.SetCornerRadius(radius.Value);
                        var corners = new[] { "topLeftRadius", "topRightRadius", "bottomRightRadius", "bottomLeftRadius" }.Select(n => Dimension(Attr(child, n))).ToArray();
                        if (corners.Any(c => c.HasValue))
                            shape.SetCornerRadii(corners.SelectMany(c => new[] { c ?? radius ?? 0, c ?? radius ?? 0 }).ToArray());
                        break;
                    case "stroke":
                        shape.SetStroke((int)(Dimension(Attr(child, "width")) ?? 0), (ParseColor(Attr(child, "color")) ?? Color.Transparent).ToArgb());
                        break;
                    case "size":
                        shape.SetSize((int)(Dimension(Attr(child, "width")) ?? -1), (int)(Dimension(Attr(child, "height")) ?? -1));
                        break;
                }
            }
            return shape;
        }

        /// <summary>A dimension such as "8dp", "12sp", "4px" or "@dimen/x" in pixels (at density 1), or null.</summary>
        internal static float? Dimension(string value)
        {
            // Anything after the leading number is dropped. So "8in", "8mm" or "8pt" also give 8
            // here, where Android converts them, and "sp" ignores the font scale.
            value = Resolve(value, "dimen");
            if (string.IsNullOrEmpty(value))
                return null;
            string number = new string(value.TakeWhile(ch => char.IsDigit(ch) || ch == '.' || ch == '-').ToArray());
            return float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : null;
        }

        /// <summary>A colour such as "#RRGGBB", "@color/x" or "@android:color/transparent", or null.</summary>
        internal static Color? ParseColor(string value)
        {
            value = Resolve(value, "color");
            if (string.IsNullOrEmpty(value))
                return null;
            if (value.StartsWith("#", StringComparison.Ordinal) && value.Length == 4)
                value = "#" + string.Concat(value.Skip(1).Select(ch => new string(ch, 2)));
            if (value.StartsWith("#", StringComparison.Ordinal) && value.Length == 5)
                value = "#" + string.Concat(value.Skip(1).Select(ch => new string(ch, 2)));
            try
            {
                return Color.ParseColor(value);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>Follows "@kind/name" references through the values/*.xml files; "@android:color/x" gives the name.</summary>
        static string Resolve(string value, string kind)
        {
            for (int depth = 0; depth < 8 && value != null && value.StartsWith("@", StringComparison.Ordinal); depth++)
            {
                // Only these three framework colours are known here, and any other @android:color
                // name gives null. Android resolves every framework colour.
                if (value.StartsWith("@android:color/", StringComparison.Ordinal))
                    return value.Substring("@android:color/".Length) switch
                    {
                        "transparent" => "#00000000",
                        "black" => "#FF000000",
                        "white" => "#FFFFFFFF",
                        _ => null,
                    };
                int slash = value.IndexOf('/');
                if (slash < 0)
                    return null;
                string name = value.Substring(slash + 1);
                value = ValueOf(kind, name);
            }
            return value;
        }

        static string ValueOf(string kind, string name)
        {
            // Only the unqualified values folder is searched. Android also picks values from
            // folders with qualifiers that fit the device.
            string values = Path.Combine(Stub.Device.ResourcesDir, "values");
            if (!Directory.Exists(values))
                return null;
            foreach (var file in Directory.EnumerateFiles(values, "*.xml"))
            {
                try
                {
                    var element = XDocument.Load(file).Root?.Elements()
                        .FirstOrDefault(x => (x.Name.LocalName == kind || (x.Name.LocalName == "item" && (string)x.Attribute("type") == kind)) && (string)x.Attribute("name") == name);
                    if (element != null)
                        return element.Value.Trim();
                }
                catch (System.Xml.XmlException)
                {
                }
            }
            return null;
        }
    }
}
