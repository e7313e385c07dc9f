// Stand-in of Mono.Android: the IAttributeSet that the inflater hands to a view, built from one element of a layout
// file. It keeps the element's attributes: framework ones (android:name) and the app's own (any other namespace).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Android.Util
{
    internal sealed partial class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        readonly Dictionary<string, string> framework = new Dictionary<string, string>();
        readonly Dictionary<string, string> app = new Dictionary<string, string>();

        public XmlAttributeSet(XElement element)
        {
            Element = element;
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                string ns = attribute.Name.NamespaceName;
                if (ns == AndroidNamespace)
                    framework[attribute.Name.LocalName] = attribute.Value;
                else if (ns.Length == 0)
                    framework[attribute.Name.LocalName] = attribute.Value; // style="..." and other plain attributes
                else
                    app[attribute.Name.LocalName] = attribute.Value;
            }
            // Attributes of the element's style count when the element does not set them itself.
            if (framework.TryGetValue("style", out string style))
            {
                foreach (var item in Android.Content.Res.Resources.System.StyleItems(style))
                {
                    var target = item.Key.StartsWith("android:", StringComparison.Ordinal) ? framework : app;
                    string name = item.Key.StartsWith("android:", StringComparison.Ordinal) ? item.Key.Substring(8) : item.Key;
                    if (!target.ContainsKey(name))
                        target[name] = item.Value;
                }
            }
        }

        public XElement Element { get; }

        /// <summary>The value of android:name, or null.</summary>
        public string GetFrameworkValue(string name) => framework.TryGetValue(name, out string value) ? value : null;

        /// <summary>The value of an attribute of the app (app:name, custom:name...), or null.</summary>
        public string GetAppValue(string name) => app.TryGetValue(name, out string value) ? value : null;

        /// <summary>The value of a styleable attribute name: "android:x" is a framework attribute, "x" the app's own.</summary>
        public string GetValue(string attributeName)
        {
            if (attributeName == null)
                return null;
            if (attributeName.StartsWith("android:", StringComparison.Ordinal))
                return GetFrameworkValue(attributeName.Substring(8));
            return GetAppValue(attributeName) ?? GetFrameworkValue(attributeName);
        }

        public int GetIdAttributeResourceValue(int defaultValue)
        {
            string value = GetFrameworkValue("id");
            if (value == null)
                return defaultValue;
            int id = Android.Stub.ResourceTable.IdOfReference(value);
            return id != 0 ? id : defaultValue;
        }

        /// <summary>layout_width/layout_height: MatchParent (-1), WrapContent (-2) or pixels; null when absent.</summary>
        public int? GetLayoutSize(string name)
        {
            string value = GetFrameworkValue(name);
            if (value == null)
                return null;
            switch (value)
            {
                case "match_parent":
                case "fill_parent":
                    return -1;
                case "wrap_content":
                    return -2;
                default:
                    return Android.Content.Res.Resources.System.ResolveDimensionPixels(value);
            }
        }

        public override string ToString() => "<" + Element.Name.LocalName + "> attributes";
    }
}
