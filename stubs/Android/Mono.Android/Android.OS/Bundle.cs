// Stand-in of Mono.Android: Android.OS.Bundle (and BaseBundle's members), a map of keyed values.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public partial class BaseBundle : Java.Lang.Object
    {
        /// <summary>The values by key (stand-in: .NET values as they were put).</summary>
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public int Size() => Values.Count;

        public bool ContainsKey(string key) => key != null && Values.ContainsKey(key);

        public ICollection<string> KeySet() => Values.Keys.ToList();

        public void Clear() => Values.Clear();

        public void Remove(string key)
        {
            if (key != null)
                Values.Remove(key);
        }

        /// <summary>The value of a key as a Java object (strings and numbers wrapped), or null.</summary>
        public Java.Lang.Object Get(string key)
        {
            if (key == null || !Values.TryGetValue(key, out var value) || value == null)
                return null;
            return value as Java.Lang.Object ?? (value is string s ? new Java.Lang.String(s) : new Java.Lang.JavaValue(value));
        }

        /// <summary>Stand-in: the raw value of a key.</summary>
        public object GetValue(string key) => key != null && Values.TryGetValue(key, out var value) ? value : null;

        protected T Read<T>(string key, T defaultValue)
        {
            if (key != null && Values.TryGetValue(key, out var value))
            {
                if (value is T typed)
                    return typed;
                if (value is Java.Lang.JavaValue boxed && boxed.Value is T inner)
                    return inner;
            }
            return defaultValue;
        }

        public void PutString(string key, string value) => Values[key] = value;

        /// <summary>
        /// Any stored value gives its text here, so an int put as 5 reads back as "5"; Android
        /// returns null for a value that is not a string.
        /// </summary>
        public string GetString(string key) => GetValue(key)?.ToString();

        /// <summary>
        /// A key that holds null yields null here, whereas Android falls back to the default
        /// whenever the string is null.
        /// </summary>
        public string GetString(string key, string defaultValue) => ContainsKey(key) ? GetString(key) : defaultValue;

        public void PutInt(string key, int value) => Values[key] = value;

        public int GetInt(string key) => Read(key, 0);

        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);

        public void PutLong(string key, long value) => Values[key] = value;

        /// <summary>
        /// A stored int is widened to long here; Android gives the default for any value that is
        /// not a long.
        /// </summary>
        public long GetLong(string key, long defaultValue) => GetValue(key) is int i ? i : Read(key, defaultValue);

        public void PutBoolean(string key, bool value) => Values[key] = value;

        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
    }

    public sealed partial class Bundle : BaseBundle, IParcelable
    {
        public Bundle()
        {
        }

        public Bundle(Bundle bundle)
        {
            if (bundle != null)
                PutAll(bundle);
        }

        public static readonly Bundle Empty = new Bundle();

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.Values)
                Values[pair.Key] = pair.Value;
        }

        public void PutFloat(string key, float value) => Values[key] = value;

        public float GetFloat(string key, float defaultValue) => Read(key, defaultValue);

        public void PutParcelable(string key, IParcelable value) => Values[key] = value;

        public Java.Lang.Object GetParcelable(string key) => GetValue(key) as Java.Lang.Object;

        public void PutParcelableArrayList(string key, IList<IParcelable> value) => Values[key] = value;

        public override string ToString() => "Bundle[{" + string.Join(", ", Values.Select(p => p.Key + "=" + p.Value)) + "}]";
    }

    public partial interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public partial interface IBinder : Android.Runtime.IJavaObject
    {
    }
}
