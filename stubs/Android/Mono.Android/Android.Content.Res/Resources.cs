// Stand-in of Mono.Android: Android.Content.Res.Resources, the app's resources read at run time from
// Device.ResourcesDir (values/*.xml for strings, colors, dimens, integers, bools, arrays, styles; xml/, menu/,
// layout/ files for GetXml). References (@string/x, @color/x, ...) are resolved and string escapes handled.
// Dimensions: px, dp/dip, sp, pt, in, mm with the density of DisplayMetrics (device.json "display").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Stub;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        static Resources system;

        /// <summary>Stand-in: the one Resources of the app (there are no other packages' resources here).
        /// Context.Resources hands this out.</summary>
        public static Resources System => system ??= new Resources();

        readonly object gate = new object();
        Dictionary<string, Dictionary<string, XElement>> values;

        protected Resources()
        {
        }

        public virtual DisplayMetrics DisplayMetrics { get; } = DisplayMetrics.FromDevice();

        public virtual Configuration Configuration => configuration ??= Configuration.FromDevice(DisplayMetrics);

        Configuration configuration;

        // ---------------------------------------------------------------- values/ files

        Dictionary<string, Dictionary<string, XElement>> Values
        {
            get
            {
                lock (gate)
                {
                    if (values == null)
                        values = LoadValues();
                    return values;
                }
            }
        }

        static Dictionary<string, Dictionary<string, XElement>> LoadValues()
        {
            var result = new Dictionary<string, Dictionary<string, XElement>>();
            // Only values/ is read. Android also picks qualified folders such as values-night or
            // values-land by the configuration, so items in those folders are never seen here.
            string dir = Path.Combine(Device.ResourcesDir, "values");
            if (!Directory.Exists(dir))
                return result;
            foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                XDocument doc;
                try
                {
                    doc = XDocument.Load(file, LoadOptions.PreserveWhitespace);
                }
                catch (XmlException)
                {
                    continue;
                }
                foreach (var element in doc.Root.Elements())
                {
                    string name = (string)element.Attribute("name");
                    if (name == null)
                        continue;
                    string type = element.Name.LocalName;
                    switch (type)
                    {
                        case "item":
                            type = (string)element.Attribute("type") ?? "item";
                            break;
                        case "string-array":
                        case "integer-array":
                            type = "array";
                            break;
                        case "declare-styleable":
                        case "public":
                            continue;
                    }
                    if (!result.TryGetValue(type, out var map))
                        result[type] = map = new Dictionary<string, XElement>();
                    map[ResourceTable.Identifier(name)] = element;
                }
            }
            return result;
        }

        XElement Find(string type, string name)
        {
            if (name == null)
                return null;
            return Values.TryGetValue(type, out var map) && map.TryGetValue(ResourceTable.Identifier(name), out var element) ? element : null;
        }

        XElement Find(int id, string expectedType)
        {
            string type = ResourceTable.TypeOf(id);
            string name = ResourceTable.NameOf(id);
            if (name == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            var element = Find(type, name);
            if (element == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + type + "/" + name + ") has no value in values/");
            return element;
        }

        /// <summary>Follows @type/name references (up to a few levels) to the plain text of the value.</summary>
        string Deref(string value, int depth = 0)
        {
            if (value == null || depth > 10 || value.Length < 2 || value[0] != '@' || value.StartsWith("@android:", StringComparison.Ordinal))
                return value;
            int slash = value.IndexOf('/');
            if (slash < 0)
                return value;
            string type = value.Substring(1, slash - 1).TrimStart('+');
            var element = Find(type, value.Substring(slash + 1));
            return element == null ? value : Deref(RawText(element), depth + 1);
        }

        static string RawText(XElement element) => element.Value;

        // ---------------------------------------------------------------- strings

        public virtual string GetString(int id) => UnescapeString(Deref(RawText(Find(id, "string"))));

        /// <summary>
        /// Java's width, precision and flags are dropped, and each argument is passed as its
        /// ToString text. So "%.2f" with 3.14159 gives 3.14159 here, where Android gives 3.14.
        /// </summary>
        public virtual string GetString(int id, params Java.Lang.Object[] formatArgs) =>
            string.Format(CultureInfo.CurrentCulture, JavaFormatToNet(GetString(id)), formatArgs?.Select(a => (object)a?.ToString()).ToArray() ?? new object[0]);

        public virtual string GetText(int id) => GetString(id);

        public virtual string[] GetStringArray(int id) => Find(id, "array").Elements("item").Select(i => ResolveString(RawText(i))).ToArray();

        public virtual string[] GetTextArray(int id) => GetStringArray(id);

        public virtual int[] GetIntArray(int id) => Find(id, "array").Elements("item").Select(i => ParseInt(Deref(RawText(i).Trim()))).ToArray();

        /// <summary>Stand-in: a string attribute value of a layout or style: @string/x resolved, escapes handled.</summary>
        internal string ResolveString(string value)
        {
            if (value == null)
                return null;
            if (value.StartsWith("@string/", StringComparison.Ordinal) || value.StartsWith("@+string/", StringComparison.Ordinal))
                return UnescapeString(Deref(value));
            if (value.StartsWith("@android:string/", StringComparison.Ordinal))
                return value.Substring("@android:string/".Length);
            return UnescapeString(Deref(value));
        }

        /// <summary>aapt's rules: surrounding double quotes keep the whitespace, otherwise runs of whitespace become one
        /// space; backslash escapes \n \t \' \" \\ \@ \? \uXXXX.</summary>
        internal static string UnescapeString(string raw)
        {
            if (raw == null)
                return null;
            var sb = new StringBuilder();
            bool quoted = false;
            bool lastSpace = false;
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '"')
                {
                    quoted = !quoted;
                    continue;
                }
                if (c == '\\' && i + 1 < raw.Length)
                {
                    char n = raw[++i];
                    switch (n)
                    {
                        case 'n':
                            sb.Append('\n');
                            break;
                        case 't':
                            sb.Append('\t');
                            break;
                        case 'u' when i + 4 < raw.Length && int.TryParse(raw.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code):
                            sb.Append((char)code);
                            i += 4;
                            break;
                        default:
                            sb.Append(n);
                            break;
                    }
                    lastSpace = false;
                    continue;
                }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (!lastSpace)
                        sb.Append(' ');
                    lastSpace = true;
                    continue;
                }
                sb.Append(c);
                lastSpace = false;
            }
            return quoted ? sb.ToString() : sb.ToString().Trim();
        }

        /// <summary>Java's %s, %d, %1$s... placeholders as .NET {0}, {1}...</summary>
        static string JavaFormatToNet(string format)
        {
            int next = 0;
            var escaped = format.Replace("{", "{{").Replace("}", "}}");
            return Regex.Replace(escaped, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfxXcb%])", m =>
            {
                if (m.Groups[2].Value == "%")
                    return "%";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) - 1 : next++;
                return "{" + index + "}";
            });
        }

        // ---------------------------------------------------------------- numbers

        public virtual int GetInteger(int id) => ParseInt(Deref(RawText(Find(id, "integer")).Trim()));

        public virtual bool GetBoolean(int id) => Deref(RawText(Find(id, "bool")).Trim()) == "true";

        static int ParseInt(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        internal float ResolveFloat(string value) => float.Parse(Deref(value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        // ---------------------------------------------------------------- dimensions

        public virtual float GetDimension(int id) => ParseDimension(Deref(RawText(Find(id, "dimen")).Trim()));

        public virtual int GetDimensionPixelSize(int id)
        {
            float value = GetDimension(id);
            // Negative values round toward zero here, while Android subtracts 0.5 first: -2.7
            // gives -2 here and -3 on Android.
            int size = (int)(value + 0.5f);
            return size != 0 ? size : value == 0 ? 0 : value > 0 ? 1 : -1;
        }

        public virtual int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        /// <summary>Stand-in: a dimension attribute value ("12dp", "@dimen/x") in pixels.</summary>
        internal int ResolveDimensionPixels(string value) => (int)(ParseDimension(Deref(value).Trim()) + 0.5f);

        internal float ResolveDimension(string value) => ParseDimension(Deref(value).Trim());

        float ParseDimension(string text)
        {
            var m = Regex.Match(text, @"^(-?[0-9]*\.?[0-9]+)\s*(px|dp|dip|sp|pt|in|mm)?$");
            if (!m.Success)
                throw new NotFoundException("Not a dimension: " + text);
            float number = float.Parse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            ComplexUnitType unit;
            switch (m.Groups[2].Value)
            {
                case "dp":
                case "dip":
                    unit = ComplexUnitType.Dip;
                    break;
                case "sp":
                    unit = ComplexUnitType.Sp;
                    break;
                case "pt":
                    unit = ComplexUnitType.Pt;
                    break;
                case "in":
                    unit = ComplexUnitType.In;
                    break;
                case "mm":
                    unit = ComplexUnitType.Mm;
                    break;
                default:
                    unit = ComplexUnitType.Px;
                    break;
            }
            return TypedValue.ApplyDimension(unit, number, DisplayMetrics);
        }

        // ---------------------------------------------------------------- colors

        public virtual Color GetColor(int id) => new Color(ResolveColorArgb(RawText(Find(id, "color")).Trim()));

        /// <summary>
        /// The theme is ignored. Android uses it to resolve theme attributes inside color
        /// resources.
        /// </summary>
        public virtual Color GetColor(int id, Theme theme) => GetColor(id);

        /// <summary>Stand-in: a color value (#RGB, #ARGB, #RRGGBB, #AARRGGBB, @color/x, ?attr/x, @android:color/x) as ARGB.</summary>
        internal int ResolveColorArgb(string value, Theme theme = null)
        {
            value = value.Trim();
            if (value.StartsWith("?", StringComparison.Ordinal) && theme != null)
            {
                var item = theme.Find(value.Substring(1).Replace("attr/", ""));
                if (item != null)
                    return ResolveColorArgb(item, theme);
            }
            if (value.StartsWith("@android:color/", StringComparison.Ordinal))
            {
                switch (value.Substring("@android:color/".Length))
                {
                    case "white":
                        return unchecked((int)0xffffffff);
                    case "black":
                        return unchecked((int)0xff000000);
                    case "transparent":
                        return 0;
                    // Any other framework color comes out as opaque gray here, where Android gives
                    // that color's own value.
                    default:
                        return unchecked((int)0xff808080);
                }
            }
            string plain = Deref(value).Trim();
            if (plain.StartsWith("#", StringComparison.Ordinal))
            {
                string hex = plain.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (hex.Length == 6)
                    argb |= 0xff000000;
                return unchecked((int)argb);
            }
            throw new NotFoundException("Not a color: " + value);
        }

        // ---------------------------------------------------------------- drawables

        public virtual Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>The drawable of a drawable file (shape, selector, image...) or a ColorDrawable of a color resource.</summary>
        public virtual Drawable GetDrawable(int id, Theme theme)
        {
            if (ResourceTable.NameOf(id) == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            if (ResourceTable.TypeOf(id) == "color")
                return new ColorDrawable(new Color(ResolveColorArgb(RawText(Find(id, "color")))));
            return DrawableResources.Load(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        /// <summary>Stand-in: a drawable attribute value (@drawable/x, @color/x, #color) as its drawable.</summary>
        internal Drawable ResolveDrawable(string value)
        {
            if (value == null || value == "@null")
                return null;
            if (value.StartsWith("@drawable/", StringComparison.Ordinal) || value.StartsWith("@mipmap/", StringComparison.Ordinal))
                return DrawableResources.Load(ResourceTable.IdOfReference(value));
            try
            {
                return new ColorDrawable(new Color(ResolveColorArgb(value)));
            }
            catch (NotFoundException)
            {
                return new ColorDrawable(new Color(0));
            }
        }

        // ---------------------------------------------------------------- ids and files

        /// <summary>The id of a resource by name: "name" with defType, "type/name" or "package:type/name"; 0 when none.</summary>
        public virtual int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            // defPackage and any package prefix are ignored. Android looks the name up in that
            // package.
            int colon = name.IndexOf(':');
            if (colon >= 0)
                name = name.Substring(colon + 1);
            int slash = name.IndexOf('/');
            string type = defType;
            if (slash >= 0)
            {
                type = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            return ResourceTable.IdOf(type, name);
        }

        /// <summary>The file of an xml/, menu/ or layout/ resource as a compiled parser gives it: references as "@id"
        /// (decimal), attribute names without namespace prefix, no namespace declarations.</summary>
        public virtual Android.Graphics.Typeface GetFont(int id) => Android.Graphics.Typeface.CreateFromFile(FileOf(id));

        public virtual XmlReader GetXml(int id)
        {
            string path = FileOf(id);
            var source = XDocument.Load(path);
            var compiled = new XDocument(Compile(source.Root));
            return compiled.CreateReader();
        }

        /// <summary>Stand-in: the path of the file of a file resource (layout, menu, xml, anim, drawable, font, raw).</summary>
        internal static string FileOf(int id)
        {
            string type = ResourceTable.TypeOf(id);
            string name = ResourceTable.NameOf(id);
            if (name == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            string dir = Path.Combine(Device.ResourcesDir, type == "anim" ? "anim" : type);
            if (Directory.Exists(dir))
            {
                foreach (var file in Directory.GetFiles(dir))
                    if (ResourceTable.Identifier(Path.GetFileName(file).Split('.')[0]) == name)
                        return file;
            }
            throw new NotFoundException("File res/" + type + "/" + name + " not found");
        }

        XElement Compile(XElement element)
        {
            var result = new XElement(element.Name.LocalName);
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                string value = attribute.Value;
                if (value.StartsWith("@", StringComparison.Ordinal))
                {
                    int id = ResourceTable.IdOfReference(value);
                    if (id != 0)
                        value = "@" + id.ToString(CultureInfo.InvariantCulture);
                }
                result.SetAttributeValue(attribute.Name.LocalName, value);
            }
            foreach (var node in element.Nodes())
            {
                if (node is XElement child)
                    result.Add(Compile(child));
                else if (node is XText text)
                    result.Add(new XText(text.Value));
            }
            return result;
        }

        // ---------------------------------------------------------------- styles and themes

        /// <summary>Stand-in: the items of a style (style="@style/x") with those of its parents, nearest first.</summary>
        internal IEnumerable<KeyValuePair<string, string>> StyleItems(string style)
        {
            var seen = new HashSet<string>();
            string name = style?.Replace("@style/", "").Replace("?attr/", "");
            while (name != null && seen.Add(name))
            {
                var element = Find("style", name);
                if (element == null)
                    yield break;
                foreach (var item in element.Elements("item"))
                    yield return new KeyValuePair<string, string>((string)item.Attribute("name"), item.Value.Trim());
                string parent = (string)element.Attribute("parent");
                string realName = (string)element.Attribute("name");
                if (parent != null)
                    name = parent.StartsWith("@android:", StringComparison.Ordinal) || parent.StartsWith("android:", StringComparison.Ordinal) || parent.Length == 0 ? null : parent.Replace("@style/", "");
                else
                    name = realName.Contains('.') ? realName.Substring(0, realName.LastIndexOf('.')) : null;
            }
        }

        public Theme NewTheme() => new Theme(this);

        /// <summary>A theme: the items of the styles applied to it, later ones winning.</summary>
        public partial class Theme : Java.Lang.Object
        {
            readonly Resources resources;
            readonly List<int> styles = new List<int>();

            internal Theme(Resources resources)
            {
                this.resources = resources;
            }

            /// <summary>
            /// force is ignored, and a later style always wins here. On Android, force false keeps
            /// attributes the theme already sets.
            /// </summary>
            public virtual void ApplyStyle(int resId, bool force) => styles.Add(resId);

            internal string Find(string attributeName)
            {
                for (int i = styles.Count - 1; i >= 0; i--)
                {
                    string style = ResourceTable.NameOf(styles[i]);
                    foreach (var item in resources.StyleItems(style))
                        if (item.Key == attributeName || item.Key == "android:" + attributeName)
                            return item.Value;
                }
                return null;
            }

            /// <summary>The value of a theme attribute (e.g. Resource.Attribute.my_text_color): colors and numbers go to
            /// Data, references to ResourceId. False when the theme does not set it.</summary>
            public virtual bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                // resolveRefs is ignored. A reference stays in ResourceId with Type Reference
                // unless it resolves as a color, number or boolean, whereas Android with
                // resolveRefs true follows it to its final value.
                string name = ResourceTable.NameOf(resid);
                string value = name == null ? null : Find(name);
                if (value == null)
                    return false;
                outValue.String = value;
                if (value.StartsWith("@", StringComparison.Ordinal))
                    outValue.ResourceId = ResourceTable.IdOfReference(value);
                try
                {
                    outValue.Data = resources.ResolveColorArgb(value, this);
                    outValue.Type = DataType.IntColorArgb8;
                    return true;
                }
                catch (NotFoundException)
                {
                }
                catch (FormatException)
                {
                }
                string plain = resources.Deref(value);
                if (int.TryParse(plain, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                {
                    outValue.Data = number;
                    outValue.Type = DataType.IntDec;
                }
                else if (plain == "true" || plain == "false")
                {
                    outValue.Data = plain == "true" ? 1 : 0;
                    outValue.Type = DataType.IntBoolean;
                }
                else
                {
                    outValue.Type = outValue.ResourceId != 0 ? DataType.Reference : DataType.String;
                }
                return true;
            }

            public Resources Resources => resources;
        }

        /// <summary>What the resource methods throw when an id or value is missing.</summary>
        public partial class NotFoundException : Exception
        {
            /// <summary>
            /// This derives from System.Exception, whereas Mono.Android's NotFoundException is a
            /// Java runtime exception, so handlers for Java.Lang.Exception do not catch this one.
            /// </summary>
            public NotFoundException()
            {
            }

            public NotFoundException(string name) : base(name)
            {
            }
        }
    }
}
