/*
 * Holds layout sizes, counts, colors and flags that the constructor reads once from the app's
 * resources, so views can use plain properties instead of repeated resource lookups. Dimensions
 * from GetDimension are already in pixels for the current screen and are truncated to int. Text
 * and label sizes are divided back by the display density to give density-independent values.
 * Integer resources supply column counts, a device-size code and the right-to-left flag. All
 * properties are set in the constructor, except the calendar agenda bounds, which are constants.
 */
using System;
using Android.Content;
using Android.Views;
using Com.TalmeRex.Launcher.WinX;
using Com.TalmeRex.Launcher.WinX.Utility;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public class DeviceConstants
    {
        /// <summary>
        /// The margin properties through TinyMargin are pixel values read from the matching control
        /// margin dimensions.
        /// </summary>
        public int WideMargin { get; }

        public int ExtraWideMargin { get; }

        public int XXWideMargin { get; }

        public int ControlMargin { get; }

        public int MediumMargin { get; }

        public int TinyMargin { get; }

        public int AppViewLabelTopPadding { get; }

        /// <summary>
        /// Pixel distance read from the distanceThresholdForAppMotion dimension.
        /// </summary>
        public int DistanceThresholdForAppMotion { get; }

        public int TileControlTileWidth { get; }

        public int TileControlTileHeight { get; }

        /// <summary>
        /// The thumbnail and tile sizes are pixel values read from their dimension resources.
        /// </summary>
        public int ThumbnailPalatteSize { get; }

        public int ThumbnailImageWidth { get; }

        public int ThumbnailImageHeight { get; }

        /// <summary>
        /// The three column counts come from integer resources, so they are plain counts and are
        /// not scaled by density.
        /// </summary>
        public int PinnedAppsColumnsCountMax { get; }

        public int PinnedAppsColumnsCountMin { get; }

        public int PinnedAppsColumnsCountDefault { get; }

        /// <summary>
        /// Read as a plain integer from personalize_maxTransparencyPercentage and not scaled.
        /// </summary>
        public int MaxTransparencyPercentage { get; }

        /// <summary>
        /// Raw integer from the deviceSize resource. It is a code, not a pixel size, and is not
        /// scaled.
        /// </summary>
        public int DeviceSize { get; }

        /// <summary>
        /// Fixed at 2 by the constructor and not read from resources.
        /// </summary>
        public int ResizeStep { get; }

        /// <summary>
        /// True only when the isRtl integer resource is exactly 1. Any other value, including 0,
        /// means left to right.
        /// </summary>
        public bool IsRtl { get; }

        /// <summary>
        /// The text size properties from here to TinyTextSize hold density-independent units: the
        /// pixel dimension divided by Density and then truncated.
        /// </summary>
        public int CalendarDateLabelSize { get; }

        public int LargeTextSize { get; }

        public int MediumTextSize { get; private set; }

        public int TextSize { get; }

        public int XLTextSize { get; }

        public int SmallTextSize { get; }

        public int TinyTextSize { get; }

        /// <summary>
        /// Scale factor of the display, for example 1.0 at baseline density and 3.0 on a screen
        /// three times as dense. The text and label sizes are divided by it.
        /// </summary>
        public float Density { get; }

        public int PinnedAppSize { get; }

        public int IndexLetterHeight { get; }

        /// <summary>
        /// Derived from ButtonSize instead of being read from a resource.
        /// </summary>
        public int DefaultProfilePicSize { get; }

        /// <summary>
        /// AppSize, AppMinSize, AppMaxSize and AppDefaultSize are pixel values from the appControl
        /// dimensions.
        /// </summary>
        public int AppSize { get; }

        public int AppMinSize { get; }

        public int ButtonSize { get; }

        /// <summary>
        /// The task bar bounds are pixel values from task_bar_min_size and task_bar_max_size.
        /// </summary>
        public int TaskBarMinSize { get; }

        public int TaskBarMaxSize { get; }

        public int WindowThickness { get; }

        /// <summary>
        /// Read from the same startView_appListWidth dimension as StartViewDefaultWidth, so the two
        /// always hold the same value.
        /// </summary>
        public int StartViewAppListWidth { get; }

        public int AppMaxSize { get; }

        public int AppDefaultSize { get; }

        public int DefaultDesktopPadding { get; }

        public int StartViewDefaultHeight { get; }

        public int StartViewDefaultWidth { get; }

        public int StartViewWin11DefaultHeight { get; }

        public int StartViewWin11DefaultWidth { get; }

        /// <summary>
        /// Pixel distance from the minDistanceToTriggerMove dimension.
        /// </summary>
        public int MinDistanceToTriggerMove { get; }

        public int WideRadius { get; }

        public int NarrowRadius { get; }

        /// <summary>
        /// Fixed at 1 by the constructor and not read from resources.
        /// </summary>
        public int AppSizeIncrement { get; }

        public int DividerThickness { get; }

        /// <summary>
        /// The default and minimum sizes of the calendar, search, widget, contacts and notification
        /// views are pixel values from their dimension resources.
        /// </summary>
        public int DefaultCalendarHeight { get; }

        public int DefaultCalendarWidth { get; }

        public int DefaultSearchViewHeight { get; }

        public int DefaultSearchViewWidth { get; }

        public int DefaultWidgetViewHeight { get; }

        public int DefaultWidgetViewWidth { get; }

        public int DefaultContactsViewHeight { get; }

        public int DefaultContactsViewWidth { get; }

        public int MinContactsViewSize { get; }

        public int MinCalendarSize { get; }

        public int MinSearchViewSize { get; }

        public int DefaultNotificationHeight { get; }

        public int MinNotificationHeight { get; }

        public int SideMargin { get; }

        /// <summary>
        /// The app label sizes use the same density-independent units as the text sizes.
        /// </summary>
        public int AppLabelMinSize { get; }

        public int AppLabelMaxSize { get; }

        public int AppLabelDefaultSize { get; }

        /// <summary>
        /// The agenda size bounds and step are fixed numbers in the code, not resources, and are
        /// not scaled by density.
        /// </summary>
        public int CalendarAgendaViewMinSize => 200;

        public int CalendarAgendaViewMaxSize => 750;

        public int CalendarAgendaViewSizeIncrement => 10;

        /// <summary>
        /// The value -1 lies below CalendarAgendaViewMinSize, so it is not a size within the 200 to
        /// 750 range.
        /// </summary>
        public int DefaultCalendarAgendaViewSize => -1;

        /// <summary>
        /// Resolved through the activity's ConvertColorResourceToColor from the black color
        /// resource.
        /// </summary>
        public Android.Graphics.Color LauncherBlack { get; }

        public Android.Graphics.Color HyperLinkColor { get; }

        /// <summary>
        /// Three string resource ids. Entries 0 and 1 are the left and right arrow icons, swapped
        /// when IsRtl is true, and entry 2 is the up arrow.
        /// </summary>
        public int[] FolderNavigationButtonIcons { get; }

        /// <summary>
        /// Needs an activity whose Resources can resolve every id used here. If a resource id
        /// cannot be found, Android throws out of the constructor and no instance is created.
        /// </summary>
        public DeviceConstants(MainActivityBase context)
        {
            // Density is set first because every text and label size below divides by it. If it
            // were moved later, those divisions would use 0 and give infinity or NaN before the
            // int cast.
            this.Density = context.Resources.DisplayMetrics.Density;
            // The two step values are constants set here rather than read from resources.
            this.AppSizeIncrement = 1;
            this.ResizeStep = 2;

            // GetDimension returns pixels as a float, and the int cast truncates toward zero. For
            // example, 10.8 px becomes 10.
            this.PinnedAppSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.pinnedApp_size);
            this.IndexLetterHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.index_letter_height);
            this.AppSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.appControl_appSize);
            this.AppMinSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.appControl_minSize);
            this.AppMaxSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.appControl_maxSize);
            this.AppDefaultSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.appControl_defaultSize);
            this.DefaultDesktopPadding = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.defaultDesktopPadding);
            this.StartViewDefaultHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.startView_appListHeight);
            this.StartViewDefaultWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.startView_appListWidth);
            this.StartViewWin11DefaultHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.startViewWin11_appListHeight);
            this.StartViewWin11DefaultWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.startViewWin11_appListWidth);
            this.MinDistanceToTriggerMove = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.minDistanceToTriggerMove);
            this.WideRadius = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.modern_wideRadius);
            this.NarrowRadius = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.modern_narrowRadius);
            this.ButtonSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.button_size);
            // Integer arithmetic multiplies before dividing. For example, a ButtonSize of 45 gives
            // 135 / 2 = 67.
            this.DefaultProfilePicSize = this.ButtonSize * 3 / 2;
            this.TaskBarMinSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.task_bar_min_size);
            this.TaskBarMaxSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.task_bar_max_size);
            this.WindowThickness = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.window_thickness);
            this.StartViewAppListWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.startView_appListWidth);
            this.DividerThickness = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.divider_thickness);
            this.DefaultCalendarHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.timePageView_defaultCalendarHeight);
            this.DefaultCalendarWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.timePageView_defaultCalendarWidth);
            this.DefaultSearchViewHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.searchPageView_defaultHeight);
            this.DefaultSearchViewWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.searchPageView_defaultWidth);
            this.DefaultWidgetViewHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.widgetPickerView_defaultHeight);
            this.DefaultWidgetViewWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.widgetPickerView_defaultWidth);
            this.DefaultContactsViewHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.contactsView_defaultHeight);
            this.DefaultContactsViewWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.contactsView_defaultWidth);
            this.MinContactsViewSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.contactsView_minSize);
            this.MinCalendarSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.timePageView_minCalendarSize);
            this.MinSearchViewSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.searchPageView_minSize);
            this.DefaultNotificationHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.quickActionView_defaultNotificationHeight);
            this.MinNotificationHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.quickActionView_minNotificationHeight);
            this.SideMargin = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.side_margin);
            this.TinyMargin = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_tinyMargin);
            this.ControlMargin = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_margin);
            this.MediumMargin = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_mediumMargin);
            this.WideMargin = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_wideMargin);
            this.ExtraWideMargin = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_extraWideMargin);
            this.XXWideMargin = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_xxWideMargin);
            this.AppViewLabelTopPadding = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.AppViewLabelTopPadding);
            this.DistanceThresholdForAppMotion = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.distanceThresholdForAppMotion);

            this.TileControlTileWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.tileControl_tileWidth);
            this.TileControlTileHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.tileControl_tileHeight);
            this.ThumbnailPalatteSize = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.thumbnailControl_palatteSize);
            this.ThumbnailImageWidth = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.thumbnailControl_ImageViewWidth);
            this.ThumbnailImageHeight = (int)context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.thumbnailControl_ImageViewHeight);

            // GetInteger returns the resource value unchanged, with no density scaling.
            this.PinnedAppsColumnsCountMax = context.Resources.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Integer.personalize_pinnedAppsColumnsCountMax);
            this.PinnedAppsColumnsCountMin = context.Resources.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Integer.personalize_pinnedAppsColumnsCountMin);
            this.PinnedAppsColumnsCountDefault = context.Resources.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Integer.personalize_pinnedAppsColumnsCountDefault);
            this.MaxTransparencyPercentage = context.Resources.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Integer.personalize_maxTransparencyPercentage);

            this.DeviceSize = context.Resources.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Integer.deviceSize);
            // IsRtl must be set before FolderNavigationButtonIcons is built, because that array
            // chooses its arrow order from it.
            this.IsRtl = context.Resources.GetInteger(_Microsoft.Android.Resource.Designer.Resource.Integer.isRtl) == 1;

            // Example: a 42 px dimension at Density 3.0 gives 42 / 3.0 = 14. A 20 px dimension at
            // 1.5 gives 13.33, which truncates to 13.
            this.CalendarDateLabelSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.calendar_dateLabelSize) / this.Density);
            this.LargeTextSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_largeTextSize) / this.Density);
            this.MediumTextSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_mediumTextSize) / this.Density);
            this.TextSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_textSize) / this.Density);

            this.SmallTextSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_smallTextSize) / this.Density);
            this.TextSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_textSize) / this.Density);
            this.XLTextSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_extraLargeTextSize) / this.Density);
            this.TinyTextSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.control_tinyTextSize) / this.Density);

            this.AppLabelMinSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.appControl_minAppLabelSize) / this.Density);
            this.AppLabelMaxSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.appControl_maxAppLabelSize) / this.Density);
            this.AppLabelDefaultSize = (int)(context.Resources.GetDimension(_Microsoft.Android.Resource.Designer.Resource.Dimension.appControl_defaultLabelSize) / this.Density);

            
            // The colors are resolved through the activity, which converts the resource id into an
            // Android Color value.
            this.LauncherBlack = context.ConvertColorResourceToColor(_Microsoft.Android.Resource.Designer.Resource.Color.black);
            this.HyperLinkColor = context.ConvertColorResourceToColor(_Microsoft.Android.Resource.Designer.Resource.Color.hyperLinkColor);

            // In a right-to-left layout, entry 0 becomes the right arrow and entry 1 the left
            // arrow, so each entry points the same visual way for the reading direction.
            this.FolderNavigationButtonIcons = new int[3]
            {
                this.IsRtl ? _Microsoft.Android.Resource.Designer.Resource.String.icon_rightArrow : _Microsoft.Android.Resource.Designer.Resource.String.icon_leftArrow,
                this.IsRtl ? _Microsoft.Android.Resource.Designer.Resource.String.icon_leftArrow : _Microsoft.Android.Resource.Designer.Resource.String.icon_rightArrow,
                _Microsoft.Android.Resource.Designer.Resource.String.icon_upArrow
            };
        }
    }
}
