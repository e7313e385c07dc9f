/*
 * Shows the device's latitude, longitude, altitude and the time of the last fix, refreshed on a
 * recurring interval. Initialize binds the display controls and creates a LocationDataService.
 * Each recurring pass checks location permission, then GetLocationAsync shows the cached fix and,
 * when that fix is not fresh, awaits a new one. PopulateLocationCoordinates formats each value
 * into the controls and clears the progress indicator, while a thrown error replaces the progress
 * text with a failure message.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Microsoft.Maui.Devices.Sensors;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class LocationViewLayout : DynamicViewLayoutBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(LocationViewLayout);

        private TextView locationProgressTextView;
        private ProgressBar locationProgress;
        private KeyboardSettingControl latitudeView;
        private KeyboardSettingControl longitudeView;
        private KeyboardSettingControl altitudeView;
        private KeyboardSettingControl updatedTimeStampTextView;

        LocationDataService locationDataService;

        public LocationViewLayout(Context context) : base(context) { }
        public LocationViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LocationViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected LocationViewLayout(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The child controls are looked up before base.Initialize runs, and the service is created
        /// after it.
        /// </summary>
        protected override void Initialize()
        {
            latitudeView = FindViewById<KeyboardSettingControl>(Resource.Id.latitudeView);
            longitudeView = FindViewById<KeyboardSettingControl>(Resource.Id.longitudeView);
            altitudeView = FindViewById<KeyboardSettingControl>(Resource.Id.altitudeView);
            locationProgressTextView = FindViewById<TextView>(Resource.Id.locationProgressTextView);
            locationProgress = FindViewById<ProgressBar>(Resource.Id.locationProgress);
            updatedTimeStampTextView = FindViewById<KeyboardSettingControl>(Resource.Id.updatedTimeStampTextView);

            base.Initialize();
            locationDataService = new LocationDataService();
        }

        private async Task GetLocationAsync()
        {
            try
            {
                // The cached fix is shown first, so the view has values even while a new fix is
                // being fetched.
                PopulateLocationCoordinates(locationDataService.LocationData, locationDataService.LastUpdated);

                if (!locationDataService.IsLocationDataFresh())
                {
                    // The progress text and spinner stay visible until a non-null fix is written
                    // or the fetch throws.
                    locationProgressTextView.Text = Context.GetString(Resource.String.locationInProgressText);
                    locationProgress.Visibility = ViewStates.Visible;

                    if (locationDataService != null)
                    {
                        Microsoft.Maui.Devices.Sensors.Location location = await locationDataService.GetFreshLocationAsync();
                        PopulateLocationCoordinates(location, locationDataService.LastUpdated);
                    }
                }
            }
            catch (Exception ex)
            {
                // After disposal the views are left untouched and the exception is dropped without
                // logging.
                if (!IsDisposed)
                {
                    Log.Error("Location", "Unable to get Location" + ex?.ToString());
                    locationProgress.Visibility = ViewStates.Gone;
                    locationProgressTextView.Text = Context.GetString(Resource.String.failureLocationText);
                }
            }
        }

        /// <summary>
        /// Does nothing for a null position, leaving earlier values and any progress display as
        /// they are.
        /// </summary>
        private void PopulateLocationCoordinates(Microsoft.Maui.Devices.Sensors.Location position, DateTime updatedTimestamp)
        {
            if (position != null)
            {
                latitudeView.Description = string.Format(Context.GetString(Resource.String.labelGPSLatitude), position.Latitude);
                longitudeView.Description = string.Format(Context.GetString(Resource.String.labelGPSLongitude), position.Longitude);

                if (position.Altitude.HasValue)
                {
                    double valueInMeters = position.Altitude.Value;
                    // One metre is 3.28084 feet, so an altitude of 100 m shows as "100.00" and
                    // "328.08" with the N2 format.
                    double valueInFeet = valueInMeters * 3.28084;

                    altitudeView.Description = string.Format(Context.GetString(Resource.String.labelGPSElevation), valueInMeters.ToString("N2"), valueInFeet.ToString("N2"));
                }
                else
                {
                    // This method never makes the altitude control visible again once it is
                    // hidden, even if a later fix has an altitude.
                    altitudeView.Visibility = ViewStates.Gone;
                }

                // The "t" format gives the short time pattern of the current culture, for example
                // "3:05 PM" in en-US.
                updatedTimeStampTextView.Description = string.Format(Context.GetString(Resource.String.labelTimestamp), updatedTimestamp.ToString("t", MainActivityBase.CurrentCulture));

                locationProgressTextView.Text = string.Empty;
                locationProgress.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// 30000 ms, which is 30 seconds.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => 30000;

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");
            await Task.Delay(0);
        }

        /// <summary>
        /// Returns false once disposed and true otherwise, whether or not permission was granted or
        /// a fix arrived.
        /// </summary>
        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            if (IsDisposed)
            {
                return false;
            }

            await Task.Delay(0);

            // Without location permission the pass skips the lookup but still returns true.
            if (MainActivityBase.PermissionsManager.CheckLocationPermission(PermissionsManager.LocationPermissionRequestIdFromLocationView))
            {
                await GetLocationAsync();
            }

            return true;
        }

        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            // Bottom-justified alignment is applied before the base handler runs.
            AdjustLayoutAlignmentRules(DynamicViewAlignment.BottomJustified);
            base.WinXSettingsChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                latitudeView?.Dispose();
                longitudeView?.Dispose();
                altitudeView?.Dispose();
                updatedTimeStampTextView?.Dispose();
                locationProgressTextView?.Dispose();
                locationProgress?.Dispose();

                // The service reference is dropped rather than disposed, after the controls above
                // have been released.
                locationDataService = null;

                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }
    }
}
