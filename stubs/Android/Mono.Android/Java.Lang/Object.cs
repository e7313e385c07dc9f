// Stand-in of Mono.Android: Java.Lang.Object, the base of every Java-bound type.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public partial class Object : IDisposable, Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        public Object()
        {
        }

        /// <summary>
        /// Both arguments are ignored here, unlike Mono.Android, which wraps the given JNI handle.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Always zero in this stub, whereas Mono.Android gives the object's JNI reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        bool peerDisposed;

        /// <summary>As on Android, only the first call disposes the peer; later calls do nothing.</summary>
        public void Dispose()
        {
            if (peerDisposed)
                return;
            peerDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>A Java array of objects, kept as a wrapper around the items.</summary>
        public static Object FromArray<T>(T[] value)
        {
            // Kept as a .NET wrapper here; Mono.Android copies the items into a new Java array.
            return new JavaArray(value);
        }

        public T[] ToArray<T>()
        {
            if (this is JavaArray array)
            {
                var result = new List<T>();
                foreach (var item in array.Items)
                    result.Add((T)item);
                return result.ToArray();
            }
            return new[] { (T)(object)this };
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(int value) => new JavaValue(value);

        public static explicit operator string(Object value) => value?.ToString();

        static T Unbox<T>(Object value)
        {
            if (value is JavaValue boxed)
                return (T)System.Convert.ChangeType(boxed.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            throw new InvalidCastException("Cannot cast " + (value?.GetType().Name ?? "null") + " to " + typeof(T).Name);
        }

        public static explicit operator int(Object value) => Unbox<int>(value);

        sealed class JavaArray : Object
        {
            public JavaArray(System.Array items)
            {
                Items = items;
            }

            public System.Array Items { get; }
        }
    }

    /// <summary>Part of the stand-in: a boxed primitive value.</summary>
    public partial class JavaValue : Object
    {
        public JavaValue(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is JavaValue other && Equals(Value, other.Value);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }
}
