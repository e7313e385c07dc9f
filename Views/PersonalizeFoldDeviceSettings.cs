/*
 * Builds the settings page for a folding device: it inflates a layout into this vertical view,
 * binds its switches to the launcher's stored settings, and writes each change back through the
 * settings helpers. InitializeView seeds every switch from stored values and runs the multi-screen
 * and split-desktop handlers once by hand, so dependent controls start in the matching state. Only
 * after that does it attach the events, so the seeding itself triggers no handler. When a folding
 * service exists, its fold-angle event refreshes the hinge status text. Closing the page disposes
 * it, which detaches the handlers and releases the controls.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views
{
	public class PersonalizeFoldDeviceSettings : PersonalizeSettingsBase
	{
		/// <summary>
		/// Log tag for the Info and Debug messages below: a fixed prefix joined to the class name.
		/// </summary>
		private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeFoldDeviceSettings).Name;

		/// <summary>
		/// These controls are assigned in InitializeView and stay null until it runs, so Dispose
		/// reaches most of them through null-conditional calls.
		/// </summary>
		private IconizedSwitch enableFrontScreenIndependenceSwitch;
		private KeyboardSettingControl foldHingeStatus;
		private IconizedSwitch launchAppsInMultiScreenSwitch;
		private IconizedSwitch launchAppsInMultiTaskSwitch;
		private KeyboardSettingControl multiTaskDisclaimer;
		private IconizedSwitch useDesktopAffinityForNativeWindowsSwitch;
		private IconizedSwitch splitDesktopViewSwitch;
		private ExpandableControl splitDesktopViewSection;
		private DemoAppControl surfaceDuoShowcaseVideo;

		public PersonalizeFoldDeviceSettings(Context context) : base(context)
		{
		}

		public PersonalizeFoldDeviceSettings(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PersonalizeFoldDeviceSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
			attrs, defStyleAttr)
		{
		}

		protected PersonalizeFoldDeviceSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
			transfer)
		{
		}

		/// <summary>
		/// Inflates the fold-device layout straight into this view, which is the root passed to
		/// Inflate. The base setup runs first; this view then fills its parent and stacks its
		/// children vertically.
		/// </summary>
		protected override void DrawViews(Context context)
		{
			base.DrawViews(context);

			LayoutInflater inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.personalize_foldmode, this);

			LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			Orientation = Orientation.Vertical;
		}

		protected override void InitializeView()
		{
			Log.Info(TAG, "Inside InitializeView");

			surfaceDuoShowcaseVideo = FindViewById<DemoAppControl>(Resource.Id.surface_duo_showcase_video);
			// The key must exist in WalkthroughVideoApps, or this throws while the page is built.
			surfaceDuoShowcaseVideo.Initialize(MainActivity.AppService.WalkthroughVideoApps[(int)WalkThroughVideoActionEnum.WindowsManager], true);

			enableFrontScreenIndependenceSwitch =
				FindViewById<IconizedSwitch>(Resource.Id.enable_front_screen_independence_switch);
			// Switches are set before any handler is attached at the end of this method, so these
			// assignments only show the stored state and write nothing back.
			enableFrontScreenIndependenceSwitch.Checked = MainActivity.LauncherAgnosticSettings.EnableFrontScreenIndependence;

			foldHingeStatus = FindViewById<KeyboardSettingControl>(Resource.Id.fold_hinge_status);
			// Runs the fold handler once so the hinge text shows the current status; the handler
			// reads neither argument, so the nulls are harmless.
			FoldingDeviceService_FoldAngleChanged(null, null);

			launchAppsInMultiScreenSwitch = FindViewById<IconizedSwitch>(Resource.Id.launch_apps_in_multi_screen_switch);
			launchAppsInMultiScreenSwitch.Checked = MainActivity.LauncherSettings.LaunchAppsInMultiScreen;

			splitDesktopViewSwitch = FindViewById<IconizedSwitch>(Resource.Id.split_desktop_view_switch);
			splitDesktopViewSwitch.Checked = MainActivity.LauncherSettings.SplitDesktopView;

			launchAppsInMultiTaskSwitch = FindViewById<IconizedSwitch>(Resource.Id.launch_apps_in_multi_task_switch);
			launchAppsInMultiTaskSwitch.Checked = MainActivity.LauncherSettings.LaunchAppsInMultiTask;

			multiTaskDisclaimer = FindViewById<KeyboardSettingControl>(Resource.Id.multitask_disclaimer);

			useDesktopAffinityForNativeWindowsSwitch = FindViewById<IconizedSwitch>(Resource.Id.desktop_affinity_for_native_windows_switch);
			useDesktopAffinityForNativeWindowsSwitch.Checked = MainActivity.LauncherSettings.UseDesktopAffinityForNativeWindows;

			splitDesktopViewSection = FindViewById<ExpandableControl>(Resource.Id.split_desktop_view_section);
			splitDesktopViewSection.SetRoundedViewColorAndRadius(Color.Transparent, MainActivity.DeviceConstants.ControlMargin, ThemeUtilities.OutlineColor1);
			splitDesktopViewSection.Expand = true;

			// Called by hand because no event is attached yet. It shows or hides the multi-task
			// switch and disclaimer to match the stored multi-screen value, and stores that same
			// value again.
			LaunchAppsInMultiScreenSwitch_CheckedChange(null, null);

			// Likewise sets the desktop-affinity switch's enabled state from the split-desktop
			// switch before any user change is handled.
			SplitDesktopViewSwitch_CheckedChange(null, null);

			// Attached last so that none of the seeding above fires a handler.
			RegisterOrUnRegisterEvents(true);
		}

		/// <summary>
		/// Saves the split-desktop choice through the shared helper, then enables the
		/// desktop-affinity switch only while split desktop is on. Disabling that switch leaves its
		/// checked value as it was.
		/// </summary>
		private void SplitDesktopViewSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			PersonalizeUltimateSettings.SplitDesktopViewSettingUpdate(MainActivity, splitDesktopViewSwitch);
			useDesktopAffinityForNativeWindowsSwitch.Enabled = splitDesktopViewSwitch.Checked;
		}

		private void UseDesktopAffinityForNativeWindowsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			PersonalizeUltimateSettings.UseDesktopAffinityForNativeWindowsSettingUpdate(MainActivity, useDesktopAffinityForNativeWindowsSwitch);
		}

		private void LaunchAppsInMultiTaskSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			LauncherSettings.UpdateLaunchAppsInMultiTaskSetting(launchAppsInMultiTaskSwitch.Checked);
		}

		private void LaunchAppsInMultiScreenSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			LauncherSettings.UpdateLaunchAppsInMultiScreenSetting(launchAppsInMultiScreenSwitch.Checked);
			// The dependent controls appear only when the multi-screen switch is both visible and
			// checked. For example, a visible but unchecked switch, or a checked switch that is
			// hidden, makes both the multi-task switch and its disclaimer Gone.
			var visibility = launchAppsInMultiScreenSwitch.Visibility == ViewStates.Visible && launchAppsInMultiScreenSwitch.Checked;
			launchAppsInMultiTaskSwitch.Visibility = visibility ? ViewStates.Visible : ViewStates.Gone;
			multiTaskDisclaimer.Visibility  = visibility ? ViewStates.Visible : ViewStates.Gone;
		}

		private void EnableFrontScreenIndependenceSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			PersonalizePremiumSettings.UpdateEnableFrontScreenIndependenceSetting(MainActivity, enableFrontScreenIndependenceSwitch);
		}

		/// <summary>
		/// Maps the stored fold status to a label. It ignores the sender and arguments, so
		/// InitializeView can call it with nulls.
		/// </summary>
		private void FoldingDeviceService_FoldAngleChanged(object sender, System.EventArgs e)
		{
			// -1 marks a status with no label; a value outside the three cases leaves the current
			// hinge text unchanged.
			var rStringId = -1;
			switch (MainActivity.LauncherAgnosticSettings.DeviceFoldStatusSetting)
			{
				case DeviceFoldStatus.Closed:
					rStringId = Resource.String.personalize_foldDevice_foldClosed;
					break;
				case DeviceFoldStatus.HalfOpen:
					rStringId = Resource.String.personalize_foldDevice_foldHalfOpen;
					break;
				case DeviceFoldStatus.FullOpen:
					rStringId = Resource.String.personalize_foldDevice_foldFullyOpen;
					break;
			}

			if (rStringId > -1)
			{
				foldHingeStatus.Shortcut = MainActivity.GetString(rStringId);
			}
		}

		/// <summary>
		/// Attaches or detaches the same set of handlers. A true call therefore needs a matching
		/// false call before the page goes away; Dispose makes that call.
		/// </summary>
		private void RegisterOrUnRegisterEvents(bool register)
		{
			if (register)
			{
				enableFrontScreenIndependenceSwitch.CheckedChange += EnableFrontScreenIndependenceSwitch_CheckedChange;
				launchAppsInMultiScreenSwitch.CheckedChange += LaunchAppsInMultiScreenSwitch_CheckedChange;
				launchAppsInMultiTaskSwitch.CheckedChange += LaunchAppsInMultiTaskSwitch_CheckedChange;
				splitDesktopViewSwitch.CheckedChange += SplitDesktopViewSwitch_CheckedChange;
				useDesktopAffinityForNativeWindowsSwitch.CheckedChange += UseDesktopAffinityForNativeWindowsSwitch_CheckedChange;

				// The fold event is attached only when a folding service exists.
				if (MainActivity.FoldingDeviceService != null)
				{
					MainActivity.FoldingDeviceService.FoldAngleChanged += FoldingDeviceService_FoldAngleChanged;
				}
			}
			else
			{
				enableFrontScreenIndependenceSwitch.CheckedChange -= EnableFrontScreenIndependenceSwitch_CheckedChange;
				launchAppsInMultiScreenSwitch.CheckedChange -= LaunchAppsInMultiScreenSwitch_CheckedChange;
				launchAppsInMultiTaskSwitch.CheckedChange -= LaunchAppsInMultiTaskSwitch_CheckedChange;
				splitDesktopViewSwitch.CheckedChange -= SplitDesktopViewSwitch_CheckedChange;
				useDesktopAffinityForNativeWindowsSwitch.CheckedChange -= UseDesktopAffinityForNativeWindowsSwitch_CheckedChange;

				// Checked again so the detach mirrors the attach when no folding service exists.
				if (MainActivity.FoldingDeviceService != null)
				{
					MainActivity.FoldingDeviceService.FoldAngleChanged -= FoldingDeviceService_FoldAngleChanged;
				}
			}
		}

		/// <summary>
		/// Closing the page disposes it, which runs the cleanup in Dispose below.
		/// </summary>
		public override void OnViewClosed()
		{
			Dispose();
		}

		/// <summary>
		/// When disposing is true, this releases the controls, detaches the handlers through
		/// RegisterOrUnRegisterEvents and clears the expandable section. The base class then runs
		/// its own cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Log.Debug(TAG, "Disposing");

				enableFrontScreenIndependenceSwitch?.Dispose();
				foldHingeStatus?.Dispose();
				launchAppsInMultiScreenSwitch?.Dispose();
				launchAppsInMultiTaskSwitch?.Dispose();
				surfaceDuoShowcaseVideo?.Dispose();

				RegisterOrUnRegisterEvents(false);

				splitDesktopViewSection.DisposeAndRemoveChildren();

				Log.Debug(TAG, "Disposed");
			}

			base.Dispose(disposing);
		}
	}
}
