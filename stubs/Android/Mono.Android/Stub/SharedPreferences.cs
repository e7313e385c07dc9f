// Part of the Android stand-in, not of Android: ISharedPreferences kept as a JSON file in the device folder,
// data/shared_prefs/NAME.json, so settings survive a restart. One instance per name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Content;

namespace Android.Stub
{
    public sealed partial class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();

        readonly object gate = new object();
        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        SharedPreferences(string path)
        {
            this.path = path;
            Load();
        }

        /// <summary>The preferences of a name in the current device folder.</summary>
        public static SharedPreferences Get(string name)
        {
            string file = Device.PathOf("data", "shared_prefs", (name ?? "default") + ".json");
            lock (open)
            {
                if (!open.TryGetValue(file, out var prefs))
                    open[file] = prefs = new SharedPreferences(file);
                return prefs;
            }
        }

        /// <summary>Forgets the loaded preferences (a restart of the app reads them again from the files).</summary>
        public static void Reset()
        {
            lock (open)
                open.Clear();
        }

        void Load()
        {
            if (!File.Exists(path))
                return;
            JsonNode root;
            try
            {
                root = JsonNode.Parse(File.ReadAllText(path));
            }
            catch (JsonException e)
            {
                Console.Error.WriteLine("Unreadable preferences file " + path + ": " + e.Message);
                return;
            }
            if (root is not JsonObject obj)
                return;
            foreach (var pair in obj)
                values[pair.Key] = FromJson(pair.Value);
        }

        static object FromJson(JsonNode node)
        {
            switch (node)
            {
                case null:
                    return null;
                case JsonArray array:
                    return new HashSet<string>(array.Select(n => n?.ToString()));
                case JsonValue value:
                    var element = value.GetValue<JsonElement>();
                    switch (element.ValueKind)
                    {
                        case JsonValueKind.True: return true;
                        case JsonValueKind.False: return false;
                        case JsonValueKind.String: return element.GetString();
                        case JsonValueKind.Number:
                            if (element.TryGetInt32(out int i)) return i;
                            if (element.TryGetInt64(out long l)) return l;
                            return element.GetSingle();
                    }
                    return null;
            }
            return null;
        }

        void Save()
        {
            var obj = new JsonObject();
            foreach (var pair in values)
            {
                obj[pair.Key] = pair.Value switch
                {
                    null => null,
                    string s => JsonValue.Create(s),
                    bool b => JsonValue.Create(b),
                    int i => JsonValue.Create(i),
                    long l => JsonValue.Create(l),
                    float f => JsonValue.Create(f),
                    ICollection<string> set => new JsonArray(set.Select(x => (JsonNode)JsonValue.Create(x)).ToArray()),
                    _ => JsonValue.Create(pair.Value.ToString()),
                };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            File.WriteAllText(temp, obj.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, path, true);
        }

        T Read<T>(string key, T defValue)
        {
            lock (gate)
            {
                if (key == null || !values.TryGetValue(key, out var value) || value == null)
                    return defValue;
                if (value is T typed)
                    return typed;
                try
                {
                    // Android throws ClassCastException whenever the stored type differs from the
                    // getter's type. This stub first tries Convert.ChangeType, so GetInt on a
                    // stored true gives 1. A float saved as 1.0 comes back from the file as int 1,
                    // and GetFloat still reads it.
                    return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException)
                {
                    throw new Java.Lang.ClassCastException(value.GetType().Name + " cannot be cast to " + typeof(T).Name);
                }
            }
        }

        public IDictionary<string, object> All
        {
            get { lock (gate) return new Dictionary<string, object>(values); }
        }

        public bool Contains(string key)
        {
            lock (gate) return key != null && values.ContainsKey(key);
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);

        public float GetFloat(string key, float defValue) => Read(key, defValue);

        public int GetInt(string key, int defValue) => Read(key, defValue);

        public long GetLong(string key, long defValue) => Read(key, defValue);

        public string GetString(string key, string defValue)
        {
            lock (gate)
            {
                if (key == null || !values.TryGetValue(key, out var value) || value == null)
                    return defValue;
                return value as string ?? throw new Java.Lang.ClassCastException(value.GetType().Name + " cannot be cast to String");
            }
        }

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            // Android returns the stored set itself and throws ClassCastException when the value
            // is not a set. This stub returns a copy, and gives defValues for a value of another
            // type.
            lock (gate)
                return key != null && values.TryGetValue(key, out var value) && value is ICollection<string> set ? new HashSet<string>(set) : defValues;
        }

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            // Android keeps only weak references to these listeners; this list holds them strongly
            // until they are unregistered.
            lock (gate)
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (gate)
                listeners.Remove(listener);
        }

        void Apply(Dictionary<string, object> changes, HashSet<string> removed, bool clear)
        {
            var changed = new List<string>();
            ISharedPreferencesOnSharedPreferenceChangeListener[] toCall;
            lock (gate)
            {
                if (clear)
                {
                    changed.AddRange(values.Keys);
                    values.Clear();
                }
                foreach (var key in removed)
                    if (values.Remove(key))
                        changed.Add(key);
                foreach (var pair in changes)
                {
                    values[pair.Key] = pair.Value;
                    // Android skips notifying a put whose new value equals the stored one; this
                    // stub notifies every put key.
                    changed.Add(pair.Key);
                }
                Save();
                toCall = listeners.ToArray();
            }
            if (toCall.Length == 0)
                return;
            void Notify()
            {
                foreach (var key in changed.Distinct())
                    foreach (var listener in toCall)
                        listener.OnSharedPreferenceChanged(this, key);
            }
            if (MainThread.IsCurrent)
                Notify();
            else
                MainThread.Post(Notify);
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            readonly HashSet<string> removed = new HashSet<string>();
            bool clear;

            public Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                if (value == null)
                    return Remove(key);
                removed.Remove(key);
                changes[key] = value;
                return this;
            }

            /// <summary>
            /// Unlike Android, where apply() updates memory at once but writes the file in the
            /// background, this stub's apply() is commit(): it writes the file before it returns.
            /// </summary>
            public void Apply() => Commit();

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public bool Commit()
            {
                owner.Apply(new Dictionary<string, object>(changes), new HashSet<string>(removed), clear);
                changes.Clear();
                removed.Clear();
                clear = false;
                // Android's commit() returns false when the write fails; this stub always returns
                // true, and a failed write throws from Save instead.
                return true;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new HashSet<string>(values));

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Remove(key);
                removed.Add(key);
                return this;
            }
        }
    }
}
