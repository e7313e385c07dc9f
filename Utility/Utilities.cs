/*
 * Static helpers for the launcher UI. GetIconTextForVolumeButton picks the text glyph for the
 * volume button from the device's do-not-disturb state and ringer mode. DynamicViewsList is a
 * public array of integer values.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Provider;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Media.Projection;
using global::Android.OS;
using global::Android.Runtime;
using global::Com.TalmeRex.Launcher.WinX.Data;
using global::Com.TalmeRex.Launcher.WinX.Data.App;
using global::Java.Lang;
using global::Java.Util;
using System;
using AndroidViews = Android.Views;
using Android.App;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public static class Utilities
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(Utilities).Name;

        /// <summary>
        /// Resolves in priority order. It returns the do-not-disturb icon when that check succeeds
        /// and reports on; otherwise it returns an icon matching the audio service's ringer mode.
        /// Both lookups swallow exceptions. For example, a null LauncherAudioService leaves
        /// ringerMode at Normal, so the method returns icon_volume_2.
        /// </summary>
        public static string GetIconTextForVolumeButton(MainActivityBase mainActivity)
        {
            try
            {
                // The do-not-disturb check runs only when the permissions manager reports that the
                // change-launcher intent exists on the device.
                if (mainActivity.PermissionsManager.DoesChangeLauncherIntentExistOnDevice())
                {
                    NotificationManager manager = (NotificationManager)mainActivity.GetSystemService(Context.NotificationService);

                    if (BaseUtilities.IsDoNotDisturbModeOn(manager))
                    {
                        return mainActivity.GetString(Resource.String.icon_doNotDisturbOn);
                    }
                }
            }
            catch
            { }

            // Normal is the fallback used when the audio service is missing or its lookup throws.
            RingerMode ringerMode = RingerMode.Normal;

            try
            {
                // The cast to MainActivity throws for any other MainActivityBase subtype. The
                // empty catch below turns that into the Normal fallback.
                if (((MainActivity)mainActivity).LauncherAudioService != null)
                {
                    ringerMode = ((MainActivity)mainActivity).LauncherAudioService.RingerMode;
                }
            }
            catch
            { }

            int iconResid;

            switch (ringerMode)
            {
                case RingerMode.Normal:
                    iconResid = Resource.String.icon_volume_2;
                    break;

                case RingerMode.Silent:
                    iconResid = Resource.String.icon_volume_mute;
                    break;

                case RingerMode.Vibrate:
                    iconResid = Resource.String.icon_volume_vibrate;
                    break;

                // Any ringer mode value not listed above also maps to the normal volume icon.
                default:
                    iconResid = Resource.String.icon_volume_2;
                    break;
            }

            return mainActivity.GetString(iconResid);
        }

        /// <summary>
        /// Sixteen fixed integers. The field is public and not readonly, so any caller can reassign
        /// the array or change its entries.
        /// </summary>
        public static int[] DynamicViewsList = new int[]
        {
            2131363021,
            2131363022,
            2131362708,
            2131361941,
            2131363006,
            2131362044,
            2131362997,
            2131363011,
            2131362922,
            2131362613,
            2131362029,
            2131362343,
            2131361988,
            2131361808,
            2131362305,
            2131362403
        };
    }
}
