// Stand-in of Mono.Android: Android.Content.ContentValues, column values for a content provider row.
using System.Collections.Generic;

namespace Android.Content
{
    public sealed partial class ContentValues : Java.Lang.Object, Android.OS.IParcelable
    {
        /// <summary>Stand-in: the values by column.</summary>
        public IDictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void Put(string key, string value) => Values[key] = value;

        public void Put(string key, int value) => Values[key] = value;

        public bool ContainsKey(string key) => Values.ContainsKey(key);

        /// <summary>The value of a column as a Java object (strings and numbers wrapped), or null.</summary>
        public Java.Lang.Object Get(string key)
        {
            if (key == null || !Values.TryGetValue(key, out var value) || value == null)
                return null;
            return value as Java.Lang.Object ?? (value is string s ? new Java.Lang.String(s) : new Java.Lang.JavaValue(value));
        }

        public int Size() => Values.Count;

        public ICollection<string> KeySet() => Values.Keys;

        public void Clear() => Values.Clear();

        public void Remove(string key) => Values.Remove(key);
    }
}
