/*
 * A settings page for the launcher's look. It inflates its layout and copies current
 * LauncherSettings values into a transparency slider, switches, two radio groups (launcher style
 * and color scheme), and color and icon pickers that it builds at runtime. Each user change is
 * written back through LauncherSettings setters or PersonalizePremiumSettings helpers. The color
 * and icon pickers share one container and report back through callbacks keyed by integer ids. A
 * LauncherStyleChanged subscription keeps the tile-color picker's visibility in step with the
 * style. Dispose detaches every handler and disposes the child controls.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;
using TextView = Android.Widget.TextView;
using View = Android.Views.View;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeThemeSettings : PersonalizeSettingsBase, SeekBar.IOnSeekBarChangeListener
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeThemeSettings).Name;

        /// <summary>
        /// Ids for the three color pickers. ColorSelectionChangeCallBack and
        /// ShowTilesInThemeColorSwitch_CheckedChange match on these values, so they must stay
        /// distinct from each other.
        /// </summary>
        private const int ThemeColorSettingsId = 1;
        private const int TileColorSettingsId = 2;
        private const int BadgeColorSettingsId = 3;

        /// <summary>
        /// One container holds both the color pickers and the icon pickers. The icon pickers are
        /// appended after the three color pickers.
        /// </summary>
        private LinearLayout colorSettingsLayout;

        private List<IconChangeSettingData> iconChangeSettingDataList;
        private TextView transarencyScoreView;
        private AppCompatSeekBar transparencyBar;
        private List<ColorSettingData> colorSettingsDataList;

        private RadioButton colorSchemeRadioSystemMode;
        private RadioButton colorSchemeRadioDarkMode;
        private RadioButton colorSchemeRadioLightMode;

        private RadioButton radioWin10ModernStyle;
        private RadioButton radioWin11Style;
        private RadioButton radioWin10ClssicStyle;

        private IconizedSwitch showTilesInThemeColorSwitch;
        private IconizedSwitch takeThemeColorFromWallpaperSwitch;

        private IconizedSwitch superDarkModeSwitch;

        public PersonalizeThemeSettings(Context context) : base(context)
        {
        }

        public PersonalizeThemeSettings(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PersonalizeThemeSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected PersonalizeThemeSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Builds the view tree that InitializeView later searches with FindViewById, so the
        /// inflation must happen before any lookup.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            var inflater = (LayoutInflater?)context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as the root attaches the inflated children straight to this layout, so
            // the returned view is not needed.
            _ = inflater.Inflate(Resource.Layout.UserControlPersonalizeThemeSettings, this);
            LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Each control gets its stored value before its change handler is attached, so filling in
        /// the initial state does not write back to LauncherSettings.
        /// </summary>
        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");
            transarencyScoreView = FindViewById<TextView>(Resource.Id.settingsPageTransparencyPercentage);
            transparencyBar = FindViewById<AppCompatSeekBar>(Resource.Id.settingsPageTransparencySlider);
            // The percentage label is filled first, because OnProgressChanged is not yet listening
            // when Progress is set on the next line.
            SetTransparency(LauncherSettings.TransparencyPercentage);
            transparencyBar.Progress = LauncherSettings.TransparencyPercentage;
            transparencyBar.SetOnSeekBarChangeListener(this);

            showTilesInThemeColorSwitch = FindViewById<IconizedSwitch>(Resource.Id.settingsPageShowTilesInThemeColorSwitch);
            // The switch shows the inverse of the stored DoNotShowTilesInThemeColor flag.
            showTilesInThemeColorSwitch.Checked = !LauncherSettings.DoNotShowTilesInThemeColor;
            showTilesInThemeColorSwitch.CheckedChange += ShowTilesInThemeColorSwitch_CheckedChange;
            // The switch is hidden in Windows 11 mode. LauncherSettings_LauncherStyleChanged
            // applies the same rule again whenever the style changes.
            showTilesInThemeColorSwitch.Visibility = LauncherSettings.IsWindows11Mode ? ViewStates.Gone : ViewStates.Visible;

            takeThemeColorFromWallpaperSwitch = FindViewById<IconizedSwitch>(Resource.Id.settingsPageTakeColorFromWallpaperSwitch);
            takeThemeColorFromWallpaperSwitch.Checked = LauncherSettings.TakeWallpaperTheme;
            takeThemeColorFromWallpaperSwitch.CheckedChange += TakeThemeColorFromWallpaperSwitch_CheckedChange;

            InitializeWin10StyleRadioButtons();
            InitializeDarknessModeRadioButtons();
            InitializeColorSettingsControls();
            InitializeImageChangeSettingsControls();
            // Subscribed last, so the style-changed handler, which reads colorSettingsLayout, can
            // only run after InitializeColorSettingsControls has assigned it.
            RegisterOrUnRegisterEvents(true);
        }

        private void TakeThemeColorFromWallpaperSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Reads the switch's current state rather than the event args and saves it as the
            // wallpaper-theme setting.
            LauncherSettings.UpdateTakeWallpaperThemeSetting(takeThemeColorFromWallpaperSwitch.Checked);
        }

        /// <summary>
        /// Settings for win 10 style
        /// </summary>
        public void InitializeWin10StyleRadioButtons()
        {
            radioWin10ClssicStyle = FindViewById<RadioButton>(Resource.Id.settingsPageRadioWin10ClassicStyle);
            radioWin10ModernStyle = FindViewById<RadioButton>(Resource.Id.settingsPageRadioWin10ModernStyle);
            radioWin11Style = FindViewById<RadioButton>(Resource.Id.settingsPageRadioWin11Style);
            radioWin10ClssicStyle.SetTextColor(ThemeUtilities.MyTextColor);
            radioWin10ModernStyle.SetTextColor(ThemeUtilities.MyTextColor);
            radioWin11Style.SetTextColor(ThemeUtilities.MyTextColor);

            // A LauncherStyle value other than these three leaves no style button checked.
            switch (LauncherSettings.LauncherStyle)
            {
                case LauncherStyle.Win10Legacy:
                    radioWin10ClssicStyle.Checked = true;
                    break;
                case LauncherStyle.Win10Modern:
                    radioWin10ModernStyle.Checked = true;
                    break;
                case LauncherStyle.Win11:
                    radioWin11Style.Checked = true;
                    break;
            }
            // Called with null sender and args, so no button is forced checked and the update
            // helper gets false as its last argument (e != null). This separates the initial sync
            // from a real click.
            OnWindowsStyleRadioButtonClicked(null, null);
            // The same handler goes on all three buttons. Dispose removes it from each with
            // RemoveButtonHandlers.
            radioWin10ClssicStyle.ConfigureAsyncButtonHandlers(OnWindowsStyleRadioButtonClicked);
            radioWin10ModernStyle.ConfigureAsyncButtonHandlers(OnWindowsStyleRadioButtonClicked);
            radioWin11Style.ConfigureAsyncButtonHandlers(OnWindowsStyleRadioButtonClicked);
        }

        private void InitializeDarknessModeRadioButtons()
        {
            colorSchemeRadioDarkMode = FindViewById<RadioButton>(Resource.Id.settingsPageRadioColorSchemeDarkMode);
            colorSchemeRadioLightMode = FindViewById<RadioButton>(Resource.Id.settingsPageRadioColorSchemeLightMode);
            colorSchemeRadioSystemMode = FindViewById<RadioButton>(Resource.Id.settingsPageRadioColorSchemeSystemMode);
            colorSchemeRadioDarkMode.SetTextColor(ThemeUtilities.MyTextColor);
            colorSchemeRadioLightMode.SetTextColor(ThemeUtilities.MyTextColor);
            colorSchemeRadioSystemMode.SetTextColor(ThemeUtilities.MyTextColor);
            switch (LauncherSettings.ColorScheme)
            {
                case ColorScheme.Dark:
                    colorSchemeRadioDarkMode.Checked = true;
                    break;
                case ColorScheme.Light:
                    colorSchemeRadioLightMode.Checked = true;
                    break;
                case ColorScheme.System:
                    colorSchemeRadioSystemMode.Checked = true;
                    break;
            }
            // Same initial-sync pattern as the style buttons: null args pass false to the update
            // helper.
            OnColorSchemeRadioButtonClicked(null, null);
            colorSchemeRadioDarkMode.ConfigureAsyncButtonHandlers(OnColorSchemeRadioButtonClicked);
            colorSchemeRadioLightMode.ConfigureAsyncButtonHandlers(OnColorSchemeRadioButtonClicked);
            colorSchemeRadioSystemMode.ConfigureAsyncButtonHandlers(OnColorSchemeRadioButtonClicked);
            superDarkModeSwitch = FindViewById<IconizedSwitch>(Resource.Id.settingsPageSuperDarkModeSwitch);
            // Set before subscribing, so the initial value does not trigger
            // SuperDarkModeSwitch_CheckedChange.
            superDarkModeSwitch.Checked = LauncherSettings.SuperDarkMode;
            superDarkModeSwitch.CheckedChange += SuperDarkModeSwitch_CheckedChange;
        }

        private void SuperDarkModeSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Passes the switch itself to the premium-settings helper, which decides what to
            // store.
            PersonalizePremiumSettings.SuperDarkModeSettingUpdate(MainActivity, superDarkModeSwitch);
        }
        private void ShowTilesInThemeColorSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The switch means "show tiles in theme color", so its state is stored inverted.
            // Checked saves false and unchecked saves true.
            LauncherSettings.UpdateDoNotShowTilesInThemeColorSetting(!showTilesInThemeColorSwitch.Checked);
            // Walks the shared container to find the tile color picker. Icon controls and the
            // other color pickers are skipped by the type and id test, and the loop stops at the
            // first match.
            var childCount = colorSettingsLayout.ChildCount;
            for (var i = 0; i < childCount; i++)
            {
                if (colorSettingsLayout.GetChildAt(i) is not ColorSettingControl targetControl || targetControl.DataId != TileColorSettingsId) continue;
                UpdateVisibilityOfTileColorControl(targetControl);
                break;
            }
        }

        private void UpdateVisibilityOfTileColorControl(ColorSettingControl TileColorControl)
        {
            // The tile picker shows only when tiles are not drawn in the theme color and the style
            // is not Windows 11. For example, DoNotShow true with Win11 false gives Visible, while
            // Win11 true gives Gone whatever the flag is.
            TileColorControl.Visibility = LauncherSettings.DoNotShowTilesInThemeColor &&
                                          !LauncherSettings.IsWindows11Mode
                                        ? ViewStates.Visible 
                                        : ViewStates.Gone;
        }

        /// <summary>
        /// Settings for colors
        /// </summary>
        private void InitializeColorSettingsControls()
        {
            // The color pickers are added to this layout in list order: theme, tile, then badge.
            colorSettingsLayout = FindViewById<LinearLayout>(Resource.Id.settingsPageRootButtonsLayout);

            // Initialize Colors
            colorSettingsDataList = new List<ColorSettingData>
            {
            new ColorSettingData
            {
                // Each Id is what ColorSelectionChangeCallBack receives as controlId. All three
                // entries share that callback and are told apart by this value.
                Id = ThemeColorSettingsId, // Unique ID for the color control
                HeaderTextResource= Resource.String.settingsPageColorSettingThemeColorSelectionTitle,
                    InitialColorList=PersonalizeSettingsData.ThemeColors,
                    SelectedColor=LauncherSettings.ThemeColor,
                    CallbackFunction = ColorSelectionChangeCallBack
                },
                new ColorSettingData
                {
                    Id = TileColorSettingsId, // Unique ID for the color control
                    HeaderTextResource= Resource.String.settingsPageColorSettingTileColorSelectionTitle,
                    InitialColorList=PersonalizeSettingsData.TileColors,
                    SelectedColor=LauncherSettings.TilesColor,
                    CallbackFunction = ColorSelectionChangeCallBack
                },
                new ColorSettingData
                {
                    Id = BadgeColorSettingsId, // Unique ID for the color control
                    HeaderTextResource= Resource.String.settingsPageColorSettingBadgeColorSelectionTitle,
                    InitialColorList=PersonalizeSettingsData.BadgeColors,
                    SelectedColor=LauncherSettings.BadgeColor,
                    CallbackFunction = ColorSelectionChangeCallBack
                }
        };
            foreach (var colorSettingsData in colorSettingsDataList)
            {
                // Every data entry gets its own new control. The tile picker's visibility is
                // applied right after it is added, because it may start hidden.
                var colorChangeControl = new ColorSettingControl(MainActivity);
                colorChangeControl.Initialize(colorSettingsData);
                colorSettingsLayout.AddView(colorChangeControl);
                if (colorSettingsData.Id == TileColorSettingsId) UpdateVisibilityOfTileColorControl(colorChangeControl);
            }
        }

        /// <summary>
        /// Settings for Images
        /// </summary>
        private void InitializeImageChangeSettingsControls()
        {
            // Looks up the same layout again, so the icon pickers follow the three color pickers
            // in one list.
            colorSettingsLayout = FindViewById<LinearLayout>(Resource.Id.settingsPageRootButtonsLayout);
            // Initialize Icons
            iconChangeSettingDataList = new List<IconChangeSettingData> {
            new () {
                    // These ids come from BaseConstants and are what IconSelectionChangeCallBack
                    // matches on. StartLauncher is false for the start button icon and true for
                    // both folder icons.
                    Id=BaseConstants.WindowsStartButtonIconSettingsId,
                    HeaderTextResource=Resource.String.settingsPageIconSettingLauncherIconTitle,
                    DefaultIconResource=Resource.Drawable.winstartbutton,
                    CurrentImage= LauncherSettings.WindowsStartButtonIcon,
                    CallbackFunction=IconSelectionChangeCallBack,
                    StartLauncher=false
                },
            new () {
                    Id=BaseConstants.FolderFullIconSettingsId,
                    HeaderTextResource=Resource.String.settingsPageIconSettingNormalFolderIconTitle,
                    DefaultIconResource=Resource.Drawable.folderfullicon,
                    CurrentImage= LauncherSettings.FolderFullIcon,
                    CallbackFunction=IconSelectionChangeCallBack,
                    StartLauncher=true
                },
            new () {
                    Id=BaseConstants.LockedFolderFullIconSettingsId,
                    HeaderTextResource=Resource.String.settingsPageIconSettingLockedFolderIconTitle,
                    DefaultIconResource=Resource.Drawable.userlockedfolderfullicon,
                    CurrentImage= LauncherSettings.LockedFolderFullIcon,
                    CallbackFunction=IconSelectionChangeCallBack,
                    StartLauncher=true
                }
        };
            foreach (var settingData in iconChangeSettingDataList)
            {
                // One picker per entry, appended in list order: start button, folder, then locked
                // folder.
                var iconChangeControl = new IconChangeSettingControl(MainActivity);
                iconChangeControl.Initialize(settingData);
                colorSettingsLayout.AddView(iconChangeControl);
            }
        }

        /// <summary>
        /// Sends each picked color to the setter for its control id. Unknown ids are ignored.
        /// </summary>
        private void ColorSelectionChangeCallBack(int controlId, string selectedColor)
        {
            switch (controlId)
            {
                case ThemeColorSettingsId:
                    // Choosing a theme color by hand turns off wallpaper theming. Because that
                    // switch's handler is attached, a change here also saves TakeWallpaperTheme as
                    // false.
                    takeThemeColorFromWallpaperSwitch.Checked = false;
                    // The theme color is saved together with the current UTC time.
                    LauncherSettings.SetThemeColorSetting(selectedColor, DateTime.UtcNow);
                    break;
                case TileColorSettingsId:
                    LauncherSettings.SetTilesColorSetting(selectedColor);
                    break;
                case BadgeColorSettingsId:
                    LauncherSettings.SetBadgeColorSetting(selectedColor);
                    break;
            }
        }

        /// <summary>
        /// Sends a picked bitmap to the matching LauncherSettings setter by BaseConstants id. Other
        /// ids do nothing.
        /// </summary>
        private void IconSelectionChangeCallBack(int controlId, Bitmap selectedBitmap)
        {
            switch (controlId)
            {
                case BaseConstants.WindowsStartButtonIconSettingsId:
                    LauncherSettings.SetWindowsStartButtonIcon(selectedBitmap);
                    break;
                case BaseConstants.FolderFullIconSettingsId:
                    LauncherSettings.SetFolderFullIcon(selectedBitmap);
                    break;
                case BaseConstants.LockedFolderFullIconSettingsId:
                    LauncherSettings.SetLockedFolderFullIcon(selectedBitmap);
                    break;
            }
        }

        /// <summary>
        /// On a real click the sender is forced checked, so the update helper reads the clicked
        /// button as selected. The last argument is true only when event args are present.
        /// </summary>
        private void OnWindowsStyleRadioButtonClicked(object? sender, EventArgs? e)
        {
            if (sender != null)
            {
                ((RadioButton)sender).Checked = true;
            }
            PersonalizePremiumSettings.LauncherThemeStyleUpdate(MainActivity, radioWin10ClssicStyle, radioWin10ModernStyle, radioWin11Style, e != null);
        }

        /// <summary>
        /// Same shape as OnWindowsStyleRadioButtonClicked, but for the dark, light and system
        /// color-scheme buttons.
        /// </summary>
        private void OnColorSchemeRadioButtonClicked(object? sender, EventArgs? e)
        {
            if (sender != null)
            {
                ((RadioButton)sender).Checked = true;
            }
            PersonalizePremiumSettings.LauncheColorSchemeUpdate(MainActivity, colorSchemeRadioDarkMode, colorSchemeRadioLightMode, colorSchemeRadioSystemMode, e != null);
        }

        /// <summary>
        /// Applies the Windows 11 visibility rule to the switch again. It then runs the switch
        /// handler with nulls so the tile picker's visibility is recomputed. That call also
        /// re-saves DoNotShowTilesInThemeColor from the switch's current state.
        /// </summary>
        private void LauncherSettings_LauncherStyleChanged(object? sender, EventArgs e)
        {
            showTilesInThemeColorSwitch.Visibility = LauncherSettings.IsWindows11Mode
                ? ViewStates.Gone
                : ViewStates.Visible;
            ShowTilesInThemeColorSwitch_CheckedChange(null, null);
        }

        private void SetTransparency(int transparencyPercentage)
        {
            // Fills the percentage into the localized format string, for example 40 replaces the
            // string's placeholder.
            transarencyScoreView.Text = string.Format(Context.GetString(Resource.String.settingsPageMainPersonalizeTaskBarTransparencyScoreText), transparencyPercentage);
        }

        /// <summary>
        /// The only subscription kept on LauncherSettings. Removing it stops LauncherSettings from
        /// calling into this view after it is disposed.
        /// </summary>
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                LauncherSettings.LauncherStyleChanged += LauncherSettings_LauncherStyleChanged;
            }
            else
            {
                LauncherSettings.LauncherStyleChanged -= LauncherSettings_LauncherStyleChanged;
            }
        }
        /// <summary>
        /// Closing the page disposes the whole view, which goes through Dispose(bool) below.
        /// </summary>
        public override void OnViewClosed()
        {
            Dispose();
        }

        /// <summary>
        /// Detaches every handler attached during initialization before disposing the controls that
        /// raise those events.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                transparencyBar.SetOnSeekBarChangeListener(null);
                showTilesInThemeColorSwitch.CheckedChange -= ShowTilesInThemeColorSwitch_CheckedChange;
                takeThemeColorFromWallpaperSwitch.CheckedChange -= TakeThemeColorFromWallpaperSwitch_CheckedChange;
                radioWin10ClssicStyle.RemoveButtonHandlers(OnWindowsStyleRadioButtonClicked);
                radioWin10ModernStyle.RemoveButtonHandlers(OnWindowsStyleRadioButtonClicked);
                radioWin11Style.RemoveButtonHandlers(OnWindowsStyleRadioButtonClicked);
                colorSchemeRadioDarkMode.RemoveButtonHandlers(OnColorSchemeRadioButtonClicked);
                colorSchemeRadioLightMode.RemoveButtonHandlers(OnColorSchemeRadioButtonClicked);
                colorSchemeRadioSystemMode.RemoveButtonHandlers(OnColorSchemeRadioButtonClicked);
                superDarkModeSwitch.CheckedChange -= SuperDarkModeSwitch_CheckedChange;
                RegisterOrUnRegisterEvents(false);

                // Two keyboard setting controls found in the inflated layout by id are disposed
                // directly.
                FindViewById<KeyboardSettingControl>(Resource.Id.settingsPagePasscodeSkipSetting).Dispose();
                FindViewById<KeyboardSettingControl>(Resource.Id.settingsPagePasscodeShowOptionSetting).Dispose();
                // Disposes and removes all the color and icon pickers in the shared container.
                colorSettingsLayout.DisposeAndRemoveChildren(false);
                showTilesInThemeColorSwitch?.Dispose();
                takeThemeColorFromWallpaperSwitch?.Dispose();
                superDarkModeSwitch?.Dispose();
                transparencyBar?.Dispose();
                Log.Debug(TAG, "Disposed");
            }
            // The base is called last, after this view's own handlers and children are released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs for both user drags and programmatic changes, since fromUser is not checked.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar? seekBar, int progress, bool fromUser)
        {
            // Saves the raw progress. The label then shows
            // LauncherSettings.TransparencyPercentage, so it reflects the value the setter
            // actually stored.
            LauncherSettings.SetTransparency(progress);
            SetTransparency(LauncherSettings.TransparencyPercentage);
        }

        /// <summary>
        /// Nothing is done at the start or end of a drag. Saving happens on every progress change.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar? seekBar)
        {
        }

        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar? seekBar)
        {
        }
    }
}
