// Stand-in of Mono.Android: Android.Content.ComponentName, a package and class name pair.
using System;

namespace Android.Content
{
    public sealed partial class ComponentName : Java.Lang.Object, Android.OS.IParcelable
    {
        /// <summary>
        /// Null package or class names are stored as given here, whereas Android's constructor
        /// throws NullPointerException for either one.
        /// </summary>
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context pkg, Type cls) : this(pkg.PackageName, JavaNameOf(cls))
        {
        }

        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg.PackageName, JavaNameOf(cls.Type))
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public string ShortClassName => ClassName != null && PackageName != null && ClassName.StartsWith(PackageName + ".", StringComparison.Ordinal)
            ? ClassName.Substring(PackageName.Length) : ClassName;

        /// <summary>The Java name of a project class: the Name of its [Activity]/[Service]/[BroadcastReceiver] attribute, else its full name.</summary>
        public static string JavaNameOf(Type type)
        {
            foreach (var attribute in type.GetCustomAttributes(false))
            {
                // Only a component's own attribute names it (not, say, its [MetaData]).
                if (!(attribute is Android.App.ActivityAttribute || attribute is Android.App.ServiceAttribute || attribute is Android.App.BroadcastReceiverAttribute))
                    continue;
                var name = attribute.GetType().GetProperty("Name")?.GetValue(attribute) as string;
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            return type.FullName;
        }

        public string FlattenToString() => PackageName + "/" + ClassName;

        public string FlattenToShortString() => PackageName + "/" + ShortClassName;

        public static ComponentName UnflattenFromString(string str)
        {
            int slash = str?.IndexOf('/') ?? -1;
            if (slash < 0)
                return null;
            string pkg = str.Substring(0, slash);
            string cls = str.Substring(slash + 1);
            if (cls.StartsWith(".", StringComparison.Ordinal))
                cls = pkg + cls;
            return new ComponentName(pkg, cls);
        }

        public override bool Equals(object obj) => obj is ComponentName other && other.PackageName == PackageName && other.ClassName == ClassName;

        public override int GetHashCode() => (PackageName ?? "").GetHashCode() ^ (ClassName ?? "").GetHashCode();

        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }
}
