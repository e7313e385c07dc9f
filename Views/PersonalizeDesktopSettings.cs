/*
 * Builds the desktop personalization panel. DrawViews inflates the layout into this view, then
 * InitializeView looks up the controls, loads each one's state from LauncherSettings and only then
 * attaches its handler. Two seek bars set the grid's column and row counts through one shared
 * listener that tells them apart by tag. Switches map to show/hide and label settings, and four
 * count controls write numeric settings through callbacks. A button adds a folder shortcut to the
 * desktop or, once it exists, highlights it. Closing the panel disposes it, which detaches the
 * seek bar, switch and button handlers before disposing the child controls.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// The class is itself the listener for both grid seek bars, so a single OnProgressChanged
    /// serves the X and Y bars and has to branch on each bar's Tag.
    /// </summary>
    public class PersonalizeDesktopSettings : PersonalizeSettingsBase, SeekBar.IOnSeekBarChangeListener
    {
        /// <summary>
        /// Prefix for the Log.Info and Log.Debug calls, so this panel's messages can be filtered
        /// together.
        /// </summary>
        private static readonly string TAG = $"TalmeRexWinX_{nameof(PersonalizeDesktopSettings)}";

        /// <summary>
        /// Stored in each seek bar's Tag and matched in OnProgressChanged; they are consts because
        /// C# case labels must be constant.
        /// </summary>
        private const string GridXCellCountBarTag = "GridX";
        private const string GridYCellCountBarTag = "GridY";

        private TextView? gridXCellCountView;
        private TextView? gridYCellCountView;

        private AppCompatSeekBar? gridXCellCountBar;
        private AppCompatSeekBar? gridYCellCountBar;

        /// <summary>
        /// Offset between a bar's progress, which starts at 0, and the real cell count; both bars
        /// use these same bounds, read once in InitializeView.
        /// </summary>
        private int minCells;
        private int maxCells;

        private IconizedButton? addThisPCShortCut;

        private IconizedSwitch? showDesktopFoldersLabelSwitch;
        private IconizedSwitch? showDesktopAppsLabelSwitch;
        private IconizedSwitch? showAndroidStatusBarSwitch;
        private IconizedSwitch? showAndroidNavigationBarSwitch;
        private IconizedSwitch? moveAppLabelOnReorientationSwitch;
        private IconizedSwitch? darkAppLabelsSwitch;

        private ExpandableControl? statusBarsChangeSection;

        private IconizedSwitch? showPageMarkerSwitch;

        private CountChangeControl? defaultDesktopChangeControl;
        private CountChangeControl? iconLabelSizeChangeControl;
        private CountChangeControl? screenInitialMarginChangeControl;
        private CountChangeControl? iconSizeChangeControl;

        public PersonalizeDesktopSettings(Context context) : base(context)
        {
        }

        public PersonalizeDesktopSettings(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public PersonalizeDesktopSettings(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
        }

        protected PersonalizeDesktopSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflating with this as the root attaches the layout's children directly to this view,
        /// which is why InitializeView can find them with FindViewById.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            //call the base class (view) implementation first
            base.DrawViews(context);

            //set up the layout inflator
            var inflater = (LayoutInflater?)context.GetSystemService(Context.LayoutInflaterService);

            //inflate our layout manually
            inflater?.Inflate(Resource.Layout.personalize_desktop_settings, this);

            // Set after inflation so the panel fills its parent vertically and horizontally and
            // stacks its children top to bottom.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");

            // Read before any bar is configured, because Max and Progress below are both computed
            // from these bounds.
            minCells = Context!.Resources!.GetInteger(Resource.Integer.grid_X_min_size);
            maxCells = Context.Resources.GetInteger(Resource.Integer.grid_X_max_size);

            gridXCellCountView = FindViewById<TextView>(Resource.Id.personalize_gridX_view);
            gridYCellCountView = FindViewById<TextView>(Resource.Id.personalize_gridY_view);

            gridXCellCountBar = FindViewById<AppCompatSeekBar>(Resource.Id.personalize_gridx_bar);
            gridYCellCountBar = FindViewById<AppCompatSeekBar>(Resource.Id.personalize_gridy_bar);

            // The order is label text, tag, Max, Progress, then listener. For example, with bounds
            // of 3 and 8 and a stored count of 5, Max becomes 5 and Progress becomes 2.
            SetGridXCellCount(LauncherSettings!.CellsCountX);
            gridXCellCountBar!.Tag = GridXCellCountBarTag;
            gridXCellCountBar!.Max = (maxCells - minCells);
            gridXCellCountBar!.Progress = (LauncherSettings.CellsCountX - minCells);
            // Attached only after Progress is set, so filling in the saved value does not fire
            // OnProgressChanged and write the setting straight back.
            gridXCellCountBar.SetOnSeekBarChangeListener(this);

            SetGridYCellCount(LauncherSettings.CellsCountY);
            gridYCellCountBar!.Tag = GridYCellCountBarTag;
            gridYCellCountBar!.Max = (maxCells - minCells);
            gridYCellCountBar!.Progress = (LauncherSettings.CellsCountY - minCells);
            gridYCellCountBar.SetOnSeekBarChangeListener(this);

            // Picks the shortcut button's text and icon from whether the shortcut is already on
            // the desktop.
            InitializeAddThisPCButton();

            showDesktopFoldersLabelSwitch =
                FindViewById<IconizedSwitch>(Resource.Id.personalize_label_show_desktop_folders);
            // The switch reads as "show" while the setting stores "hide", so the value is inverted
            // here and again in the handler. A stored hide of false shows the switch as checked.
            showDesktopFoldersLabelSwitch!.Checked = !LauncherSettings.HideDesktopFoldersLabel;
            showDesktopFoldersLabelSwitch.CheckedChange += ShowDesktopFoldersLabelSwitch_CheckedChange;

            showDesktopAppsLabelSwitch =
                FindViewById<IconizedSwitch>(Resource.Id.personalize_label_show_desktop_apps);
            showDesktopAppsLabelSwitch!.Checked = !LauncherSettings.HideDesktopAppsLabel;
            showDesktopAppsLabelSwitch.CheckedChange += ShowDesktopAppsLabelSwitch_CheckedChange;

            showAndroidStatusBarSwitch =
                FindViewById<IconizedSwitch>(Resource.Id.personalize_show_android_statusbar);
            showAndroidStatusBarSwitch!.Checked = !LauncherSettings.HideAndroidStatusBar;
            showAndroidStatusBarSwitch.CheckedChange += ShowAndroidStatusBarSwitch_CheckedChange;

            showAndroidNavigationBarSwitch =
                FindViewById<IconizedSwitch>(Resource.Id.personalize_show_android_navigation_bar);
            // Unlike most switches here, this setting is stored positively, so neither here nor
            // its handler inverts it.
            showAndroidNavigationBarSwitch!.Checked = LauncherSettings.ShowAndroidNavigationBar;
            showAndroidNavigationBarSwitch.CheckedChange += ShowAndroidNavigationBarSwitch_CheckedChange;

            moveAppLabelOnReorientationSwitch =
                FindViewById<IconizedSwitch>(Resource.Id.personalize_move_icon_label_on_orientation_change);
            // Checked means the label may move when the orientation changes, which is the opposite
            // of the stored KeepLabelAlwaysBelowIcon flag.
            moveAppLabelOnReorientationSwitch!.Checked = !LauncherSettings.KeepLabelAlwaysBelowIcon;
            moveAppLabelOnReorientationSwitch.CheckedChange += MoveAppLabelOnReorientationSwitch_CheckedChange;

            darkAppLabelsSwitch =
                FindViewById<IconizedSwitch>(Resource.Id.personalize_dark_app_labels);
            darkAppLabelsSwitch!.Checked = LauncherSettings.DarkAppLabels;
            darkAppLabelsSwitch.CheckedChange += DarkAppLabelsSwitch_CheckedChange;

            showPageMarkerSwitch =
                FindViewById<IconizedSwitch>(Resource.Id.personalize_show_page_marker);
            showPageMarkerSwitch!.Checked = !LauncherSettings.HidePageMarker;
            showPageMarkerSwitch.CheckedChange += ShowPageMarkerSwitch_CheckedChange;

            statusBarsChangeSection = FindViewById<ExpandableControl>(Resource.Id.personalize_status_bars_change_section);
            // Gives the section a transparent fill with the theme outline colour, passing the
            // device's ControlMargin as the radius argument. Setting Expand opens the section when
            // the panel first appears.
            BaseUtilities.SetRoundedViewColorAndRadius(statusBarsChangeSection!, Color.Transparent, MainActivity!.DeviceConstants.ControlMargin, ThemeUtilities.OutlineColor1);
            statusBarsChangeSection.Expand = true;

            // Runs last, after the switches, so the count controls are set up from the same
            // LauncherSettings and MainActivity instances.
            InitializeAppSizeSettings();
        }

        private void ShowPageMarkerSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Reads the switch field rather than the event args, and inverts it, since the setting
            // stores hide.
            LauncherSettings!.UpdateHidePageMarkerSetting(!showPageMarkerSwitch!.Checked);
        }

        private void DarkAppLabelsSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings!.UpdateDarkAppLabelsSetting(darkAppLabelsSwitch!.Checked);
        }

        private void MoveAppLabelOnReorientationSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings!.UpdateKeepLabelAlwaysBelowIconSetting(!moveAppLabelOnReorientationSwitch!.Checked);
        }

        private void ShowAndroidNavigationBarSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings!.UpdateShowAndroidNavigationBarSetting(showAndroidNavigationBarSwitch!.Checked);
        }

        private void ShowAndroidStatusBarSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The setting is updated first, so the check below sees the new value. The restart
            // dialog therefore appears only when the status bar is switched back on, not when it
            // is hidden.
            LauncherSettings!.UpdateHideAndroidStatusBarSetting(!showAndroidStatusBarSwitch!.Checked);
            if (!LauncherSettings!.HideAndroidStatusBar)
                BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivity!,
                    Resource.String.personalize_show_statusbar_restart_launcher_criteria_message);
        }

        private void ShowDesktopAppsLabelSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings!.UpdateHideDesktopAppsLabelSetting(!showDesktopAppsLabelSwitch!.Checked);
        }

        private void ShowDesktopFoldersLabelSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings!.UpdateHideDesktopFoldersLabelSetting(!showDesktopFoldersLabelSwitch!.Checked);
        }

        private void InitializeAddThisPCButton()
        {
            addThisPCShortCut = FindViewById<IconizedButton>(Resource.Id.personalize_add_this_pc_shortcut);
            // The same handler delegate is later passed to RemoveButtonHandlers in Dispose, so
            // this reference has to stay the same method.
            BaseUtilities.ConfigureAsyncButtonHandlers(addThisPCShortCut!, AddThisPCShortCut_Click);

            // The shortcut is recognised by this literal package name, which must match the
            // PackageName set in AddThisPCShortCut_Click, or the button would never switch to its
            // find state.
            var thisPcShortcutExists = MainActivity!.AppService.GetDesktopApps()
                .Any(t => t.PackageName == "{F67CAE96-D637-4048-819C-34C51DED1E9F}");

            SetThisPCShortcutButtonText(thisPcShortcutExists);
        }

        private void SetThisPCShortcutButtonText(bool thisPCShortcutExists)
        {
            // Both the text and the icon come from string resources, chosen together so the label
            // and glyph always describe the same action.
            var buttonText = thisPCShortcutExists
                ? Resource.String.personalize_find_this_pc_shortcut
                : Resource.String.personalize_add_this_pc_shortcut;

            var buttonIcon = thisPCShortcutExists
                ? Resource.String.icon_findOnDesktop
                : Resource.String.icon_plus;

            addThisPCShortCut!.ButtonText = MainActivity!.GetString(buttonText);
            addThisPCShortCut.ButtonIcon = MainActivity.GetString(buttonIcon);
        }

        private void AddThisPCShortCut_Click(object? sender, EventArgs e)
        {
            // A fresh App is built on each click with the same literal package name that
            // InitializeAddThisPCButton searches for. AppService uses it both to test for the
            // shortcut and to add or highlight it.
            var thisPCShortcutApp = new App()
            {
                Label = MainActivity!.FileExplorerService.ThisPCFolderName,
                PackageName = "{F67CAE96-D637-4048-819C-34C51DED1E9F}",
                AppType = AppType.Folder,
                IconResource = Resource.Drawable.ic_folder_this_pc
            };

            var isAppAlreadyOnDesktop = MainActivity.AppService.IsAppOnDesktop(thisPCShortcutApp);

            // A second click after the shortcut has been added lands here and highlights the
            // existing entry, so no duplicate is added.
            if (isAppAlreadyOnDesktop)
            {
                MainActivity.AppService.HighlightDesktopApp(thisPCShortcutApp);
            }
            else
            {
                var appsToAdd = new List<App>(1) { thisPCShortcutApp };
                // After adding, the button is switched to its find text and icon without querying
                // the desktop again, so the next click takes the highlight branch.
                MainActivity.AppService.AddAppsToDesktopView(appsToAdd);
                
                //update the button
                SetThisPCShortcutButtonText(true);
                
                BaseUtilities.ShowToast(MainActivity, Resource.String.app_added_to_desktop_toast,
                    ToastLength.Long);
            }
        }

        private void SetGridXCellCount(int cellCount)
        {
            // The cell count fills the format placeholder of the title resource; the X and Y
            // labels differ only in the resource they use.
            gridXCellCountView!.Text = string.Format(Context!.GetString(Resource.String.gridX_cell_count_setting_title), cellCount);
        }

        private void SetGridYCellCount(int cellCount)
        {
            gridYCellCountView!.Text = string.Format(Context!.GetString(Resource.String.gridY_cell_count_setting_title), cellCount);
        }

        private void InitializeAppSizeSettings()
        {
            defaultDesktopChangeControl = FindViewById<CountChangeControl>(Resource.Id.personalize_default_desktop_count_change);
            screenInitialMarginChangeControl = FindViewById<CountChangeControl>(Resource.Id.personalize_screen_initial_margin_change);
            iconSizeChangeControl = FindViewById<CountChangeControl>(Resource.Id.personalize_icon_size_change);
            iconLabelSizeChangeControl = FindViewById<CountChangeControl>(Resource.Id.personalize_icon_label_size_change);

            // Each count control receives bounds, a default drawn from fixed numbers or
            // DeviceConstants, the current stored setting, and the callback that stores a new
            // value.
            defaultDesktopChangeControl!.Initialize(0, 6, 0, LauncherSettings!.DefaultDesktop, DefaultDesktopChangeCallback);
            // The first bound is a quarter of the default desktop padding and the second is four
            // times the largest app size. For example, a padding of 16 and a maximum app size of
            // 60 give 4 and 240.
            screenInitialMarginChangeControl!.Initialize(MainActivity!.DeviceConstants.DefaultDesktopPadding / 4, MainActivity.DeviceConstants.AppMaxSize * 4, MainActivity.DeviceConstants.DefaultDesktopPadding, LauncherSettings.ScreenInitialMargin, ScreenInitialMarginChangeCallback);
            iconSizeChangeControl!.Initialize(MainActivity.DeviceConstants.AppMinSize, MainActivity.DeviceConstants.AppMaxSize, MainActivity.DeviceConstants.AppDefaultSize, LauncherSettings.DesktopAppSize, AppsIconSizeChangeCallback);
            iconLabelSizeChangeControl!.Initialize(MainActivity.DeviceConstants.AppLabelMinSize, MainActivity.DeviceConstants.AppLabelMaxSize, MainActivity.DeviceConstants.AppLabelDefaultSize, LauncherSettings.DesktopAppLabelSize, AppsLabelSizeChangeCallback);
        }

        /// <summary>
        /// Each of the four callbacks stores the new value in LauncherSettings and always returns
        /// true.
        /// </summary>
        private bool DefaultDesktopChangeCallback(int newSize)
        {
            LauncherSettings!.SetDefaultDesktopSetting(newSize);

            return true;
        }

        private bool ScreenInitialMarginChangeCallback(int newSize)
        {
            LauncherSettings!.SetScreenInitialMargin(newSize);

            return true;
        }

        private bool AppsIconSizeChangeCallback(int newSize)
        {
            LauncherSettings!.SetDesktopAppSize(newSize);

            return true;
        }
        
        private bool AppsLabelSizeChangeCallback(int newSize)
        {
            LauncherSettings!.SetDesktopAppLabelSize(newSize);

            return true;
        }
        
        /// <summary>
        /// Closing the panel goes through Dispose, which ends in Dispose(true), so all cleanup runs
        /// there.
        /// </summary>
        public override void OnViewClosed()
        {
            Dispose();
        }

        /// <summary>
        /// Handlers are detached before their controls are disposed, so the Java-side listeners and
        /// events stop holding references back to this panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                // Clearing the listener removes the reference each bar holds to this object as its
                // IOnSeekBarChangeListener.
                gridXCellCountBar!.SetOnSeekBarChangeListener(null);
                gridYCellCountBar!.SetOnSeekBarChangeListener(null);

                showDesktopFoldersLabelSwitch!.CheckedChange -= ShowDesktopFoldersLabelSwitch_CheckedChange;
                showDesktopAppsLabelSwitch!.CheckedChange -= ShowDesktopAppsLabelSwitch_CheckedChange;
                showAndroidStatusBarSwitch!.CheckedChange -= ShowAndroidStatusBarSwitch_CheckedChange;
                showAndroidNavigationBarSwitch!.CheckedChange -= ShowAndroidNavigationBarSwitch_CheckedChange;
                moveAppLabelOnReorientationSwitch!.CheckedChange -= MoveAppLabelOnReorientationSwitch_CheckedChange;
                darkAppLabelsSwitch!.CheckedChange -= DarkAppLabelsSwitch_CheckedChange;
                showPageMarkerSwitch!.CheckedChange -= ShowPageMarkerSwitch_CheckedChange;

                // Uses the same delegate that was registered in InitializeAddThisPCButton.
                BaseUtilities.RemoveButtonHandlers(addThisPCShortCut!, AddThisPCShortCut_Click);

                gridXCellCountBar?.Dispose();
                gridYCellCountBar?.Dispose();

                addThisPCShortCut?.Dispose();

                defaultDesktopChangeControl?.Dispose();
                iconLabelSizeChangeControl?.Dispose();
                screenInitialMarginChangeControl?.Dispose();
                iconSizeChangeControl?.Dispose();

                showDesktopFoldersLabelSwitch?.Dispose();
                showDesktopAppsLabelSwitch?.Dispose();
                // The expandable section disposes and removes its own children, rather than each
                // child being disposed here one by one.
                statusBarsChangeSection!.DisposeAndRemoveChildren(true);
                moveAppLabelOnReorientationSwitch?.Dispose();
                darkAppLabelsSwitch?.Dispose();
                showPageMarkerSwitch?.Dispose();

                // The keyboard settings control is not kept in a field, so it is looked up at
                // disposal time and skipped if it is not in the layout.
                FindViewById<KeyboardSettingControl>(Resource.Id.personalize_keyboard_settings)?.Dispose();

                Log.Debug(TAG, "Disposed");
            }
            
            // Called whether or not disposing is true, so the base view always completes its own
            // cleanup.
            base.Dispose(disposing);
        }

        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar? seekBar, int progress, bool fromUser)
        {
            // Tags are assigned as strings in InitializeView, so this cast holds for both bars; a
            // tag matching neither case falls through the switch and does nothing.
            var barTag = (string)seekBar!.Tag!;

            switch (barTag)
            {
                case GridXCellCountBarTag:
                    {
                        // Converts progress back to a count. With a minimum of 3, progress 4 gives
                        // 7 cells, which is stored and then shown in the label. The fromUser flag
                        // is not checked, so any progress change after registration is saved.
                        var cellCount = progress + minCells;
                        LauncherSettings!.SetGridCellsCountX(cellCount);
                        SetGridXCellCount(cellCount);
                        break;
                    }
                case GridYCellCountBarTag:
                    {
                        var cellCount = progress + minCells;
                        LauncherSettings!.SetGridCellsCountY(cellCount);
                        SetGridYCellCount(cellCount);
                        break;
                    }
            }
        }

        /// <summary>
        /// Required by the listener interface; settings are saved on every progress change, so
        /// nothing happens when a drag starts or stops.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar? seekBar)
        {
        }

        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar? seekBar)
        {
        }
    }
}
