/*
 * Hosts Android app widgets for the launcher and drives the adding of one to the desktop. A widget
 * is added either from a provider the launcher already knows, through AddWidget, or from the
 * system picker, through SelectWidgetUsingAndroidDefaultDialog and later AddPickedWidget. Both
 * paths end in AddOrConfigureAppWidget, which starts the provider's configure activity when it has
 * one and otherwise hands the id to the app service to place on the desktop. When binding needs
 * the user's consent, the widget info waits in a one-entry cache until the bind result returns and
 * AddWidget(Intent) picks it up. Widgets are saved under an "id#package" key, which
 * GetWidgetIdFromPackageName turns back into the id.
 */
using Android.Appwidget;
using System.Collections.Generic;
using Com.TalmeRex.Launcher.WinX.Services;
using Android.Util;
using Android.Content;
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Android.Views;
using Android.Graphics;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Data.App;
using static Android.OS.Environment;

namespace Com.TalmeRex.Launcher.WinX.Widgets
{
    public class LauncherAppWidgetHost : AppWidgetHost
    {
        private static readonly string TAG = string.Concat(BaseConstants.WINX_LOG_TAG, nameof(LauncherAppWidgetHost));
        /// <summary>
        /// The cache holds at most one entry, because CheckWidgetBindPermission clears it before
        /// adding; it carries the widget info across the bind-permission activity.
        /// </summary>
        private Dictionary<int, LauncherAppWidgetInfo> widgetInfoTempStorage;
        private AppWidgetManager appWidgetManager;
        /// <summary>
        /// The instance is read on every use, so it always reflects the current static main
        /// activity rather than one captured at construction.
        /// </summary>
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        public LauncherAppWidgetHost(Context context, int hostId) : base(context, hostId)
        {
            // The manager comes from the main activity rather than from the context passed in, so
            // the main activity instance must exist before this host is built.
            appWidgetManager = AppWidgetManager.GetInstance(MainActivity);
            widgetInfoTempStorage = new Dictionary<int, LauncherAppWidgetInfo>();
        }

        protected LauncherAppWidgetHost(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LauncherAppWidgetHostView CreateView(string packageName)
        {
            Log.Info(TAG, "CreateView");
            // A key whose first part is not a number makes int.Parse throw. The view is built
            // through the base CreateView, which calls OnCreateView below, so the cast succeeds.
            int widgetId = GetWidgetIdFromPackageName(packageName);
            var appWidgetInfo = appWidgetManager.GetAppWidgetInfo(widgetId);
            return (LauncherAppWidgetHostView)CreateView(MainActivity.ApplicationContext, widgetId, appWidgetInfo);
        }
        public LauncherAppWidgetInfo GetWidgetInfoFromCache(int widgetId)
        {
            return widgetInfoTempStorage.TryGetValue(widgetId, out var widgetInfo) ? widgetInfo : null;
        }

        public bool BindAppWidgetIdIfAllowed(int widgetId, LauncherAppWidgetInfo widgetInfo)
        {
            // Without provider info or a provider component there is nothing to bind, so false is
            // returned and AddWidget goes on to ask the user.
            if (widgetInfo != null && widgetInfo.AppWidgetProviderInfo.Provider != null)
            {
                // The bind uses the provider's user profile and no options bundle; the platform
                // returns false when the launcher may not bind without asking.
                return appWidgetManager.BindAppWidgetIdIfAllowed(widgetId, widgetInfo.AppWidgetProviderInfo.Profile, widgetInfo.AppWidgetProviderInfo.Provider, null);
            }
            return false;
        }

        public IList<AppWidgetProviderInfo> GetInstalledProviders()
        {
            return appWidgetManager.InstalledProviders;
        }

        public void CheckWidgetBindPermission(int widgetId, LauncherAppWidgetInfo widgetInfo)
        {
            // Clearing first means only the latest request is remembered, so a second request made
            // before the first result returns replaces it.
            widgetInfoTempStorage.Clear();
            widgetInfoTempStorage.Add(widgetId, widgetInfo);
            Intent intent = new Intent(AppWidgetManager.ActionAppwidgetBind);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetProvider, widgetInfo.AppWidgetProviderInfo.Provider);
            // The result comes back to the main activity under REQUEST_BIND_APPWIDGET, and
            // AddWidget(Intent) then reads the cached info by the id in that result.
            MainActivity.TryStartActivityForResult(intent, ActivityRequestCodes.REQUEST_BIND_APPWIDGET, Resource.String.quick_action_errorMessage);
        }

        public AppWidgetProviderInfo GetAppWidgetInfo(int widgetId)
        {
            return appWidgetManager.GetAppWidgetInfo(widgetId);
        }

        public void SelectWidgetUsingAndroidDefaultDialog()
        {
            // The id is allocated before the picker opens and travels in the intent, so the
            // picker's result carries it back to AddPickedWidget.
            int widgetId = AllocateAppWidgetId();
            Intent pickIntent = new Intent(AppWidgetManager.ActionAppwidgetPick);
            pickIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
            AddEmptyData(pickIntent);
            MainActivity.TryStartActivityForResult(pickIntent, ActivityRequestCodes.PICK_APPWIDGET, Resource.String.quick_action_errorMessage);
        }

        private void AddEmptyData(Intent pickIntent)
        {
            // Both extras are empty lists, so the picker is given no custom entries alongside the
            // installed providers.
            var customInfo = new List<IParcelable>();
            pickIntent.PutParcelableArrayListExtra(AppWidgetManager.ExtraCustomInfo, customInfo);

            var customExtras = new List<IParcelable>();
            pickIntent.PutParcelableArrayListExtra(AppWidgetManager.ExtraCustomExtras, customExtras);
        }
        /// <summary>
        /// Adding Widget when Allowed as by default. We should have already added in Cache
        /// </summary>
        /// <param name="data"></param>
        public void AddWidget(Intent data)
        {
            // A missing id gives -1, and any id not in the cache gives null, which
            // AddWidget(LauncherAppWidgetInfo) ignores. The cached info is then added afresh, so a
            // new id is allocated and binding is tried again.
            int appWidgetId = data.Extras.GetInt(AppWidgetManager.ExtraAppwidgetId, -1);
            var newWidgetInfo = GetWidgetInfoFromCache(appWidgetId);
            AddWidget(newWidgetInfo);
        }

        public void AddPickedWidget(Intent data)
        {
            int appWidgetId = data.Extras.GetInt(AppWidgetManager.ExtraAppwidgetId, -1);
            // The id must already be bound by the picker. LauncherAppWidgetInfo reads the provider
            // of the info returned here, so a null info makes its constructor throw, and nothing
            // in this method catches that.
            var appWidgetInfo = GetAppWidgetInfo(appWidgetId);
            var widgetInfo = new LauncherAppWidgetInfo(this.MainActivity, appWidgetInfo);
            AddOrConfigureAppWidget(appWidgetId, widgetInfo);
        }

        public void AddWidget(LauncherAppWidgetInfo widgetProviderInfo)
        {
            try
            {
                if (widgetProviderInfo == null)
                    return;

                // Every call allocates a new id; when binding is refused, that id and the info go
                // to CheckWidgetBindPermission for the user's consent. Any exception on this path
                // is swallowed, so a failed add leaves no trace.
                var appWidgetId = AllocateAppWidgetId();
                var isBindingAllowed = BindAppWidgetIdIfAllowed(appWidgetId, widgetProviderInfo);
                if (isBindingAllowed)
                {
                    AddOrConfigureAppWidget(appWidgetId, widgetProviderInfo);
                }
                else
                {
                    this.CheckWidgetBindPermission(appWidgetId, widgetProviderInfo);
                }
            }
            catch
            {
            }
        }

        private void ConfigureAppWidget(int widgetId)
        {
            Log.Info(TAG, $"Inside ConfigureAppWidget");
            // The provider info is read again from the manager by id, so if it is null or has no
            // configure activity nothing happens here, and the widget is neither configured nor
            // added.
            var appWidgetInfo = appWidgetManager.GetAppWidgetInfo(widgetId);
            if (appWidgetInfo is not null && appWidgetInfo.Configure is not null)
            {
                try
                {
                    Bundle options = null;
                    try
                    {
                        // If building these options throws, for example where the platform lacks
                        // this start mode, options stays null and the configure activity starts
                        // without them.
                        options = ActivityOptions.MakeBasic().SetPendingIntentCreatorBackgroundActivityStartMode(BackgroundActivityStartMode.Allowed).ToBundle();
                    }
                    catch
                    {
                    }
                    // The caller opens the launcher's configure activity, and the result comes
                    // back under CONFIGURE_APPWIDGET.
                    StartAppWidgetConfigureActivityForResult(MainActivity, widgetId, 0, ActivityRequestCodes.CONFIGURE_APPWIDGET, options);
                }
                catch (System.Exception exception)
                {
                    Log.Error(TAG, $"ConfigureAppWidget: Exception: {exception}");
                    // Failures are logged and reported but not rethrown, so the caller carries on
                    // as if configuration had started.
                    BaseUtilities.SendEmailForBenignException(MainActivity, exception, "host.ConfigureAppWidget");
                }
            }
        }

        private void AddOrConfigureAppWidget(int widgetId, LauncherAppWidgetInfo widgetInfo)
        {
            // This choice uses the cached provider info, and ConfigureAppWidget then checks the
            // manager's copy again.
            if (widgetInfo.AppWidgetProviderInfo.Configure != null)
            {
                ConfigureAppWidget(widgetId);
            }
            else
            {
                MainActivity.AppService.AddAppWidgetToDesktopView(widgetId);
            }
        }

        protected override AppWidgetHostView OnCreateView(Context context, int appWidgetId, AppWidgetProviderInfo appWidget)
        {
            // Every view this host creates is a LauncherAppWidgetHostView that fills its parent,
            // which is what lets CreateView cast the result.
            LauncherAppWidgetHostView view = new LauncherAppWidgetHostView(context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            view.SetAppWidget(appWidgetId, appWidget);
            return view;
        }

        protected override void OnProviderChanged(int appWidgetId, AppWidgetProviderInfo appWidget)
        {
            try
            {
                base.OnProviderChanged(appWidgetId, appWidget);
            }
            catch (System.Exception ex)
            {
                // Exceptions from the base update are reported instead of propagating out of the
                // host's callback.
                BaseUtilities.SendEmailForBenignException(MainActivity, ex, "host.OnProviderChanged");
            }
        }

        public string GetWidgetPackageName(int appWidgetId)
        {
            try
            {
                AppWidgetProviderInfo appWidgetInfo = GetAppWidgetInfo(appWidgetId);
                if (appWidgetInfo is not null && appWidgetInfo.Provider is not null)
                {
                    // For example, id 17 with provider package pkg gives "17#pkg"; without
                    // provider info, or if the lookup throws, only "17" is returned.
                    return $"{appWidgetId}#{appWidgetInfo.Provider.PackageName}";
                }
            }
            catch
            {
            }
            return $"{appWidgetId}";
        }

        public int GetWidgetIdFromPackageName(string appWidgetPackageName)
        {
            if (!string.IsNullOrEmpty(appWidgetPackageName))
            {
                // Split always returns at least one part for a non-empty string, so the first part
                // is taken whether or not a package follows: both "17#pkg" and "17" give 17. Null
                // or empty input gives -1.
                var widgetProvider = appWidgetPackageName.Split("#");
                if (widgetProvider.Length > 0)
                {
                    return int.Parse(widgetProvider[0]);
                }
            }
            return -1;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // Listening stops before the manager wrapper is released; with disposing false,
                // only the base cleanup runs.
                StopListening();
                appWidgetManager.Dispose();
                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }

        public override void StartListening()
        {
            try
            {
                // Exceptions from the base call are swallowed, so a failed start is silent.
                base.StartListening();
            }
            catch
            {
            }
        }

        public override void StopListening()
        {
            try
            {
                // Exceptions from the base call are swallowed here too, which also covers the call
                // made from Dispose.
                base.StopListening();
            }
            catch
            {
            }
        }
    }
}
