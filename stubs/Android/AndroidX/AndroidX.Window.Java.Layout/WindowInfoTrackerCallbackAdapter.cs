// Stand-in of AndroidX: AndroidX.Window.Java.Layout.WindowInfoTrackerCallbackAdapter, the callback
// form of the window info tracker: a listener gets the window layout through its executor, once when
// it is added, and again each time the device is folded or unfolded (Android.Stub.Device.Fold).
using System;
using System.Collections.Generic;
using System.Linq;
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
        readonly List<(IConsumer Consumer, IExecutor Executor)> listeners = new List<(IConsumer, IExecutor)>();
        static readonly List<WindowInfoTrackerCallbackAdapter> adapters = new List<WindowInfoTrackerCallbackAdapter>();

        /// <summary>The device's window layout changed: every listener gets the new one through its executor.</summary>
        internal static void LayoutChanged()
        {
            WindowInfoTrackerCallbackAdapter[] all;
            lock (adapters)
                all = adapters.ToArray();
            var info = WindowInfoTracker.CurrentWindowLayoutInfo();
            foreach (var adapter in all)
            {
                (IConsumer Consumer, IExecutor Executor)[] current;
                lock (adapter.consumers)
                    current = adapter.listeners.Where(l => adapter.consumers.Contains(l.Consumer)).ToArray();
                foreach (var (consumer, executor) in current)
                    executor.Execute(new Runnable(() => consumer.Accept(info)));
            }
        }

        /// <summary>
        /// The tracker is kept but never read, and AddWindowLayoutInfoListener ignores its
        /// activity: every listener gets the device folder's layout, whereas AndroidX takes the
        /// layout from the wrapped tracker for that activity.
        /// </summary>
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
                listeners.RemoveAll(l => l.Consumer == consumer);
                listeners.Add((consumer, executor));
            }
            lock (adapters)
                if (!adapters.Contains(this))
                    adapters.Add(this);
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
