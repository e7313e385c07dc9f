/*
 * ArrayAdapter that renders each WifiNetwork as a WifiNetworkLayout row. It binds rows from its
 * own reference to the list it passed to the base constructor.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using global::Android.Runtime;
using global::Com.TalmeRex.Launcher.WinX.Data.Wifi;
using global::Com.TalmeRex.Launcher.WinX.Utility;
using global::Java.Interop;
using System;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    public class WifiConnectionListAdapter : ArrayAdapter<WifiNetwork>
    {
        private MainActivity mainActivity => MainActivity.MainActivityInstance;

        private List<WifiNetwork> WifiNetworks { get; set; }

        public WifiConnectionListAdapter(Context context, int resourceId, List<WifiNetwork> wifiNetworks) : base(context, resourceId, wifiNetworks)
        {
            this.WifiNetworks = wifiNetworks;
        }

        protected WifiConnectionListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public override View GetView(int position, View wifiNetworkView, ViewGroup parent)
        {
            // Only a null view triggers inflation, using the static MainActivity instance's
            // inflater with a null parent. A recycled view is cast directly, so every row view
            // must be a WifiNetworkLayout.
            if (wifiNetworkView == null)
                wifiNetworkView = mainActivity.LayoutInflater.Inflate(Resource.Layout.WifiNetworkLayout, null);

            var wifiNetworkLayout = (WifiNetworkLayout)wifiNetworkView;
            // The row is bound from this adapter's WifiNetworks reference rather than through the
            // base adapter's GetItem.
            wifiNetworkLayout.Initialize(this.WifiNetworks[position]);

            return wifiNetworkView;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.WifiNetworks = null;
            }

            base.Dispose(disposing);
        }
    }
}
