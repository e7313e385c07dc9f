/*
 * Tracks the foldable-display state of the main activity and turns each window layout update into
 * launcher settings. StartListening registers this object as the consumer of an AndroidX
 * window-layout callback adapter, and StopListening removes it. Each update arrives in
 * IConsumer.Accept and is mapped in OnLayoutStateChange to a device type, a fold status and a
 * hinge width. FoldAngleChanged is raised after the settings are written. Dispose releases the
 * tracker objects and drops the activity reference.
 */
using Android.Runtime;

using AndroidX.Core.Util;
using AndroidX.Window.Java.Layout;
using AndroidX.Window.Layout;

using Com.TalmeRex.Launcher.WinX.Utility;

using Java.Util.Concurrent;

using System;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class FoldingDeviceService : Java.Lang.Object, IConsumer
    {
        private static readonly string TAG = $"TalmeRexWinX_{nameof(FoldingDeviceService)}";
        private MainActivityBase? mainActivity;
        public event EventHandler? FoldAngleChanged;
        private bool disposedValue;
        private readonly IWindowInfoTracker witCompanion;
        private readonly WindowInfoTrackerCallbackAdapter wit;

        /// <summary>
        /// Builds the tracker for the given activity and wraps it in the callback adapter, so
        /// updates can be delivered to this object as an IConsumer.
        /// </summary>
        public FoldingDeviceService(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
            witCompanion = WindowInfoTracker.Companion.GetOrCreate(this.mainActivity);
            wit = new WindowInfoTrackerCallbackAdapter(witCompanion);
        }

        protected FoldingDeviceService(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void StartListening()
        {
            // Passes a new inline executor, so Accept runs on whichever thread the adapter calls
            // Execute from.
            wit.AddWindowLayoutInfoListener(mainActivity, CallingThreadExecutor(), this);
        }

        public void StopListening()
        {
            wit.RemoveWindowLayoutInfoListener(this);
        }

        private void OnLayoutStateChange(WindowLayoutInfo? newLayoutInfo)
        {
            try
            {
                // Defaults used when no folding feature is found: an update with no display
                // features still writes Closed and raises the event.
                DeviceType deviceTypeSetting = DeviceType.Flat;
                DeviceFoldStatus deviceFoldStatusSetting = DeviceFoldStatus.Closed;
                // A null update, such as one Accept could not cast to WindowLayoutInfo, throws
                // here and ends in the catch below without raising the event.
                foreach (IDisplayFeature displayFeature in newLayoutInfo!.DisplayFeatures)
                {
                    var foldingFeature = displayFeature.JavaCast<IFoldingFeature>();
                    if (foldingFeature is not null)
                    {
                        // Reads the first display feature, not necessarily the one in the current
                        // iteration.
                        AlignViewToDeviceFeatureBoundaries(newLayoutInfo);

                        // Occlusion None maps to FoldType and Full maps to HingeType; any other
                        // value keeps the type from earlier in the loop.
                        if (foldingFeature!.OcclusionType == FoldingFeatureOcclusionType.None)
                        {
                            deviceTypeSetting = DeviceType.FoldType;
                        }

                        if (foldingFeature!.OcclusionType == FoldingFeatureOcclusionType.Full)
                        {
                            deviceTypeSetting = DeviceType.HingeType;
                        }

                        // Written once per folding feature, so with several features the last
                        // one's type is what remains.
                        mainActivity!.LauncherAgnosticSettings!.UpdateDeviceFoldTypeSetting(deviceTypeSetting);

                        // Flat maps to FullOpen and HalfOpened to HalfOpen; any other state leaves
                        // the previous status.
                        if (foldingFeature!.State == FoldingFeatureState.Flat)
                        {
                            deviceFoldStatusSetting = DeviceFoldStatus.FullOpen;
                        }
                        else if (foldingFeature!.State == FoldingFeatureState.HalfOpened)
                        {
                            deviceFoldStatusSetting = DeviceFoldStatus.HalfOpen;
                        }
                    }
                }

                // The status is written once after the loop, so it reflects the last folding
                // feature seen.
                mainActivity!.LauncherAgnosticSettings!.UpdateDeviceFoldStatusSetting(deviceFoldStatusSetting);
                FoldAngleChanged?.Invoke(this, new EventArgs());
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, $"InitializeRecentAppsGridView. Exception: {e}");
            }
        }

        private void AlignViewToDeviceFeatureBoundaries(WindowLayoutInfo newLayoutInfo)
        {
            var foldingFeature = newLayoutInfo.DisplayFeatures[0].JavaCast<IFoldingFeature>();
            var bounds = foldingFeature!.Bounds;

            // A vertical hinge stores its horizontal extent: bounds with Left 1344 and Right 1428
            // give HingeWidth 84. A horizontal hinge stores 0.
            if (foldingFeature.Orientation == FoldingFeatureOrientation.Vertical)
            {
                mainActivity!.LauncherSettings.HingeWidth = bounds.Right - bounds.Left;
            }
            else
            {
                mainActivity!.LauncherSettings.HingeWidth = 0;
            }
        }

        /// <summary>
        /// Runs each runnable immediately on the calling thread and discards any exception it
        /// throws.
        /// </summary>
        private class MyExecutor : Java.Lang.Object, IExecutor
        {
            public MyExecutor() { }

            protected MyExecutor(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public void Execute(Java.Lang.IRunnable r)
            {
                try
                {
                    r.Run();
                }
                catch { }
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }
        }

        private IExecutor CallingThreadExecutor()
        {
            return new MyExecutor();
        }

        void IConsumer.Accept(Java.Lang.Object newLayoutInfo)
        {
            OnLayoutStateChange(newLayoutInfo as AndroidX.Window.Layout.WindowLayoutInfo);
        }

        /// <summary>
        /// The disposedValue guard makes repeated calls release the adapter and tracker only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    this.wit?.Dispose();
                    this.witCompanion?.Dispose();
                    this.mainActivity = null;
                }

                disposedValue = true;
            }

            base.Dispose(disposing);
        }
    }
}
