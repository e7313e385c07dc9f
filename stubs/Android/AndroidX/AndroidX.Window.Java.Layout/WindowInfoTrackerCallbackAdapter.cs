// Stand-in of AndroidX: AndroidX.Window.Java.Layout.WindowInfoTrackerCallbackAdapter, the callback
// form of the window info tracker: a listener gets the window layout through its executor, once when
// it is added (the layout of a stand-in device does not change while the app runs).
using System;
using System.Collections.Generic;
using Android.Runtime;
using AndroidX.Core.Util;
using AndroidX.StandIn;
using AndroidX.Window.Layout;
using Java.Util.Concurrent;

namespace AndroidX.Window.Java.Layout
{
    public partial class WindowInfoTrackerCallbackAdapter : global::Java.Lang.Object
    {
        readonly IWindowInfoTracker tracker;
        readonly List<IConsumer> consumers = new List<IConsumer>();

        public WindowInfoTrackerCallbackAdapter(IWindowInfoTracker tracker)
        {
            this.tracker = tracker;
        }

        protected WindowInfoTrackerCallbackAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void AddWindowLayoutInfoListener(Android.App.Activity activity, IExecutor executor, IConsumer consumer)
        {
            lock (consumers)
            {
                if (consumers.Contains(consumer))
                    return;
                consumers.Add(consumer);
            }
            MainLooper.Post(() =>
            {
                bool listening;
                lock (consumers)
                    listening = consumers.Contains(consumer);
                if (!listening)
                    return;
                var info = WindowInfoTracker.CurrentWindowLayoutInfo();
                executor.Execute(new Runnable(() => consumer.Accept(info)));
            });
        }

        public void RemoveWindowLayoutInfoListener(IConsumer consumer)
        {
            lock (consumers)
                consumers.Remove(consumer);
        }
    }
}
