// Part of the Android stand-in (not an Android type): finds the file of a drawable/raw resource id in the app's
// Resources folder, through the generated resource designer (ResourceConstant.Drawable etc.) of the loaded app.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Graphics
{
    internal static partial class ResourceFiles
    {
        /// <summary>The file of a resource id (drawable, mipmap or raw), or null.</summary>
        public static string Find(int id)
        {
            foreach (string kind in new[] { "Drawable", "Mipmap", "Raw" })
            {
                string name = NameOf(kind, id);
                if (name == null)
                    continue;
                string dir = Stub.Device.ResourcesDir;
                if (!Directory.Exists(dir))
                    return null;
                string folderPrefix = kind.ToLowerInvariant();
                foreach (var folder in Directory.EnumerateDirectories(dir).Where(d => System.IO.Path.GetFileName(d).StartsWith(folderPrefix, StringComparison.Ordinal)))
                {
                    var file = Directory.EnumerateFiles(folder).FirstOrDefault(f => System.IO.Path.GetFileNameWithoutExtension(f).Split('.')[0] == name);
                    if (file != null)
                        return file;
                }
            }
            return null;
        }

        /// <summary>The name of a resource id of one kind, from the designer constants of the loaded assemblies.</summary>
        public static string NameOf(string kind, int id)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant+" + kind, false);
                if (type == null)
                    continue;
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (field.IsLiteral && field.FieldType == typeof(int) && (int)field.GetRawConstantValue() == id)
                        return field.Name;
            }
            return null;
        }
    }
}
