// Part of the Android stand-in, not of Android: what the system does to the app's activities, for the host
// program and tests. Everything runs on the main thread (Looper.MainLooper); the calls wait for it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Stub
{
    public static partial class ActivityThread
    {
        static readonly List<Activity> stack = new List<Activity>();

        /// <summary>The activity on top (resumed), or null.</summary>
        public static Activity Current
        {
            get { lock (stack) return stack.Count == 0 ? null : stack[stack.Count - 1]; }
        }

        /// <summary>The running activities, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (stack) return stack.ToList(); }
        }

        /// <summary>True for the bottom activity when it was started as MAIN with LAUNCHER or HOME.</summary>
        internal static bool IsRootLauncher(Activity activity)
        {
            lock (stack)
                if (stack.Count == 0 || stack[0] != activity)
                    return false;
            var intent = activity.Intent;
            return intent?.Action == Intent.ActionMain && (intent.HasCategory(Intent.CategoryLauncher) || intent.HasCategory(Intent.CategoryHome));
        }

        /// <summary>The view the current activity gave to SetContentView (for dumps).</summary>
        public static View ContentView => Current?.ContentView;

        /// <summary>Runs work on the main thread: inline when already there, else queued.</summary>
        public static void OnMain(Action action)
        {
            if (MainThread.IsCurrent)
                action();
            else
                MainThread.Post(action);
        }

        /// <summary>Creates an activity by reflection and brings it up: attach, OnCreate(null), OnStart, OnResume. Waits for it.</summary>
        public static Activity Launch(Type activityType, Intent intent = null)
        {
            return MainThread.Run(() =>
            {
                var previous = Current;
                var activity = (Activity)Instances.Create(activityType, null);
                activity.AttachBase(ContextImpl.Instance);
                activity.Intent = intent ?? new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher)
                    .SetComponent(new ComponentName(ContextImpl.Instance.PackageName, ComponentName.JavaNameOf(activityType)));
                if (previous != null)
                    previous.PerformPause();
                lock (stack)
                    stack.Add(activity);
                try
                {
                    activity.PerformCreate(null);
                    activity.PerformStart();
                    activity.PerformResume();
                }
                catch
                {
                    // The app crashed while starting: the activity is gone.
                    lock (stack)
                        stack.Remove(activity);
                    throw;
                }
                ShowWindow(activity);
                if (previous != null)
                    previous.PerformStop();
                return activity;
            });
        }

        /// <summary>Launches the activity that AndroidManifest.xml names as MAIN/LAUNCHER (or HOME), found among the loaded types.</summary>
        public static Activity LaunchMain(Intent intent = null)
        {
            var names = AppManifest.ActivitiesWith(Intent.ActionMain, Intent.CategoryLauncher).Concat(AppManifest.ActivitiesWith(Intent.ActionMain, Intent.CategoryHome));
            foreach (var name in names)
            {
                var type = FindAppType(name);
                if (type != null)
                    return Launch(type, intent);
            }
            throw new InvalidOperationException("No MAIN/LAUNCHER activity of AndroidManifest.xml is a loaded type.");
        }

        /// <summary>A type of the app by Java name (the Name of its [Activity]/[Service] attribute) or .NET full name.</summary>
        public static Type FindAppType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var direct = Instances.FindType(name);
            if (direct != null)
                return direct;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (!typeof(Java.Lang.Object).IsAssignableFrom(type))
                        continue;
                    string javaName = ComponentName.JavaNameOf(type);
                    if (string.Equals(javaName, name, StringComparison.OrdinalIgnoreCase) || type.FullName == name)
                        return type;
                }
            }
            return null;
        }

        /// <summary>Delivers the answer of the app that was started for a result to the last pending request (or, when
        /// none waits, the user's answer on the open live-wallpaper screen).</summary>
        public static void Result(Result code, Intent data = null)
        {
            MainThread.Run(() =>
            {
                var activity = Activities.LastOrDefault(a => a.PendingRequestCode >= 0);
                if (activity == null && LiveWallpapers.Shown != null)
                {
                    LiveWallpapers.Answer(code == Android.App.Result.Ok);
                    return;
                }
                if (activity == null)
                    throw new InvalidOperationException("No activity waits for a result.");
                int requestCode = activity.PendingRequestCode;
                var request = activity.PendingRequestIntent;
                activity.PendingRequestCode = -1;
                activity.PendingRequestIntent = null;
                if (code == Android.App.Result.Ok)
                    SystemAnswered(request);
                if (code == Android.App.Result.Ok)
                    data = PickerAnswer(request, data);
                // The widget screens (bind, configure) answer with the widget's id, as they must.
                if (data == null && (request?.Action == Android.Appwidget.AppWidgetManager.ActionAppwidgetBind || request?.Action == Android.Appwidget.AppWidgetManager.ActionAppwidgetConfigure))
                    data = new Intent().PutExtra(Android.Appwidget.AppWidgetManager.ExtraAppwidgetId, request.GetIntExtra(Android.Appwidget.AppWidgetManager.ExtraAppwidgetId, -1));
                activity.PerformActivityResult(requestCode, code, data);
            });
        }

        /// <summary>What a picker hands back. The activity picker (PICK_ACTIVITY), answered with an app's package, gives
        /// the intent it was asked for (EXTRA_INTENT) addressed to that app. An app's CREATE_SHORTCUT activity answers
        /// with its first shortcut of apps.json (or the app itself): EXTRA_SHORTCUT_NAME and EXTRA_SHORTCUT_INTENT.</summary>
        static Intent PickerAnswer(Intent request, Intent data)
        {
            switch (request?.Action)
            {
                case Intent.ActionPickActivity:
                    var picked = data?.Package == null ? null : Apps.Find(data.Package);
                    if (picked == null)
                        return data;
                    var asked = request.GetParcelableExtra(Intent.ExtraIntent) as Intent;
                    return new Intent(asked?.Action ?? Intent.ActionMain).SetClassName(picked.Package, picked.Activity);
                case Intent.ActionCreateShortcut:
                    var app = request.Component == null ? null : Apps.Find(request.Component.PackageName);
                    if (data != null || app == null)
                        return data;
                    var shortcut = app.Shortcuts.FirstOrDefault();
                    var target = new Intent(Intent.ActionMain).SetClassName(app.Package, app.Activity);
                    if (shortcut.Id != null)
                        target.PutExtra("shortcut_id", shortcut.Id);
                    return new Intent().PutExtra(Intent.ExtraShortcutName, shortcut.Label ?? app.Label).PutExtra(Intent.ExtraShortcutIntent, target);
                default:
                    return data;
            }
        }

        /// <summary>What the system keeps when the user agrees on its screen: a confirmed credential, an enabled device admin,
        /// a widget bound to its provider.</summary>
        static void SystemAnswered(Intent request)
        {
            switch (request?.Action)
            {
                case "android.app.action.CONFIRM_DEVICE_CREDENTIAL":
                    Javax.Crypto.Cipher.LastAuthenticated = DateTime.UtcNow;
                    break;
                case Android.Appwidget.AppWidgetManager.ActionAppwidgetBind:
                    if (request.GetParcelableExtra(Android.Appwidget.AppWidgetManager.ExtraAppwidgetProvider) is ComponentName provider)
                        Android.Appwidget.AppWidgetManager.GetInstance(null).BindAfterUserConsent(request.GetIntExtra(Android.Appwidget.AppWidgetManager.ExtraAppwidgetId, -1), provider.PackageName);
                    break;
                case Android.App.Admin.DevicePolicyManager.ActionAddDeviceAdmin:
                    if (request.GetParcelableExtra(Android.App.Admin.DevicePolicyManager.ExtraDeviceAdmin) is ComponentName admin)
                        Android.App.Admin.DevicePolicyManager.Activate(admin);
                    break;
            }
        }

        /// <summary>Presses BACK: OnKeyDown/OnKeyUp of the current activity, then OnBackPressed when not handled.</summary>
        public static void Back() => Key(Keycode.Back, false);

        /// <summary>Presses a key on the current activity (with Ctrl held when ctrl: the left Ctrl key goes down
        /// first and up last, as on a keyboard); source is where the key comes from (keyboard, mouse, gamepad).</summary>
        public static void Key(Keycode keyCode, bool ctrl = false, InputSourceType source = InputSourceType.Keyboard)
        {
            MainThread.Run(() =>
            {
                var activity = Current ?? throw new InvalidOperationException("No activity runs.");
                if (ctrl)
                    activity.DispatchKeyEvent(NewKeyEvent(KeyEventActions.Down, Keycode.CtrlLeft, true));
                var down = NewKeyEvent(KeyEventActions.Down, keyCode, ctrl);
                var up = NewKeyEvent(KeyEventActions.Up, keyCode, ctrl);
                down.Source = up.Source = source;
                activity.DispatchKeyEvent(down);
                activity.DispatchKeyEvent(up);
                if (ctrl)
                    activity.DispatchKeyEvent(NewKeyEvent(KeyEventActions.Up, Keycode.CtrlLeft, true));
            });
        }

        static KeyEvent NewKeyEvent(KeyEventActions action, Keycode keyCode, bool ctrl)
        {
            if (ctrl)
            {
                var full = typeof(KeyEvent).GetConstructor(new[] { typeof(long), typeof(long), typeof(KeyEventActions), typeof(Keycode), typeof(int), typeof(MetaKeyStates) });
                if (full != null)
                {
                    long now = SystemClock.UptimeMillis();
                    return (KeyEvent)full.Invoke(new object[] { now, now, action, keyCode, 0, MetaKeyStates.CtrlOn | MetaKeyStates.CtrlLeftOn });
                }
            }
            return new KeyEvent(action, keyCode);
        }

        /// <summary>Default key dispatch of an activity: an open dialog of it gets the key first, then the focused view of
        /// its content, then OnKeyDown / OnKeyUp (Activity's own OnKeyUp turns a tracked BACK into OnBackPressed).</summary>
        internal static bool DispatchKey(Activity activity, KeyEvent e)
        {
            if (Dialogs.Current is Dialog dialog && dialog.IsShowing)
                return e.Action == KeyEventActions.Down ? dialog.OnKeyDown(e.KeyCode, e) || e.KeyCode == Keycode.Back : dialog.OnKeyUp(e.KeyCode, e);
            if (activity.ContentView is ViewGroup content && content.FindFocus() is View focused && focused != content && focused.DispatchKeyEvent(e))
                return true;
            if (e.Action == KeyEventActions.Down)
                return activity.OnKeyDown(e.KeyCode, e);
            return activity.OnKeyUp(e.KeyCode, e);
        }

        /// <summary>Presses HOME while the launcher is in front: OnUserLeaveHint, OnPause, then OnNewIntent(MAIN/HOME) and OnResume.</summary>
        public static void Home()
        {
            MainThread.Run(() =>
            {
                var activity = Current ?? throw new InvalidOperationException("No activity runs.");
                activity.PerformUserLeaveHint();
                activity.PerformPause();
                var home = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryHome)
                    .SetComponent(new ComponentName(ContextImpl.Instance.PackageName, ComponentName.JavaNameOf(activity.GetType())));
                activity.Intent = home;
                activity.PerformNewIntent(home);
                activity.PerformResume();
            });
        }

        /// <summary>Stops the current activity: OnPause, OnStop, OnDestroy.</summary>
        public static void Stop()
        {
            MainThread.Run(() =>
            {
                var activity = Current;
                if (activity != null)
                    Destroy(activity);
            });
        }

        static void Destroy(Activity activity)
        {
            activity.PerformPause();
            activity.PerformStop();
            activity.PerformDestroy();
            HideWindow(activity);
            lock (stack)
                stack.Remove(activity);
        }

        /// <summary>The activity's window goes on the screen (the host's view tree) after its first resume, and gets focus.</summary>
        static void ShowWindow(Activity activity)
        {
            if (!activity.WindowShown && activity.Window?.DecorView != null)
            {
                activity.WindowShown = true;
                ViewTree.AddWindow(activity.Window.DecorView, activity);
                activity.OnAttachedToWindow();
            }
            activity.HasWindowFocus = true;
            activity.OnWindowFocusChanged(true);
        }

        static void HideWindow(Activity activity)
        {
            if (!activity.WindowShown)
                return;
            activity.WindowShown = false;
            ViewTree.RemoveWindow(activity.Window.DecorView);
            activity.OnDetachedFromWindow();
        }

        /// <summary>Delivers a broadcast to the receivers the app registered (on the main thread) and waits for it.</summary>
        public static void Broadcast(Intent intent)
        {
            MainThread.Run(() => ContextImpl.Instance.Deliver(intent));
        }

        /// <summary>Destroys an activity and creates a fresh instance of the same class (Activity.Recreate).</summary>
        internal static void Recreate(Activity activity)
        {
            OnMain(() =>
            {
                var state = new Bundle();
                activity.IsChangingConfigurations = true;
                activity.PerformPause();
                activity.PerformSaveInstanceState(state);
                activity.PerformStop();
                activity.PerformDestroy();
                HideWindow(activity);
                int index;
                lock (stack)
                {
                    index = stack.IndexOf(activity);
                    stack.Remove(activity);
                }
                var fresh = (Activity)Instances.Create(activity.GetType(), null);
                fresh.AttachBase(ContextImpl.Instance);
                fresh.Intent = activity.Intent;
                lock (stack)
                    stack.Insert(index < 0 ? stack.Count : Math.Min(index, stack.Count), fresh);
                fresh.PerformCreate(state);
                fresh.PerformStart();
                fresh.PerformRestoreInstanceState(state);
                fresh.PerformResume();
                ShowWindow(fresh);
            });
        }

        /// <summary>Activity.Finish: the activity goes (OnPause, OnStop, OnDestroy) and the one below resumes.</summary>
        internal static void Finished(Activity activity)
        {
            OnMain(() =>
            {
                bool wasTop = Current == activity;
                if (!Activities.Contains(activity))
                    return;
                Destroy(activity);
                Device.Send("intent", "finish " + activity.ComponentName.FlattenToShortString());
                var below = Current;
                if (wasTop && below != null)
                {
                    if (activity.CallingActivity != null && below.PendingRequestCode >= 0)
                    {
                        int requestCode = below.PendingRequestCode;
                        below.PendingRequestCode = -1;
                        below.PerformActivityResult(requestCode, activity.ResultCode, activity.ResultData);
                    }
                    below.PerformRestart();
                    below.PerformStart();
                    below.PerformResume();
                    ShowWindow(below);
                }
            });
        }

        /// <summary>StartActivity / StartActivityForResult of the app: recorded; an activity of the app itself is started or gets OnNewIntent.</summary>
        internal static void StartActivityFromApp(Intent intent, int requestCode, Activity from)
        {
            if (intent == null)
                throw new ArgumentNullException(nameof(intent));
            if (intent.Component == null && intent.Package == null && SystemActivities.IsMissing(intent.Action))
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Device.Send("intent", intent.ToString());
            if (intent.Action == LiveWallpapers.ActionChangeLiveWallpaper)
                LiveWallpapers.Shown = intent;
            if (from != null && requestCode >= 0)
            {
                from.PendingRequestCode = requestCode;
                from.PendingRequestIntent = intent;
            }
            var component = intent.Component;
            if (component == null || component.PackageName != ContextImpl.Instance.PackageName)
                return;
            var type = FindAppType(component.ClassName);
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
                return;
            MainThread.Post(() =>
            {
                var existing = Activities.LastOrDefault(a => a.GetType() == type);
                if (existing != null && existing == Current)
                {
                    existing.PerformPause();
                    existing.Intent = intent;
                    existing.PerformNewIntent(intent);
                    existing.PerformResume();
                    return;
                }
                var started = Launch(type, intent);
                if (from != null && requestCode >= 0)
                    started.CallingActivity = from.ComponentName;
            });
        }
    }
}
