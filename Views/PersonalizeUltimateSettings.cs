/*
 * A settings page with two switches bound to launcher settings: split desktop view and desktop
 * affinity for native windows. DrawViews inflates the page layout into this view and makes it a
 * full-size vertical linear layout. InitializeView loads both switch states from
 * MainActivity.LauncherSettings, syncs the dependent switch, and only then attaches the change
 * handlers. Each handler writes the switch's new state back through a static helper, and the
 * affinity switch stays enabled only while split view is checked. OnViewClosed disposes the page,
 * and disposal detaches the handlers before disposing both switches.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using Android.Provider;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeUltimateSettings : PersonalizeSettingsBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(PersonalizeUltimateSettings);

        private IconizedSwitch splitDesktopViewSwitch;
        private IconizedSwitch useDesktopAffinityForNativeWindowsSwitch;

        public PersonalizeUltimateSettings(Context context) : base(context) { }

        public PersonalizeUltimateSettings(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PersonalizeUltimateSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected PersonalizeUltimateSettings(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }


        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            var layoutInflaterService = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflaterService.Inflate(Resource.Layout.PersonalizeUltimateSettings, this);

            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Android.Widget.Orientation.Vertical;
        }

        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");

            splitDesktopViewSwitch = FindViewById<IconizedSwitch>(Resource.Id.splitDesktopViewSwitch);
            // Setting Checked here runs before any handler is attached, so loading the stored
            // value does not write it straight back to settings.
            splitDesktopViewSwitch.Checked = this.MainActivity.LauncherSettings.SplitDesktopView;

            useDesktopAffinityForNativeWindowsSwitch = FindViewById<IconizedSwitch>(Resource.Id.useDesktopAffinityForNativeWindowsSwitch);
            useDesktopAffinityForNativeWindowsSwitch.Checked = this.MainActivity.LauncherSettings.UseDesktopAffinityForNativeWindows;

            // The handler is called directly with null arguments so the affinity switch's Enabled
            // state matches the loaded split-view value. As a side effect, the current split-view
            // value is also written back to settings once.
            SplitDesktopViewSwitch_CheckedChange(null, null);

            // The handlers are attached only after the initial Checked values are set, so later
            // changes come only from the user.
            useDesktopAffinityForNativeWindowsSwitch.CheckedChange += UseDesktopAffinityForNativeWindowsSwitch_CheckedChange;
            splitDesktopViewSwitch.CheckedChange += SplitDesktopViewSwitch_CheckedChange;
        }

        private void SplitDesktopViewSwitch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            SplitDesktopViewSettingUpdate(this.MainActivity, splitDesktopViewSwitch);
            // The affinity option depends on split view. Unchecking split view greys out the
            // affinity switch, but its stored value is left unchanged.
            useDesktopAffinityForNativeWindowsSwitch.Enabled = splitDesktopViewSwitch.Checked;
        }

        private void UseDesktopAffinityForNativeWindowsSwitch_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            UseDesktopAffinityForNativeWindowsSettingUpdate(this.MainActivity, useDesktopAffinityForNativeWindowsSwitch);
        }

        /// <summary>
        /// The helper is static, so it can persist a switch's state given any activity and switch.
        /// It reads Checked at call time and passes it to LauncherSettings.
        /// </summary>
        public static void SplitDesktopViewSettingUpdate(MainActivityBase mainActivity, IconizedSwitch splitDesktopViewSwitch)
        {
            var splitDesktopView = splitDesktopViewSwitch.Checked;
            mainActivity.LauncherSettings.UpdateSplitDesktopViewSetting(splitDesktopView);
        }

        public static void UseDesktopAffinityForNativeWindowsSettingUpdate(MainActivityBase mainActivity, IconizedSwitch useDesktopAffinityForNativeWindowsSwitch)
        {
            var useDesktopAffinityForNativeWindows = useDesktopAffinityForNativeWindowsSwitch.Checked;
            mainActivity.LauncherSettings.UpdateUseDesktopAffinityForNativeWindowsSetting(useDesktopAffinityForNativeWindows);
        }

        public override void OnViewClosed()
        {
            Dispose();
        } 

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                // The handlers are detached before the switches are disposed, so no event reaches
                // a disposed view.
                splitDesktopViewSwitch.CheckedChange -= SplitDesktopViewSwitch_CheckedChange;
                useDesktopAffinityForNativeWindowsSwitch.CheckedChange -= UseDesktopAffinityForNativeWindowsSwitch_CheckedChange;

                splitDesktopViewSwitch?.Dispose();
                useDesktopAffinityForNativeWindowsSwitch?.Dispose();

                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }
    }
}
