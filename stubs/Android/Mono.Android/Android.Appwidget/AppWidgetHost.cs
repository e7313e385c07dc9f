// Stand-in of Mono.Android: Android.Appwidget.AppWidgetHost, the launcher's side of widgets: it allocates and
// deletes widget ids, keeps whether it is listening, and creates host views for bound ids.
using System;
using System.Collections.Generic;

namespace Android.Appwidget
{
    public partial class AppWidgetHost : Java.Lang.Object
    {
        /// <summary>Ids allocated by any host (the device's widget service keeps them).</summary>
        internal static readonly HashSet<int> Allocated = new HashSet<int>();
        static int nextId = 1;

        readonly Android.Content.Context context;
        readonly Dictionary<int, AppWidgetHostView> views = new Dictionary<int, AppWidgetHostView>();

        public AppWidgetHost(Android.Content.Context context, int hostId)
        {
            this.context = context;
            HostId = hostId;
        }

        protected AppWidgetHost(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int HostId { get; }

        public bool IsListening { get; private set; }

        public virtual void StartListening() => IsListening = true;

        public virtual void StopListening() => IsListening = false;

        public int AllocateAppWidgetId()
        {
            lock (AppWidgetManager.Bound)
            {
                int id = nextId++;
                Allocated.Add(id);
                return id;
            }
        }

        public void DeleteAppWidgetId(int appWidgetId)
        {
            lock (AppWidgetManager.Bound)
            {
                Allocated.Remove(appWidgetId);
                AppWidgetManager.Bound.Remove(appWidgetId);
            }
            views.Remove(appWidgetId);
        }

        public AppWidgetHostView CreateView(Android.Content.Context context, int appWidgetId, AppWidgetProviderInfo appWidget)
        {
            var view = OnCreateView(context, appWidgetId, appWidget);
            view.SetAppWidget(appWidgetId, appWidget);
            views[appWidgetId] = view;
            return view;
        }

        protected virtual AppWidgetHostView OnCreateView(Android.Content.Context context, int appWidgetId, AppWidgetProviderInfo appWidget)
            => new AppWidgetHostView(context);

        protected virtual void OnProviderChanged(int appWidgetId, AppWidgetProviderInfo appWidget)
        {
            if (views.TryGetValue(appWidgetId, out var view))
                view.SetAppWidget(appWidgetId, appWidget);
        }

        /// <summary>Starts the widget's configuration activity (of the widget's app) for a result: the intent leaves
        /// the app and is recorded on the device; the answer comes back to the activity's OnActivityResult with requestCode.</summary>
        public void StartAppWidgetConfigureActivityForResult(Android.App.Activity activity, int appWidgetId, int intentFlags, int requestCode, Android.OS.Bundle options)
        {
            var info = AppWidgetManager.GetInstance(context).GetAppWidgetInfo(appWidgetId);
            if (info?.Configure == null)
                throw new InvalidOperationException("Widget " + appWidgetId + " has no configuration activity");
            var intent = new Android.Content.Intent(AppWidgetManager.ActionAppwidgetConfigure).SetComponent(info.Configure);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetId, appWidgetId);
            Stub.ActivityThread.StartActivityFromApp(intent, requestCode, activity);
        }
    }
}
