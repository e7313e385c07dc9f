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

        public override string ToString() => "class " + Name;

        public override bool Equals(object obj) => obj is Class other && other.Type == Type;

        public override int GetHashCode() => Type.GetHashCode();
    }
}
