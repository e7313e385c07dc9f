// Part of the Android stand-in, not of Android: the resources of another installed package (e.g. an icon
// pack), read from the device folder's packages/PACKAGE/res/ in the plain Android folder form: values/*.xml
// (bool, string, ...), xml/NAME.xml, drawable*/NAME.png. Ids are handed out per package as names are asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Stub
{
    public sealed partial class PackageResources : Resources
    {
        readonly string dir;
        readonly List<(string Type, string Name)> ids = new List<(string, string)>();
        const int FirstId = 0x7e000001;

        PackageResources(string dir)
        {
            this.dir = dir;
        }

        /// <summary>The resources of the package, or null when the device folder has none for it.</summary>
        public static PackageResources Of(string packageName)
        {
            string dir = Device.PathOf("packages", packageName, "res");
            return Directory.Exists(dir) ? new PackageResources(dir) : null;
        }

        /// <summary>The file of a file resource (xml, drawable) of the package, or null.</summary>
        internal string FileOf(int id, bool required = true)
        {
            var (type, name) = Key(id);
            foreach (var folder in Directory.EnumerateDirectories(dir).Where(d => Path.GetFileName(d).Split('-')[0] == type))
            {
                var file = Directory.EnumerateFiles(folder).FirstOrDefault(f => Path.GetFileName(f).Split('.')[0] == name);
                if (file != null)
                    return file;
            }
            return required ? throw new NotFoundException("File res/" + type + "/" + name + " not found") : null;
        }

        (string Type, string Name) Key(int id)
        {
            lock (ids)
            {
                int index = id - FirstId;
                if (index < 0 || index >= ids.Count)
                    throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
                return ids[index];
            }
        }

        /// <summary>The value element of values/*.xml with this type and name, or null.</summary>
        XElement Value(string type, string name)
        {
            string values = Path.Combine(dir, "values");
            if (!Directory.Exists(values))
                return null;
            foreach (var file in Directory.GetFiles(values, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                var found = XDocument.Load(file).Root.Elements()
                    .FirstOrDefault(e => (string)e.Attribute("name") == name && (e.Name.LocalName == type || (e.Name.LocalName == "item" && (string)e.Attribute("type") == type)));
                if (found != null)
                    return found;
            }
            return null;
        }

        public override int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            name = name.Substring(name.IndexOf(':') + 1);
            string type = defType;
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                type = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            lock (ids)
            {
                int index = ids.IndexOf((type, name));
                if (index < 0)
                {
                    ids.Add((type, name));
                    index = ids.Count - 1;
                }
                int id = FirstId + index;
                bool exists = Value(type, name) != null || FileOf(id, false) != null;
                return exists ? id : 0;
            }
        }

        public override bool GetBoolean(int id)
        {
            var (type, name) = Key(id);
            var value = Value(type, name) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return value.Value.Trim() == "true";
        }

        public override XmlReader GetXml(int id) => XDocument.Load(FileOf(id)).CreateReader();

        public override Drawable GetDrawable(int id) => GetDrawable(id, null);

        public override Drawable GetDrawable(int id, Theme theme) => DrawableResources.LoadFile(FileOf(id));

        /// <summary>The image of a drawable resource (BitmapFactory.DecodeResource).</summary>
        internal Bitmap DecodeFile(int id) => ImageCodec.Decode(File.ReadAllBytes(FileOf(id)));
    }
}
