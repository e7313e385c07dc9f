// Stand-in of Mono.Android: Android.Runtime.IJavaObject and the JavaCast extension.
using System;

namespace Android.Runtime
{
    public partial interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public static partial class Extensions
    {
        /// <summary>Casts a Java-bound object to another bound type; here the object is the type already.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return instance as TResult;
        }
    }
}
