// Stand-in of Mono.Android: Android.Content.Intent, a description of something to start or deliver.
// It keeps action, data, type, categories, component, package, flags and extras.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.OS;

namespace Android.Content
{
    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionPickActivity = "android.intent.action.PICK_ACTIVITY";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionCreateShortcut = "android.intent.action.CREATE_SHORTCUT";
        public const string ActionVoiceCommand = "android.intent.action.VOICE_COMMAND";
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string ActionUninstallPackage = "android.intent.action.UNINSTALL_PACKAGE";
        public const string ActionPackageAdded = "android.intent.action.PACKAGE_ADDED";
        public const string ActionPackageRemoved = "android.intent.action.PACKAGE_REMOVED";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";

        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryHome = "android.intent.category.HOME";

        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraReturnResult = "android.intent.extra.RETURN_RESULT";
        public const string ExtraShortcutIntent = "android.intent.extra.shortcut.INTENT";
        public const string ExtraShortcutName = "android.intent.extra.shortcut.NAME";
        public const string ExtraShortcutIcon = "android.intent.extra.shortcut.ICON";
        public const string ExtraShortcutIconResource = "android.intent.extra.shortcut.ICON_RESOURCE";
        public const string ExtraReplacing = "android.intent.extra.REPLACING";

        readonly List<string> categories = new List<string>();
        Bundle extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        /// <summary>
        /// The copy leaves ClipData unset, while Android's copy constructor also copies the clip
        /// data.
        /// </summary>
        public Intent(Intent o)
        {
            if (o == null)
                return;
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Component = o.Component;
            Package = o.Package;
            Flags = o.Flags;
            categories.AddRange(o.categories);
            if (o.extras != null)
                extras = new Bundle(o.extras);
        }

        protected Intent(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ComponentName Component { get; set; }

        public string Package { get; set; }

        public ActivityFlags Flags { get; set; }

        public ClipData ClipData { get; set; }

        /// <summary>
        /// The caller gets a new list, so adding to it leaves the intent unchanged; Android returns
        /// the intent's own category set.
        /// </summary>
        public ICollection<string> Categories => categories.Count == 0 ? null : categories.ToList();

        public Bundle Extras => extras == null ? null : new Bundle(extras);

        Bundle Store => extras ??= new Bundle();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        /// <summary>
        /// Only the type is trimmed and lower-cased here; Android also drops MIME parameters after
        /// a semicolon and normalizes the data's scheme.
        /// </summary>
        public Intent SetDataAndTypeAndNormalize(Android.Net.Uri data, string type) => SetDataAndType(data, type?.Trim().ToLowerInvariant());

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetClassName(string packageName, string className)
        {
            Component = new ComponentName(packageName, className);
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
                categories.Add(category);
            return this;
        }

        public bool HasCategory(string category) => categories.Contains(category);

        public Intent PutExtra(string name, string value) { Store.PutString(name, value); return this; }

        public Intent PutExtra(string name, bool value) { Store.PutBoolean(name, value); return this; }

        public Intent PutExtra(string name, int value) { Store.PutInt(name, value); return this; }

        public Intent PutExtra(string name, long value) { Store.PutLong(name, value); return this; }

        public Intent PutExtra(string name, float value) { Store.PutFloat(name, value); return this; }

        public Intent PutExtra(string name, IParcelable value) { Store.PutParcelable(name, value); return this; }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { Store.PutParcelableArrayList(name, value); return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);

        public Java.Lang.Object GetParcelableExtra(string name) => extras?.GetParcelable(name);

        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            if (Component != null)
                return Component;
            // Lookup passes 0 as flags, where Android asks for MATCH_DEFAULT_ONLY, and a null
            // manager gives null here rather than throwing.
            var info = pm?.ResolveActivity(this, 0);
            return info?.ActivityInfo == null ? null : new ComponentName(info.ActivityInfo.PackageName, info.ActivityInfo.Name);
        }

        public Java.Lang.Object Clone() => new Intent(this);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null)
                chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>Reads an intent written by ToUri (the "intent:...#Intent;...;end" form) or a plain URI (an ACTION_VIEW of it).</summary>
        public static Intent ParseUri(string uri, IntentUriType flags)
        {
            // The flags argument is ignored, so android-app: URIs are not read here, though
            // Android parses them when AndroidAppScheme is set.
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            int marker = uri.IndexOf("#Intent;", StringComparison.Ordinal);
            if (marker < 0)
                return new Intent(ActionView, Android.Net.Uri.Parse(uri));
            var intent = new Intent(ActionView);
            string dataPart = uri.Substring(0, marker);
            if (dataPart.StartsWith("intent:", StringComparison.Ordinal))
                dataPart = dataPart.Substring("intent:".Length);
            if (dataPart.Length > 0)
                intent.Data = Android.Net.Uri.Parse(dataPart);
            foreach (var part in uri.Substring(marker + "#Intent;".Length).Split(';'))
            {
                if (part == "end" || part.Length == 0)
                    continue;
                int eq = part.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = part.Substring(0, eq);
                string value = System.Uri.UnescapeDataString(part.Substring(eq + 1));
                switch (key)
                {
                    case "action": intent.Action = value; break;
                    case "category": intent.AddCategory(value); break;
                    case "type": intent.Type = value; break;
                    case "package": intent.Package = value; break;
                    case "component": intent.Component = ComponentName.UnflattenFromString(value); break;
                    case "launchFlags": intent.Flags = (ActivityFlags)Convert.ToInt32(value, value.StartsWith("0x") ? 16 : 10); break;
                    default:
                        if (key.Length > 2 && key[1] == '.')
                        {
                            string name = key.Substring(2);
                            switch (key[0])
                            {
                                case 'S': intent.PutExtra(name, value); break;
                                // Only the exact lower-case "true" gives true here; Android parses
                                // the boolean without regard to case.
                                case 'B': intent.PutExtra(name, value == "true"); break;
                                case 'i': intent.PutExtra(name, int.Parse(value)); break;
                                case 'l': intent.PutExtra(name, long.Parse(value)); break;
                                case 'f': intent.PutExtra(name, float.Parse(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                                // An unknown type letter stores the value as a string here, where
                                // Android rejects the URI with URISyntaxException.
                                default: intent.PutExtra(name, value); break;
                            }
                        }
                        break;
                }
            }
            if (intent.Action == ActionView && intent.Data == null && intent.Component != null)
                intent.Action = null;
            return intent;
        }

        /// <summary>Writes the intent in the "intent:...#Intent;...;end" form that ParseUri reads.</summary>
        public string ToUri(IntentUriType flags)
        {
            var sb = new StringBuilder();
            if (Data != null)
                sb.Append(Data.ToString());
            // The stub puts "intent:" before the whole data string; Android instead drops the
            // data's scheme there and writes it as a "scheme=" part.
            if (flags.HasFlag(IntentUriType.Scheme))
                sb.Insert(0, "intent:");
            sb.Append("#Intent;");
            if (Action != null) sb.Append("action=").Append(Uri.EscapeDataString(Action)).Append(';');
            foreach (var category in categories) sb.Append("category=").Append(Uri.EscapeDataString(category)).Append(';');
            if (Type != null) sb.Append("type=").Append(Uri.EscapeDataString(Type)).Append(';');
            if (Flags != 0) sb.Append("launchFlags=0x").Append(((int)Flags).ToString("x")).Append(';');
            if (Package != null) sb.Append("package=").Append(Uri.EscapeDataString(Package)).Append(';');
            if (Component != null) sb.Append("component=").Append(Uri.EscapeDataString(Component.FlattenToShortString())).Append(';');
            if (extras != null)
            {
                foreach (var key in extras.KeySet())
                {
                    object value = extras.GetValue(key);
                    char kind = value switch { string _ => 'S', bool _ => 'B', int _ => 'i', long _ => 'l', float _ => 'f', _ => '\0' };
                    if (kind != '\0')
                        sb.Append(kind).Append('.').Append(Uri.EscapeDataString(key)).Append('=')
                          .Append(Uri.EscapeDataString(value is bool b ? (b ? "true" : "false") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))).Append(';');
                }
            }
            sb.Append("end");
            return sb.ToString();
        }

        /// <summary>One line for the device's record: action, data, type, component or package, categories, extras.</summary>
        public override string ToString()
        {
            // The line lists bare values, unlike Android's "Intent { act=... dat=... }" form.
            var parts = new List<string>();
            if (Action != null) parts.Add(Action);
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            if (Component != null) parts.Add(Component.FlattenToShortString());
            else if (Package != null) parts.Add(Package);
            if (categories.Count > 0) parts.Add("categories=" + string.Join(",", categories));
            if (extras != null && extras.Size() > 0)
                parts.Add("extras={" + string.Join(", ", extras.KeySet().Select(k => k + "=" + DescribeExtra(extras.GetValue(k)))) + "}");
            return string.Join(" ", parts);
        }

        static string DescribeExtra(object value) => value switch
        {
            null => "null",
            string s => s,
            Intent i => "[" + i + "]",
            System.Collections.IEnumerable e => "[" + string.Join(", ", e.Cast<object>()) + "]",
            _ => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
        };

        public partial class ShortcutIconResource : Java.Lang.Object, IParcelable
        {
            public string PackageName { get; set; }

            public string ResourceName { get; set; }

            public override string ToString() => ResourceName;
        }
    }

    [Flags]
    public enum IntentUriType
    {
        None = 0,
        Scheme = 1,
        AndroidAppScheme = 2,
        AllowUnsafe = 4,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        FromBackground = 0x4,
        DebugLogResolution = 0x8,
        ExcludeStoppedPackages = 0x10,
        IncludeStoppedPackages = 0x20,
        GrantPersistableUriPermission = 0x40,
        GrantPrefixUriPermission = 0x80,
        RequireNonBrowser = 0x400,
        RequireDefault = 0x200,
        MatchExternal = 0x800,
        LaunchAdjacent = 0x1000,
        RetainInRecents = 0x2000,
        TaskOnHome = 0x4000,
        ClearTask = 0x8000,
        NoAnimation = 0x10000,
        ReorderToFront = 0x20000,
        NoUserAction = 0x40000,
        PreviousIsTop = 0x1000000,
        ForwardResult = 0x2000000,
        ClearWhenTaskReset = 0x80000,
        NewDocument = 0x80000,
        LaunchedFromHistory = 0x100000,
        ResetTaskIfNeeded = 0x200000,
        BroughtToFront = 0x400000,
        ExcludeFromRecents = 0x800000,
        ClearTop = 0x4000000,
        MultipleTask = 0x8000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }
}
