// Stand-in of Mono.Android: Android.Appwidget.AppWidgetHostView, the view that shows a widget in the launcher.
// It keeps its widget id and provider. (Android derives it from FrameLayout; until the views helper's
// FrameLayout is merged it derives from ViewGroup.)
using System;

namespace Android.Appwidget
{
    public partial class AppWidgetHostView : Android.Views.ViewGroup
    {
        public AppWidgetHostView(Android.Content.Context context) : base(context)
        {
        }

        protected AppWidgetHostView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int AppWidgetId { get; private set; }

        public AppWidgetProviderInfo AppWidgetInfo { get; private set; }

        public void SetAppWidget(int appWidgetId, AppWidgetProviderInfo info)
        {
            AppWidgetId = appWidgetId;
            AppWidgetInfo = info;
        }

        /// <summary>The view shown when the widget cannot be loaded.</summary>
        protected virtual Android.Views.View ErrorView => new Android.Views.View(Context);
    }
}
