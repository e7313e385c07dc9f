// Stand-in of Mono.Android: Java.Lang.Class, the class of an object, kept as the .NET type.
using System;

namespace Java.Lang
{
    public sealed partial class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        /// <summary>The .NET type this class stands for (stand-in only).</summary>
        public Type Type { get; }

        public string Name => Type.FullName;

        public string SimpleName => Type.Name;

        public string CanonicalName => Type.FullName;

        public static Class FromType(Type type) => new Class(type);

        /// <summary>A class by Java name (e.g. "android.app.StatusBarManager"): the loaded type whose full name matches, ignoring case.</summary>
        public static Class ForName(string className)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                foreach (var type in assembly.GetExportedTypes())
                    if (string.Equals(type.FullName, className, StringComparison.OrdinalIgnoreCase))
                        return new Class(type);
            }
            throw new ClassNotFoundException(className);
        }

        /// <summary>A public method by Java name (camelCase is matched ignoring case) and parameter classes.</summary>
        public Java.Lang.Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            int count = parameterTypes?.Length ?? 0;
            foreach (var method in Type.GetMethods())
                if (string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase) && method.GetParameters().Length == count)
                    return new Java.Lang.Reflect.Method(method);
            throw new NoSuchMethodException(name);
        }

        public override string ToString() => "class " + Name;

        public override bool Equals(object obj) => obj is Class other && other.Type == Type;

        public override int GetHashCode() => Type.GetHashCode();
    }
}
