/*
 * Listens for package install and removal broadcasts, reloads the app list on each one, and
 * batches the affected package names so the launcher's app service hears about them once per
 * aggregation window. The first broadcast in a window posts a delayed callback through a
 * WeakHandler. Later broadcasts only add to a dictionary guarded by a static lock. When the
 * callback runs, it copies and empties the dictionary, reopens the window, and then calls
 * AppUpdated or AppUninstalled for each package outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Android.Content;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class AppChangeReceiver : BroadcastReceiver
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(AppChangeReceiver).Name;

        public IntentFilter IntentFilter { get; private set; }

        WeakHandler handler;
        bool collectionStarted;
        static readonly object lockObject = new object();

        /// <summary>
        /// Maps each package name to the action recorded for it in the current window, so repeated
        /// broadcasts for one package collapse into a single entry.
        /// </summary>
        Dictionary<string, string> notificationActionsDictionary = new Dictionary<string, string>();

        public AppChangeReceiver() {
            Initialize();
        }

        /// <summary>
        /// Used when the runtime creates the receiver from Java; Initialize is skipped here, so
        /// IntentFilter stays null and the handler is created lazily in AccumulateNotifications.
        /// </summary>
        protected AppChangeReceiver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {
        }

        private void Initialize()
        {
            InitializeRunnablesIfNull();

            IntentFilter = new IntentFilter();
            IntentFilter.AddAction("android.intent.action.PACKAGE_ADDED");
            IntentFilter.AddAction("android.intent.action.PACKAGE_REMOVED");
            IntentFilter.AddAction("android.intent.action.PACKAGE_CHANGED");
            // Package broadcasts carry a package: URI, so the filter needs this scheme to match
            // them.
            IntentFilter.AddDataScheme("package");
        }

        void InitializeRunnablesIfNull()
        {
            if (handler == null)
            {
                Action action = new(delegate
                {
                    DelayedCallback();
                });
                handler = new WeakHandler(action);
            }
        }

        void DelayedCallback()
        {
            try
            {
                Dictionary<string, string> clone;

                // Snapshot and clear under the lock so broadcasts arriving while the service calls
                // run start a new window instead of being lost or handled twice.
                lock (lockObject)
                {
                    if (notificationActionsDictionary == null)
                        notificationActionsDictionary = new Dictionary<string, string>();
                    clone = notificationActionsDictionary.CloneDictionary();

                    notificationActionsDictionary.Clear();

                    // Lets the next AccumulateNotifications post a fresh delayed callback.
                    collectionStarted = false;
                }

                MainActivityBase mainActivity = MainActivityBase.MainActivityInstance;
                if (mainActivity != null && clone.Count > 0)
                {
                    Log.Debug(TAG, $"DelayedCallback Count:{clone.Count}");

                    foreach (var pair in clone)
                    {
                        switch (pair.Value)
                        {
                            case "android.intent.action.PACKAGE_ADDED":
                                mainActivity.AppService.AppUpdated(pair.Key);
                                break;
                            case "android.intent.action.PACKAGE_REMOVED":
                                mainActivity.AppService.AppUninstalled(pair.Key);
                                break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(TAG, $"DelayedCallback. Exception: {exc}");
            }
        }

        void AccumulateNotifications(string packageName, string action)
        {
            lock (lockObject)
            {
                if (!collectionStarted)
                {
                    collectionStarted = true;
                    InitializeRunnablesIfNull();

                    handler.PostDelayed(BaseConstants.NOTIFICATIONS_AGGREGATION_TIME_MS);
                }

                // A second action for the same package in one window always becomes ADDED. For
                // example, REMOVED then ADDED during a reinstall yields AppUpdated, not
                // AppUninstalled.
                if (!notificationActionsDictionary.TryAdd(packageName, action))
                {
                    notificationActionsDictionary[packageName] = "android.intent.action.PACKAGE_ADDED";
                }
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                // If the context is not a MainActivityBase, the cast throws, and the empty catch
                // drops the broadcast silently.
                MainActivityBase mainActivity = (MainActivityBase)context;
                if (mainActivity != null && mainActivity.AppService != null && (intent.Action == "android.intent.action.PACKAGE_ADDED" || intent.Action == "android.intent.action.PACKAGE_REMOVED"))
                {
                    mainActivity.AppService.LoadApps();

                    // For a package: URI, the scheme-specific part is the package name.
                    string packageName = intent.Data.SchemeSpecificPart;

                    AccumulateNotifications(packageName, intent.Action);
                }

            }
            catch
            {

            }
        }

    }
}
