// Stand-in of Mono.Android: Android.Content.IntentFilter, which intents a receiver wants.
using System.Collections.Generic;

namespace Android.Content
{
    public partial class IntentFilter : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly List<string> actions = new List<string>();
        readonly List<string> categories = new List<string>();
        readonly List<string> schemes = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action)
        {
            if (action != null && !actions.Contains(action))
                actions.Add(action);
        }

        public void AddCategory(string category)
        {
            if (category != null && !categories.Contains(category))
                categories.Add(category);
        }

        public void AddDataScheme(string scheme)
        {
            if (scheme != null && !schemes.Contains(scheme))
                schemes.Add(scheme);
        }

        public bool HasAction(string action) => actions.Contains(action);

        public bool HasCategory(string category) => categories.Contains(category);

        /// <summary>Stand-in of match(): the action is listed, every category of the intent is listed, and the data's scheme fits.</summary>
        public bool Matches(Intent intent)
        {
            if (intent?.Action == null || !actions.Contains(intent.Action))
                return false;
            if (intent.Categories != null)
                foreach (var category in intent.Categories)
                    if (!categories.Contains(category))
                        return false;
            string data = intent.Data?.ToString();
            string scheme = data == null || data.IndexOf(':') < 0 ? null : data.Substring(0, data.IndexOf(':'));
            // A filter without schemes takes only intents without data; with schemes, the data's scheme must be listed.
            if (schemes.Count > 0 ? scheme == null || !schemes.Contains(scheme) : scheme != null)
                return false;
            return true;
        }
    }
}
