// Part of the Android stand-in, not of Android: the table of the app's resource ids, read by reflection from the
// generated _Microsoft.Android.Resource.Designer.ResourceConstant (Id, Layout, String, Color, Styleable, ...) of
// the loaded assemblies. It maps an id to its (type, name) and back, and a Styleable int[] to its attribute names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Stub
{
    public static class ResourceTable
    {
        // C# class name of the generated nested class -> resource type as written in res/ ("@type/name").
        static readonly Dictionary<string, string> TypeOfClass = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Array"] = "array", ["Attribute"] = "attr", ["Boolean"] = "bool", ["Color"] = "color",
            ["Dimension"] = "dimen", ["Font"] = "font", ["Drawable"] = "drawable", ["Id"] = "id", ["Integer"] = "integer",
            ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Raw"] = "raw", ["String"] = "string",
            ["Style"] = "style", ["Xml"] = "xml", ["Animator"] = "animator", ["Plurals"] = "plurals",
        };

        static readonly object gate = new object();
        static Dictionary<int, (string Type, string Name)> byId;
        static Dictionary<(string Type, string Name), int> byName;
        static List<(string Name, int[] Array)> styleables;
        static Dictionary<string, string[]> styleableAttrs;
        static int assembliesSeen;

        /// <summary>Forgets what was read (after another assembly with resources is loaded).</summary>
        public static void Reset()
        {
            lock (gate)
                byId = null;
        }

        static void Load()
        {
            lock (gate)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                // Read again when nothing was found yet and more assemblies are loaded (the app came later).
                if (byId != null && (byId.Count > 0 || assemblies.Length == assembliesSeen))
                    return;
                assembliesSeen = assemblies.Length;
                var ids = new Dictionary<int, (string, string)>();
                var names = new Dictionary<(string, string), int>();
                var arrays = new List<(string, int[])>();
                var attrs = new Dictionary<string, string[]>();
                foreach (var assembly in assemblies)
                {
                    Type root;
                    try
                    {
                        root = assembly.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant", false);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (root == null)
                        continue;
                    foreach (var nested in root.GetNestedTypes())
                    {
                        if (nested.Name == "Styleable")
                        {
                            ReadStyleables(nested, arrays, attrs);
                            continue;
                        }
                        if (!TypeOfClass.TryGetValue(nested.Name, out string type))
                            continue;
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType != typeof(int))
                                continue;
                            int id = (int)field.GetValue(null);
                            ids[id] = (type, field.Name);
                            names[(type, field.Name)] = id;
                        }
                    }
                }
                byName = names;
                styleables = arrays;
                styleableAttrs = attrs;
                byId = ids;
            }
        }

        static void ReadStyleables(Type styleable, List<(string, int[])> arrays, Dictionary<string, string[]> attrs)
        {
            var fields = styleable.GetFields(BindingFlags.Public | BindingFlags.Static);
            var declared = ReadDeclaredStyleables();
            var arrayNames = new List<string>();
            foreach (var field in fields)
            {
                if (field.FieldType == typeof(int[]))
                {
                    arrays.Add((field.Name, (int[])field.GetValue(null)));
                    arrayNames.Add(field.Name);
                }
            }
            // Attribute names: from values/attrs.xml when present, else from the X_attr constants (index values).
            foreach (var (name, array) in arrays)
            {
                if (declared.TryGetValue(name, out var list) && list.Count == array.Length)
                {
                    attrs[name] = list.ToArray();
                    continue;
                }
                var result = new string[array.Length];
                foreach (var field in fields)
                {
                    if (field.FieldType != typeof(int) || !field.Name.StartsWith(name + "_", StringComparison.Ordinal))
                        continue;
                    // The constant belongs to the longest styleable name that prefixes it.
                    string owner = arrayNames.Where(n => field.Name.StartsWith(n + "_", StringComparison.Ordinal)).OrderByDescending(n => n.Length).First();
                    if (owner != name)
                        continue;
                    int index = (int)field.GetValue(null);
                    if (index < 0 || index >= result.Length)
                        continue;
                    string attr = field.Name.Substring(name.Length + 1);
                    result[index] = attr.StartsWith("android_", StringComparison.Ordinal) ? "android:" + attr.Substring(8) : attr;
                }
                attrs[name] = result;
            }
        }

        /// <summary>declare-styleable name (as identifier) -> attribute names, from the values/ files shipped with the app.</summary>
        static Dictionary<string, List<string>> ReadDeclaredStyleables()
        {
            var result = new Dictionary<string, List<string>>();
            string dir = Path.Combine(Device.ResourcesDir, "values");
            if (!Directory.Exists(dir))
                return result;
            foreach (var file in Directory.GetFiles(dir, "*.xml"))
            {
                XDocument doc;
                try
                {
                    doc = XDocument.Load(file);
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var element in doc.Root.Elements("declare-styleable"))
                {
                    string name = Identifier((string)element.Attribute("name"));
                    result[name] = element.Elements("attr").Select(a => (string)a.Attribute("name")).ToList();
                }
            }
            return result;
        }

        /// <summary>The C# identifier of a resource name ("AppTheme.Wallpaper" -> "AppTheme_Wallpaper").</summary>
        public static string Identifier(string name) => name?.Replace('.', '_').Replace(':', '_');

        /// <summary>The id of "@type/name" (name as in res/, dots allowed), or 0 when there is none.</summary>
        public static int IdOf(string type, string name)
        {
            Load();
            if (type == null || name == null)
                return 0;
            return byName.TryGetValue((type, Identifier(name)), out int id) ? id : 0;
        }

        /// <summary>The id of a reference such as "@string/x", "@+id/x", "?attr/x" or "@android:color/x" (0 when unknown
        /// or a framework resource).</summary>
        public static int IdOfReference(string reference)
        {
            if (string.IsNullOrEmpty(reference) || (reference[0] != '@' && reference[0] != '?'))
                return 0;
            string body = reference.Substring(1).TrimStart('+');
            if (body.StartsWith("android:", StringComparison.Ordinal))
                return 0;
            int slash = body.IndexOf('/');
            if (slash < 0)
                return IdOf("attr", body);
            return IdOf(body.Substring(0, slash), body.Substring(slash + 1));
        }

        /// <summary>The name of an id (e.g. "app_name"), or null.</summary>
        public static string NameOf(int id)
        {
            Load();
            return byId.TryGetValue(id, out var entry) ? entry.Name : null;
        }

        /// <summary>The type of an id (e.g. "string"), or null.</summary>
        public static string TypeOf(int id)
        {
            Load();
            return byId.TryGetValue(id, out var entry) ? entry.Type : null;
        }

        /// <summary>The names of the attributes of a Resource.Styleable array, in index order ("android:text" for
        /// framework attributes, plain names for the app's own), or null when the array is not a styleable.</summary>
        public static string[] AttributesOf(int[] styleable)
        {
            Load();
            if (styleable == null)
                return null;
            foreach (var (name, array) in styleables)
                if (ReferenceEquals(array, styleable))
                    return styleableAttrs[name];
            foreach (var (name, array) in styleables)
                if (array.SequenceEqual(styleable))
                    return styleableAttrs[name];
            return null;
        }
    }
}
