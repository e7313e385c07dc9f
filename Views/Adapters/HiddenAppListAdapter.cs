/*
 * Lists hidden apps as HiddenAppControl rows created on the main activity, and passes item clicks
 * on to the tapped row's own click handling.
 */
using System.Collections.Generic;

using Android.Widget;

using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Android.Views;

using AndroidLog = Android.Util.Log;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    public class HiddenAppListAdapter : ArrayAdapter<App>, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// The same list instance given to the base adapter; Count reads it directly.
        /// </summary>
        public List<App> Apps { get; private set; }
        public override int Count => Apps.Count;

        MainActivityBase mainActivity => MainActivityBase.MainActivityInstance;
        private static readonly string TAG = "TalmeRexWinX_" + nameof(HiddenAppListAdapter);

        public HiddenAppListAdapter (Android.Content.Context context, int resourceId, List<App> apps) : base(context, resourceId, apps)
        {
            Apps = apps;
        }

        protected HiddenAppListAdapter (nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View GetView(int position, View? appView, ViewGroup? parent)
        {
            // Reuses the recycled row if there is one. Otherwise it creates a control on
            // MainActivityBase.MainActivityInstance rather than on the adapter's context.
            HiddenAppControl hiddenApp = appView == null ? CreateAppControl() : (HiddenAppControl)appView;

            // Every row, reused or new, is fully re-initialised. A position beyond Apps leaves the
            // control as it was.
            if (Apps != null && position < Apps.Count)
            {
                App app = Apps[position];
                hiddenApp.Initialize(app, true);
            }

            return hiddenApp;
        }

        public void OnItemClick(AdapterView? parent, View? view, int position, long id)
        {
            // Only DesktopAppControlBase rows respond to the click.
            if (view is DesktopAppControlBase appControl)
                appControl.OnClick(appControl);
        }

        private HiddenAppControl CreateAppControl() => new ((Android.Content.Context)mainActivity);
    }
}
