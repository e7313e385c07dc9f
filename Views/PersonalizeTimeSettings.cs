/*
 * Builds a settings panel for the launcher's calendar and time options and keeps each control in
 * step with the stored LauncherSettings values. DrawViews inflates the layout into this view, and
 * InitializeView then finds the controls by id, so it needs that layout in place first. Each
 * switch is loaded from a setting and writes changes back through a matching Update method. The
 * agenda size buttons step a stored size between device bounds and refresh their own enabled state
 * after every change. The list of device calendars is filled once from the Android calendar
 * provider, and OnViewClosed disposes the panel and detaches every handler.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeTimeSettings : PersonalizeSettingsBase
    {
        /// <summary>
        /// Log tag shared by every log call in this class; it is the class name with a fixed
        /// prefix.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeTimeSettings).Name;

        #region Constructors

        public PersonalizeTimeSettings (Context context) : base(context)
        {
        }

        public PersonalizeTimeSettings (Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PersonalizeTimeSettings (Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Constructor that Xamarin.Android uses when it wraps an existing Java object instead of
        /// creating a new view.
        /// </summary>
        protected PersonalizeTimeSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// The base drawing runs first, then this panel's own layout is added on top of whatever
        /// the base set up.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            //Inflate our UI from its XML layout description.
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as the root attaches the inflated children to the panel, which is why
            // FindViewById in InitializeView can find them.
            inflater.Inflate(Resource.Layout.personalize_time_layout, this);

            //For controlling the layout size of the root layout
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Each switch is given its value from settings before its CheckedChange handler is
        /// attached, so loading the initial state cannot write back to settings.
        /// </summary>
        protected override void InitializeView()
        {
            Android.Util.Log.Info(TAG, "Inside InitializeView");
            this.displayDaysInYearViewSwitch = FindViewById<IconizedSwitch>(Resource.Id.displayDaysInYearViewSwitch);
            // The stored flag is negative (DoNot...), so the switch shows its inverse and the
            // handler negates it again on save; checked means the days are displayed.
            this.displayDaysInYearViewSwitch.Checked = !this.LauncherSettings.DoNotDisplayDaysInYearView;
            this.displayDaysInYearViewSwitch.CheckedChange += DisplayDaysInYearViewSwitch_CheckedChange;

            this.highlightWeekendColumnsSwitch = FindViewById<IconizedSwitch>(Resource.Id.highlightWeekendColumnsSwitch);
            // Same inversion as the days switch: checked means weekend columns are highlighted.
            this.highlightWeekendColumnsSwitch.Checked = !this.LauncherSettings.DoNotHighlightWeekendColumns;
            this.highlightWeekendColumnsSwitch.CheckedChange += HighlightWeekendColumnsSwitch_CheckedChange;

            this.showEventOriginalColorSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.showEventOriginalColorSwitch);
            this.showEventOriginalColorSwitch.Checked = this.LauncherSettings.InheritEventColors;
            this.showEventOriginalColorSwitch.CheckedChange += ShowEventOriginalColorSwitch_CheckedChange;

            this.showAgendaViewSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.showAgendaViewSwitch);        
            this.showAgendaViewSwitch.Checked = this.LauncherSettings.ShowEventsAsAgenda;
            this.showAgendaViewSwitch.CheckedChange += ShowAgendaViewSwitch_CheckedChange;

            // The agenda size controls are found here, after the agenda switch, because their
            // visibility depends on the ShowEventsAsAgenda setting that the switch reflects.
            InitializeAgendaViewSizeSettings();

            this.makeMondayStartOfTheWeekSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.makeMondayStartOfTheWeekSwitch);
            this.makeMondayStartOfTheWeekSwitch.Checked = this.LauncherSettings.MondayAsFirstCalendarDay;
            this.makeMondayStartOfTheWeekSwitch.CheckedChange += MakeMondayStartOfTheWeekSwitch_CheckedChange;

            this.resetCalendarViewOnCloseSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.resetCalendarViewOnCloseSwitch);
            this.resetCalendarViewOnCloseSwitch.Checked = this.LauncherSettings.ResetCalendarViewOnClose;
            this.resetCalendarViewOnCloseSwitch.CheckedChange += ResetCalendarViewOnCloseSwitch_CheckedChange;

            this.timeSettingsButton = FindViewById<IconizedButton>(Resource.Id.timeSettingsButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.timeSettingsButton, OnTimeSettingsButtonClickedAsync);

            this.resizeCalendarButton = FindViewById<IconizedButton>(Resource.Id.resizeCalendarButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.resizeCalendarButton, ResizeCalendarButton_Click);

            this.registeredCalendarExandableControl = FindViewById<ExpandableControl>(Resource.Id.registeredCalendarExandableControl);
            this.registeredCalendarLayout = FindViewById<LinearLayout>(Resource.Id.registeredCalendarLayout);
            this.showEventsInCalendarSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.showEventsInCalendarSwitch);
            this.showEventsInCalendarSwitch.Checked = this.LauncherSettings.ShowEventsInCalendar;
            // Runs before the handler below is attached and after the original-colour and agenda
            // switches are found, because it sets their visibility and may fill the calendar list.
            UpdateRegisteredCalendarSectionVisibility();
            this.showEventsInCalendarSwitch.CheckedChange += ShowEventsInCalendarSwitch_CheckedChange;
            this.swipeVerticallyToChangeMonthSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.swipeVerticallyToChangeMonthSwitch);
            this.swipeVerticallyToChangeMonthSwitch.Checked = this.LauncherSettings.SwipeVerticallyToChangeMonth;
            this.swipeVerticallyToChangeMonthSwitch.CheckedChange += SwipeVerticallyToChangeMonthSwitch_CheckedChange;
            // Subscribes to theme colour changes so the calendar header can be repainted; Dispose
            // removes this subscription through the same method.
            RegisterOrUnRegisterEvents(true);
        }

        /// <summary>
        /// Finds the agenda size controls and sets their state from settings before the click
        /// handlers are attached.
        /// </summary>
        private void InitializeAgendaViewSizeSettings()
        {
            this.agendaViewSizeSettingsContainer = this.FindViewById<LinearLayout>(Resource.Id.agendaViewSizeSettingsContainer);
            this.agendaViewIncreaseSizeButton = this.FindViewById<IconizedButton>(Resource.Id.agendaViewIncreaseSizeButton);
            this.agendaViewDecreaseSizeButton = this.FindViewById<IconizedButton>(Resource.Id.agendaViewDecreaseSizeButton);
            this.agendaViewSizeResetButton = this.FindViewById<IconizedButton>(Resource.Id.agendaViewSizeResetButton);
            this.agendaViewSizeTextView = this.FindViewById<TextView>(Resource.Id.agendaViewSizeTextView);
            UpdateAgendaViewSizeButtonsVisibility();
            BaseUtilities.ConfigureAsyncButtonHandlers(this.agendaViewIncreaseSizeButton, AgendaViewIncreaseSizeButton_Click);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.agendaViewDecreaseSizeButton, AgendaViewDecreaseSizeButton_Click);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.agendaViewSizeResetButton, AgendaViewSizeResetButton_Click);
        }

        /// <summary>
        /// Shows or hides the agenda size row and text from ShowEventsAsAgenda; when the row is
        /// shown, it also writes the size label and enables or disables each button. The flag is
        /// read from this.LauncherSettings, while the size is read from
        /// MainActivity.LauncherSettings.
        /// </summary>
        private void UpdateAgendaViewSizeButtonsVisibility()
        {
            this.agendaViewSizeSettingsContainer.Visibility = this.LauncherSettings.ShowEventsAsAgenda ? ViewStates.Visible : ViewStates.Gone;
            this.agendaViewSizeTextView.Visibility = this.LauncherSettings.ShowEventsAsAgenda ? ViewStates.Visible : ViewStates.Gone;
            if (this.LauncherSettings.ShowEventsAsAgenda)
            {
                var calendarAgendaViewSize = this.MainActivity.LauncherSettings.CalendarAgendaViewSize;
                this.agendaViewSizeTextView.Text = string.Format(this.Context.GetString(Resource.String.personalize_calendar_agendaView_sizeFormat), calendarAgendaViewSize);
                // Each size button stays enabled while the size equals the default, even if the
                // default lies outside the min and max, because the next press moves it to a
                // bound (decrease to the minimum, increase to the maximum) instead of stepping.
                this.agendaViewDecreaseSizeButton.Enabled = calendarAgendaViewSize == this.MainActivity.DeviceConstants.DefaultCalendarAgendaViewSize || calendarAgendaViewSize > this.MainActivity.DeviceConstants.CalendarAgendaViewMinSize;
                this.agendaViewIncreaseSizeButton.Enabled = calendarAgendaViewSize == this.MainActivity.DeviceConstants.DefaultCalendarAgendaViewSize || calendarAgendaViewSize < this.MainActivity.DeviceConstants.CalendarAgendaViewMaxSize;
                // Reset is only useful away from the default, so it is disabled when the size
                // already equals the default.
                this.agendaViewSizeResetButton.Enabled = calendarAgendaViewSize != this.MainActivity.DeviceConstants.DefaultCalendarAgendaViewSize;
            }
        }

        /// <summary>
        /// Example with min 10, max 20, step 2 and a default that is none of these: the first press
        /// from the default sets 10, and the button then disables because 10 is neither the default
        /// nor above the minimum. From 14, a press gives 12.
        /// </summary>
        private void AgendaViewDecreaseSizeButton_Click(object sender, EventArgs e)
        {
            var calendarAgendaViewSize = this.MainActivity.LauncherSettings.CalendarAgendaViewSize;
            // No clamp is applied here; the minimum is kept only because the refresh below
            // disables this button once the size reaches it.
            calendarAgendaViewSize = calendarAgendaViewSize == this.MainActivity.DeviceConstants.DefaultCalendarAgendaViewSize ? this.MainActivity.DeviceConstants.CalendarAgendaViewMinSize : calendarAgendaViewSize - this.MainActivity.DeviceConstants.CalendarAgendaViewSizeIncrement;
            this.MainActivity.LauncherSettings.SetCalendarAgendaViewSize(calendarAgendaViewSize);
            UpdateAgendaViewSizeButtonsVisibility();
        }

        /// <summary>
        /// With the same example bounds, the first press from the default sets 20 and the button
        /// disables; from 14, a press gives 16. The maximum is kept only by that disabling.
        /// </summary>
        private void AgendaViewIncreaseSizeButton_Click(object sender, EventArgs e)
        {
            var calendarAgendaViewSize = this.MainActivity.LauncherSettings.CalendarAgendaViewSize;
            // Leaving the default jumps to the maximum size, so the first press never makes the
            // agenda smaller; from a set size each press adds one increment.
            calendarAgendaViewSize = calendarAgendaViewSize == this.MainActivity.DeviceConstants.DefaultCalendarAgendaViewSize ? this.MainActivity.DeviceConstants.CalendarAgendaViewMaxSize : calendarAgendaViewSize + this.MainActivity.DeviceConstants.CalendarAgendaViewSizeIncrement;
            this.MainActivity.LauncherSettings.SetCalendarAgendaViewSize(calendarAgendaViewSize);
            UpdateAgendaViewSizeButtonsVisibility();
        }

        /// <summary>
        /// Writing the default disables the reset button after the refresh and enables both step
        /// buttons, since each is enabled whenever the size equals the default.
        /// </summary>
        private void AgendaViewSizeResetButton_Click(object sender, EventArgs e)
        {
            var calendarAgendaViewSize = this.MainActivity.DeviceConstants.DefaultCalendarAgendaViewSize;            
            this.MainActivity.LauncherSettings.SetCalendarAgendaViewSize(calendarAgendaViewSize);
            UpdateAgendaViewSizeButtonsVisibility();
        }


        /// <summary>
        /// Gets the calendar dialog view through UpdateDynamicViewsVisibility, passing true. The
        /// view is cast directly, so it must be a TimeViewLayout, and the resize action is then
        /// started as if its own resize button were pressed.
        /// </summary>
        private void ResizeCalendarButton_Click(object sender, EventArgs e)
        {
            View view = BaseUtilities.UpdateDynamicViewsVisibility(this.MainActivity, Resource.Id.CalendarDialog, out _, true);            
            TimeViewLayout timeViewLayout = (TimeViewLayout)view;
            timeViewLayout.OnButtonClicked(TimeViewLayout.ResizeButtonId);
        }

        private void SwipeVerticallyToChangeMonthSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Reads the switch's Checked property rather than the event args; both hold the new
            // state here.
            this.LauncherSettings.UpdateSwipeVerticallyToChangeMonthSetting(this.swipeVerticallyToChangeMonthSwitch.Checked);            
        }

        /// <summary>
        /// The setting change is handed to PersonalizePremiumSettings. The refresh afterwards reads
        /// LauncherSettings.ShowEventsInCalendar, so the section follows the stored value, not the
        /// switch directly.
        /// </summary>
        private void ShowEventsInCalendarSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            PersonalizePremiumSettings.ShowEventsInCalendarUpdate(this.MainActivity, this.showEventsInCalendarSwitch);
            UpdateRegisteredCalendarSectionVisibility();
        }

        private void MakeMondayStartOfTheWeekSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            this.LauncherSettings.UpdateMondayAsFirstCalendarDaySetting(this.makeMondayStartOfTheWeekSwitch.Checked);
        }

        private void ShowAgendaViewSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The refresh after the update reads the new ShowEventsAsAgenda value, so the size row
            // appears or hides with the switch.
            this.LauncherSettings.UpdateShowEventsAsAgendaSetting(this.showAgendaViewSwitch.Checked);
            UpdateAgendaViewSizeButtonsVisibility();
        }

        private void ResetCalendarViewOnCloseSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            this.LauncherSettings.UpdateResetCalendarViewOnCloseSetting(this.resetCalendarViewOnCloseSwitch.Checked);
        }

        private void ShowEventOriginalColorSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            this.LauncherSettings.UpdateInheritEventColorsSetting(this.showEventOriginalColorSwitch.Checked);
        }

        private void HighlightWeekendColumnsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Negated because the stored setting is the "do not highlight" form of what the switch
            // shows.
            this.LauncherSettings.UpdateDoNotHighlightWeekendColumnsSetting(!this.highlightWeekendColumnsSwitch.Checked);
        }

        private void DisplayDaysInYearViewSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Negated for the same reason as the weekend switch: checked means display, and the
            // stored flag means do not display.
            this.LauncherSettings.UpdateDoNotDisplayDaysInYearViewSetting(!this.displayDaysInYearViewSwitch.Checked);
        }

        /// <summary>
        /// The calendar list, the original-colour switch and the agenda switch share one
        /// visibility, keyed on ShowEventsInCalendar. The agenda size row is handled separately by
        /// UpdateAgendaViewSizeButtonsVisibility. Each call also tries to fill the calendar list,
        /// which only happens once.
        /// </summary>
        private void UpdateRegisteredCalendarSectionVisibility()
        {
            this.registeredCalendarExandableControl.Visibility = this.LauncherSettings.ShowEventsInCalendar ? ViewStates.Visible : ViewStates.Gone;
            this.showEventOriginalColorSwitch.Visibility = this.registeredCalendarExandableControl.Visibility;
            this.showAgendaViewSwitch.Visibility = this.registeredCalendarExandableControl.Visibility;
            InitializeRegisteredCalendars();
        }

        private void InitializeRegisteredCalendars()
        {
            // Any exception while filling the list is swallowed; calenderListPopulated is then
            // left false, so a later call tries again.
            try
            {
                // Continues only when the list is still empty, events are shown and the permission
                // check returns true. Because && short-circuits, the permission check is made only
                // when the first two conditions hold. A false permission result leaves the flag
                // unset, so turning events on again retries.
                if (!(this.calenderListPopulated == false && this.LauncherSettings.ShowEventsInCalendar == true && this.MainActivity.PermissionsManager.CheckWriteCalendarPermission(PermissionsManager.WriteCalendarPermissionRequestIdFromTimeSettings)))
                {
                    return;
                }
                // The header and select-all controls are looked up only here, so they stay null
                // until the list has been filled; the null-conditional calls elsewhere depend on
                // that.
                this.registeredCalendarSelectMessageView = FindViewById<TextView>(Resource.Id.registeredCalendarSelectMessageView);
                this.registeredCalendarsHeaderLayout = FindViewById<LinearLayout>(Resource.Id.registeredCalendarsHeaderLayout);
                this.unSelectAllCalendarsButton = FindViewById<CustomFontTextView>(Resource.Id.unSelectAllCalendarsButton);
                this.selectAllCalendarsButton = FindViewById<CustomFontTextView>(Resource.Id.selectAllCalendarsButton);
                BaseUtilities.ConfigureAsyncButtonHandlers(this.unSelectAllCalendarsButton, OnUnselectAllCalendarsButtonClicked);
                BaseUtilities.ConfigureAsyncButtonHandlers(this.selectAllCalendarsButton, OnSelectAllCalendarsButtonClicked);
                var uri = CalendarContract.Calendars.ContentUri;
                // The order of these columns fixes the indexes 0 to 3 that the cursor reads below:
                // id, display name, account name and account type.
                string[] projection = new string[] {
            CalendarContract.Calendars.InterfaceConsts.Id,
            CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
            CalendarContract.Calendars.InterfaceConsts.AccountName,
            CalendarContract.Calendars.InterfaceConsts.AccountType

        };        
                var calenderFound = false;
                // A null selection returns every calendar, sorted by account name. The using block
                // closes the cursor, and a null cursor skips the loop, which leads to the
                // not-found message.
                using (var cursor = this.MainActivity.ContentResolver.Query(uri, projection, null, null, CalendarContract.Calendars.InterfaceConsts.AccountName))
                {
                    while (cursor != null && cursor.MoveToNext())
                    {
                        var calendarItemView = new RegisteredCalendarItem(this.MainActivity);
                        var calendarId = cursor.GetLong(0);
                        var displayName = cursor.GetString(1);
                        var accountName = cursor.GetString(2);
                        var accountType = cursor.GetString(3);
                        // Whether a calendar starts selected comes from settings, keyed by its
                        // numeric calendar id.
                        var selected = this.MainActivity.LauncherSettings.IsCalendarSelected(calendarId);
                        calendarItemView.Initialize(calendarId, displayName, accountName, accountType, selected);
                        // The handler is attached only after Initialize, so it cannot run for the
                        // initial selected state.
                        calendarItemView.CheckedChange += CalendarItemView_CheckedChange;
                        this.registeredCalendarLayout.AddView(calendarItemView);
                        calenderFound = true;
                    }
                }
                ChangeBackgroundColorForHeaderRows();
                // With no rows, or a null cursor, the not-found text is shown instead of the
                // selection prompt.
                var messageResource = calenderFound ? Resource.String.personalize_registeredCalendars_selectMessage : Resource.String.personalize_registeredCalendars_notFoundMessage;
                this.registeredCalendarSelectMessageView.Text = this.MainActivity.GetString(messageResource);
                // Set only after the items and message are in place; from then on, later
                // visibility refreshes do not query the provider again or add duplicate rows.
                this.calenderListPopulated = true;
            }
            catch { }
        }

        /// <summary>
        /// The press effect is awaited before the selection changes, so the visual feedback plays
        /// first.
        /// </summary>
        private async void OnUnselectAllCalendarsButtonClicked(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            SelectOrUnselectAllCalendarItems(false);
        }

        private async void OnSelectAllCalendarsButtonClicked(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            SelectOrUnselectAllCalendarItems(true);
        }

        /// <summary>
        /// No setting is written here directly; the stored selection changes only if setting
        /// IsChecked raises the item's CheckedChange, which calls UpdateSelectedCalendars. The cast
        /// expects every child of the layout to be a RegisteredCalendarItem, as added when the list
        /// is filled.
        /// </summary>
        private void SelectOrUnselectAllCalendarItems(bool select)
        {
            if (this.registeredCalendarLayout != null)
            {
                var calenderItemCount = this.registeredCalendarLayout.ChildCount;
                for (var cntr = 0; cntr < calenderItemCount; cntr++)
                {
                    var view = (RegisteredCalendarItem)this.registeredCalendarLayout.GetChildAt(cntr);
                    view.IsChecked = select;
                }
            }
        }

        /// <summary>
        /// Saves one calendar's selection by its id. The null check only skips a null sender, since
        /// a sender of the wrong type would already fail the direct cast.
        /// </summary>
        private void CalendarItemView_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            RegisteredCalendarItem calendarItemView = (RegisteredCalendarItem)sender;
            if (calendarItemView != null)
            {
                this.MainActivity.LauncherSettings.UpdateSelectedCalendars(calendarItemView.CalendarId, calendarItemView.IsChecked);
            }
        }

        /// <summary>
        /// Repaints the calendar header whenever LauncherSettings reports a theme colour change.
        /// </summary>
        private void LauncherSettings_ThemeColorChanged(object sender, EventArgs e)
        {
            ChangeBackgroundColorForHeaderRows();
        }

        private void ChangeBackgroundColorForHeaderRows()
        {
            // The null-conditional call covers the case where the list was never filled and the
            // header was never looked up.
            this.registeredCalendarsHeaderLayout?.SetBackgroundColor(ThemeUtilities.WindowColorGradient2);
        }

        /// <summary>
        /// After the press effect, asks MainActivity to open the system date settings screen with
        /// request code 0. The string resource passed is the message for devices that cannot open
        /// it, and this.Context must be a MainActivity for the cast to succeed.
        /// </summary>
        private async void OnTimeSettingsButtonClickedAsync(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            ((MainActivity)this.Context).TryStartActivityForResult(new Intent(Android.Provider.Settings.ActionDateSettings), 0, Resource.String.device_notSupportedDateSettings, "OnDateSettingsButtonClicked", true);
        }

        /// <summary>
        /// Keeps subscribing and unsubscribing to the theme event in one place so the two stay
        /// matched.
        /// </summary>
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                this.MainActivity.LauncherSettings.ThemeColorChanged += LauncherSettings_ThemeColorChanged;
            }
            else
            {
                this.MainActivity.LauncherSettings.ThemeColorChanged -= LauncherSettings_ThemeColorChanged;
            }
        }

        /// <summary>
        /// Closing the panel disposes it, so a closed panel is not reused.
        /// </summary>
        public override void OnViewClosed()
        {
            Dispose();
        }

        /// <summary>
        /// Returns early when isDisposed is already set. Event handlers are detached before any
        /// view is disposed, and base.Dispose runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            if (disposing)
            {
                Android.Util.Log.Debug(TAG, "Disposing");
                BaseUtilities.RemoveButtonHandlers(timeSettingsButton, OnTimeSettingsButtonClickedAsync);
                displayDaysInYearViewSwitch.CheckedChange -= DisplayDaysInYearViewSwitch_CheckedChange;
                highlightWeekendColumnsSwitch.CheckedChange -= HighlightWeekendColumnsSwitch_CheckedChange;
                showEventOriginalColorSwitch.CheckedChange -= ShowEventOriginalColorSwitch_CheckedChange;
                showAgendaViewSwitch.CheckedChange -= ShowAgendaViewSwitch_CheckedChange;
                makeMondayStartOfTheWeekSwitch.CheckedChange -= MakeMondayStartOfTheWeekSwitch_CheckedChange;
                resetCalendarViewOnCloseSwitch.CheckedChange -= ResetCalendarViewOnCloseSwitch_CheckedChange;
                BaseUtilities.RemoveButtonHandlers(this.resizeCalendarButton, ResizeCalendarButton_Click);
                showEventsInCalendarSwitch.CheckedChange -= ShowEventsInCalendarSwitch_CheckedChange;
                swipeVerticallyToChangeMonthSwitch.CheckedChange -= SwipeVerticallyToChangeMonthSwitch_CheckedChange;
                BaseUtilities.RemoveButtonHandlers(this.agendaViewIncreaseSizeButton, AgendaViewIncreaseSizeButton_Click);
                BaseUtilities.RemoveButtonHandlers(this.agendaViewDecreaseSizeButton, AgendaViewDecreaseSizeButton_Click);
                BaseUtilities.RemoveButtonHandlers(this.agendaViewSizeResetButton, AgendaViewSizeResetButton_Click);
                // Detaches from LauncherSettings' theme event so that event no longer holds a
                // reference to this panel.
                RegisterOrUnRegisterEvents(false);
                this.agendaViewIncreaseSizeButton?.Dispose();
                this.agendaViewDecreaseSizeButton?.Dispose();
                this.agendaViewSizeResetButton?.Dispose();
                this.timeSettingsButton?.Dispose();
                this.resizeCalendarButton?.Dispose();
                this.showEventsInCalendarSwitch?.Dispose();
                this.showEventOriginalColorSwitch?.Dispose();
                this.showAgendaViewSwitch?.Dispose();
                this.displayDaysInYearViewSwitch?.Dispose();
                this.registeredCalendarExandableControl?.Dispose();
                this.swipeVerticallyToChangeMonthSwitch?.Dispose();
                this.highlightWeekendColumnsSwitch?.Dispose();
                this.makeMondayStartOfTheWeekSwitch?.Dispose();
                this.resetCalendarViewOnCloseSwitch?.Dispose();                
                // Runs before the select-all buttons are disposed, because it first removes their
                // click handlers and then disposes each calendar row.
                DisposeCalendarItems();
                this.unSelectAllCalendarsButton?.Dispose();
                this.selectAllCalendarsButton?.Dispose();
                Android.Util.Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes the select-all handlers and the CheckedChange handler from each calendar row,
        /// then disposes that row. The child count is read once before the loop, and the loop
        /// covers nothing if the list was never filled.
        /// </summary>
        private void DisposeCalendarItems()
        {
            BaseUtilities.RemoveButtonHandlers(this.unSelectAllCalendarsButton, OnUnselectAllCalendarsButtonClicked);
            BaseUtilities.RemoveButtonHandlers(this.selectAllCalendarsButton, OnSelectAllCalendarsButtonClicked);
            if (this.registeredCalendarLayout != null)
            {
                var calenderItemCount = this.registeredCalendarLayout.ChildCount;
                for (var cntr = 0; cntr < calenderItemCount; cntr++)
                {
                    RegisteredCalendarItem view = (RegisteredCalendarItem)this.registeredCalendarLayout.GetChildAt(cntr);
                    view.CheckedChange -= CalendarItemView_CheckedChange;
                    view.Dispose();
                }
            }
        }


        #endregion

        #region Views

        private ExpandableControl registeredCalendarExandableControl;
        private LinearLayout registeredCalendarLayout;
        private IconizedSwitch showEventsInCalendarSwitch;
        /// <summary>
        /// Set once the calendar list has been filled, so the provider is queried and rows are
        /// added only one time per panel.
        /// </summary>
        private bool calenderListPopulated = false;
        private IconizedSwitch showEventOriginalColorSwitch;
        private IconizedSwitch showAgendaViewSwitch;
        private IconizedButton timeSettingsButton;
        private IconizedSwitch displayDaysInYearViewSwitch;
        private IconizedSwitch swipeVerticallyToChangeMonthSwitch;
        private IconizedSwitch highlightWeekendColumnsSwitch;
        private IconizedSwitch makeMondayStartOfTheWeekSwitch;
        private IconizedSwitch resetCalendarViewOnCloseSwitch;        
        private IconizedButton resizeCalendarButton;
        private TextView registeredCalendarSelectMessageView;
        private LinearLayout registeredCalendarsHeaderLayout;
        private CustomFontTextView unSelectAllCalendarsButton;
        private CustomFontTextView selectAllCalendarsButton;
        private IconizedButton agendaViewDecreaseSizeButton;
        private LinearLayout agendaViewSizeSettingsContainer;
        private IconizedButton agendaViewIncreaseSizeButton;
        private IconizedButton agendaViewSizeResetButton;
        private TextView agendaViewSizeTextView;

        #endregion
    }
}
