/*
 * List adapter that shows each NotificationData through a NotificationItemControl row. It reuses
 * recycled rows and inflates new ones with the LayoutInflater of the static MainActivity instance.
 * Items are exposed to the list as Java objects and identified by their position.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using global::Android.Runtime;
using global::Java.Interop;
using System;
using System.Collections.Generic;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    public class NotificationListAdapter : BaseAdapter
    {
        private MainActivity mainActivity => MainActivity.MainActivityInstance;

        private List<NotificationData> NotificationDataList { get; set; }

        public override int Count => NotificationDataList.Count;

        public NotificationListAdapter(List<NotificationData> notificationDataList) : base()
        {
            this.NotificationDataList = notificationDataList;
        }

        protected NotificationListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The as cast turns a recycled view of any other type into null, so a fresh control is
            // inflated in its place.
            NotificationItemControl notificationItemControl = convertView as NotificationItemControl;

            // Inflated with a null parent, so no container layout parameters are applied to the
            // new row.
            if (notificationItemControl == null)
                notificationItemControl = (NotificationItemControl)mainActivity.LayoutInflater.Inflate(
                    Resource.Layout.NotificationItemControl, null);

            notificationItemControl.InitializeAsync(NotificationDataList[position]);
            return notificationItemControl;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Wraps the entry as a Java object, since the base adapter's API only deals in Java
            // objects.
            return NotificationDataList[position].ToJavaObject();
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so ids shift whenever entries are inserted or
            // removed.
            return position;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.NotificationDataList = null;
            }

            base.Dispose(disposing);
        }
    }
}
