/*
 * Runs a launcher panel that shows a live clock, today's date and an embedded SfCalendar month
 * view that can list the device's calendar events inline. InitializePublic finds the child views,
 * stores an integer ID in each button's Tag, and sends their clicks through one switch in
 * OnButtonClicked(int). It then subscribes to two settings events and calls both handlers once to
 * build the calendar. OnCalendarSettingsChanged rebuilds the calendar on the UI thread, colours it
 * and triggers event loading; loading queries the calendar provider on a BackgroundWorker and
 * hands the result back on the UI thread. The recurring base work refreshes the clock, and the
 * IResizableControl arrow methods resize the calendar and save the new size in the launcher
 * settings.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.Syncfusion.Calendar;
using Com.Syncfusion.Calendar.Enums;
using Java.Util;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// The clock, date and calendar panel. The resize dialog drives its size through the
    /// IResizableControl members, and the calendar's inline events come from the system calendar
    /// provider.
    /// </summary>
    public class TimeViewLayout: DynamicViewLayoutBase, IResizableControl
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(TimeViewLayout).Name;
        private SfCalendar sfCalendar;
        /// <summary>
        /// Fallback colour for inline events: the theme colour at weight 80. It is recomputed on
        /// every theme or colour update and used whenever an event brings no colour of its own or
        /// inheriting event colours is off.
        /// </summary>
        private Color defaultEventColor;
        /// <summary>
        /// Amount added to or taken from the saved calendar width or height on each arrow press.
        /// </summary>
        private int sizeChangeStep;
        /// <summary>
        /// Lower bound for both calendar width and height during arrow resizing. Reset-to-default
        /// does not apply it.
        /// </summary>
        private int minCalendarSize;
        private LinearLayout sfCalendarLayout;
        /// <summary>
        /// First day, at local midnight, of the month whose events were last requested.
        /// DateTime.MinValue means none, so the next population is never skipped. Background
        /// results are only applied while this still equals the month they were loaded for.
        /// </summary>
        private DateTime currentMonthWithEventsPopulated;
        private TextView timeTextView;
        private TextView dateView;
        private CustomFontTextView dateSettingsButton;
        private CustomFontTextView addEventButton;
        private CustomFontTextView resizeButton;
        private IconizedButton todayButton;
        private ResizeControl resizeControl;
        /// <summary>
        /// Dialog hosting the current resizeControl. It is kept so OnDialogDismiss can close it.
        /// </summary>
        private TransparentDialogFragment dialogFrag;
        
        // NOTE: Do not change these IDs
        private const int SettingsButtonId = 1;
        /// <summary>
        /// Each ID is stored in a view's Tag and matched again by the switch in
        /// OnButtonClicked(int), so a value must stay unique and match its case label.
        /// </summary>
        private const int TodayButtonId = 2;
        public const int ResizeButtonId = 3;
        public const int TimeButtonId = 4;
        public const int CalenderButtonId = 5;
        public const int AddEventButtonId = 6;

        public TimeViewLayout(Context context) : base(context) { }

        public TimeViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public TimeViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        protected TimeViewLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }
        
        /// <summary>
        /// Deliberately empty. The base setup runs instead from InitializePublic, which calls
        /// base.Initialize itself after finding the calendar container.
        /// </summary>
        protected override void Initialize()
        {
        }
        
        /// <summary>
        /// Must run once before the panel is used. Every button field and the calendar container
        /// are assigned here, and the other methods dereference them without null checks.
        /// </summary>
        public void InitializePublic()
        {
            Log.Info(TAG, "Inside Initialize");
            sfCalendarLayout = FindViewById<LinearLayout>(Resource.Id.calendar);
           base.Initialize();
           
            sizeChangeStep = MainActivityBase.DeviceConstants.ResizeStep;
            minCalendarSize = MainActivityBase.DeviceConstants.MinCalendarSize;
            dateSettingsButton = FindViewById<CustomFontTextView>(Resource.Id.indicators_date_settings);
            dateSettingsButton.Tag = SettingsButtonId;
            BaseUtilities.ConfigureAsyncButtonHandlers(dateSettingsButton, OnButtonClicked);

            todayButton = FindViewById<IconizedButton>(Resource.Id.indicators_today);
            todayButton.Tag = TodayButtonId;
            BaseUtilities.ConfigureAsyncButtonHandlers(todayButton, OnButtonClicked);

            resizeButton = FindViewById<CustomFontTextView>(Resource.Id.indicators_resize);
            resizeButton.Tag = ResizeButtonId;
            BaseUtilities.ConfigureAsyncButtonHandlers(resizeButton, OnButtonClicked);
            
            addEventButton = FindViewById<CustomFontTextView>(Resource.Id.indicators_add_event);
            addEventButton.Tag = AddEventButtonId;
            BaseUtilities.ConfigureAsyncButtonHandlers(addEventButton, OnButtonClicked);

            timeTextView = FindViewById<TextView>(Resource.Id.TimeTextView);
            timeTextView.Tag = TimeButtonId;
            // The clock only becomes tappable when the device has an alarms screen to open.
            // Otherwise taps on it do nothing.
            if (MainActivityBase.PermissionsManager.DoesShowAlarmsIntentExistOnDevice()){
                BaseUtilities.ConfigureAsyncButtonHandlers(timeTextView, OnButtonClicked);
            }
            
            dateView = FindViewById<TextView>(Resource.Id.DateView);
            dateView.Tag = CalenderButtonId;
            BaseUtilities.ConfigureAsyncButtonHandlers(dateView, OnButtonClicked);
            
            // Both handlers ignore sender and e, so they are called right away with nulls to apply
            // the current settings. Without these calls the calendar would not exist until a
            // setting changed.
            MainActivityBase.LauncherSettings.CalendarSettingChanged += OnCalendarSettingsChanged; 
            MainActivityBase.LauncherSettings.ShowEventsInCalendarSettingChanged += LauncherSettings_ShowEventsInCalendarSettingChanged;
            
            OnCalendarSettingsChanged(null, null);
            LauncherSettings_ShowEventsInCalendarSettingChanged(null, null);
        }

        /// <summary>
        /// Applies the show-events setting in three places: the calendar's inline flag, the
        /// add-event button (hidden with Gone so it takes no space) and the loaded events. When
        /// events are off, PopulateCalendarEventsForMonth clears the calendar's data source.
        /// </summary>
        private void LauncherSettings_ShowEventsInCalendarSettingChanged(object sender, EventArgs e)
        {
            if (sfCalendar != null)
            {
                sfCalendar.ShowEventsInline = MainActivityBase.LauncherSettings.ShowEventsInCalendar;
            }
            addEventButton.Visibility = MainActivityBase.LauncherSettings.ShowEventsInCalendar ? ViewStates.Visible : ViewStates.Gone;
            PopulateCalendarEventsForMonth();
        }

        /// <summary>
        /// Interval for RecurringPopulationWorkAsync, so the clock text is refreshed about once a
        /// second.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => 1000;
        
        public bool SupportSmoothResize => true;
        public bool IsWidthChangeable => true;

        public bool SupportsResettingSize => true;

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");
            
            // Task.Delay(0) returns an already completed task, so the method continues
            // synchronously after this await.
            await Task.Delay(0);
            
            // We intentionally do not initialize the calendar in this 'One time' method
            // We initialize this control when the SharedPreference for this specific control changes
            
            if (MainActivityBase.LauncherSettings.ResetCalendarViewOnClose)
            {
                // Reuses the Today button path, which rebuilds the calendar and moves it to the
                // current date, when the reset-on-close setting is on.
                OnButtonClicked(TodayButtonId);
            }
            
            // The date text is assigned only here, with the "D" pattern, so it changes only when
            // this one-time work runs again. The clock is updated separately every interval.
            var date = BaseUtilities.DateToLocalString(MainActivityBase, DateTime.Now, "D");
            dateView.Text = date;
        }
        
        /// <summary>
        /// Returns false once the view is disposed without touching any views. Otherwise it writes
        /// the current time, formatted with "T", into the clock text and returns true.
        /// </summary>
        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            if (IsDisposed)
                {
                    return false;
                }

                await Task.Delay(0);

                var time = BaseUtilities.TimeToLocalString(MainActivityBase, DateTime.Now, "T");
                timeTextView.Text = time;
                return true;
        }

        /// <summary>
        /// Shared click handler for every tagged view. It waits for the press animation and then
        /// dispatches on the integer ID that InitializePublic stored in the view's Tag.
        /// </summary>
        private async void OnButtonClicked(object sender, EventArgs e)
        {
            var button = (View) sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            OnButtonClicked((int) button.Tag);
        }
        
        /// <summary>
        /// Performs the action for a button ID. An ID with no case does nothing. This overload can
        /// also be called directly without a view, as OneTimePopulationWorkAsync does.
        /// </summary>
        public void OnButtonClicked(int currentViewId)
        {
            switch (currentViewId)
                    {
                        case SettingsButtonId:
                        {
                            // In right-to-left layouts the settings window opens on the left,
                            // otherwise on the right.
                            var layoutDirection = MainActivityBase.DeviceConstants.IsRtl
                                ? DesktopAffiliation.Left
                                : DesktopAffiliation.Right;
                            MainActivityBase.WindowsManagerBase.CreateNewWindowAsync("Personalize", 
                                "Personalize", layoutDirection,
                                12);
                            break;
                        }
                        case TodayButtonId:
                        {
                            try
                            {
                                // The calendar is rebuilt first. When this runs on the UI thread,
                                // RunOnUiThread executes the rebuild immediately, so the lines
                                // below act on the new control.
                                OnCalendarSettingsChanged(null, null);
                                DateTime now = DateTime.Now;
                                var calendar = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                                var year = now.Year;
                                // Java Calendar months are zero-based, so DateTime month 3 (March)
                                // becomes 2. Set(year, month, day) leaves the time-of-day fields
                                // from GetInstance unchanged.
                                var month = now.Month - 1;
                                var day = now.Day;
                                calendar.Set(year, month, day);
                                // The view switches back to month view first, in case year view is
                                // showing. MoveToDate then navigates to today and SelectedDate
                                // highlights it. Any failure here is swallowed.
                                sfCalendar.ViewMode = ViewMode.MonthView;
                                sfCalendar.MoveToDate = calendar;
                                sfCalendar.SelectedDate = calendar;
                            }
                            catch
                            {
                                // ignored
                            }

                            break;
                        }
                        case ResizeButtonId:
                        {
                            try
                            {
                                var id = "TimeViewResize_fragment";
                                // A previous resize control is disposed before a new one is
                                // created, so only one exists at a time. Initialize(this) hands
                                // this panel to it before the dialog is shown.
                                resizeControl?.Dispose();
                                resizeControl = new ResizeControl(MainActivityBase);
                                dialogFrag = new TransparentDialogFragment(resizeControl);
                                resizeControl.Initialize(this);
                                dialogFrag.Show(MainActivityBase.FragmentManager, id);
                            }
                            catch (Exception callException)
                            {
                                // Resize failures are not rethrown. The user sees a toast and the
                                // exception is passed to the benign-exception reporter.
                                BaseUtilities.ShowToast(MainActivityBase, Resource.String.something_went_wrong,
                                    ToastLength.Long);
                                BaseUtilities.SendEmailForBenignException(MainActivityBase,
                                    callException, "Error during TimeViewResizeButtonClick");
                            }

                            break;
                        }
                        case TimeButtonId:
                        {
                            // Opens the device's alarm list. It is reachable only when
                            // InitializePublic found that such a screen exists.
                            var intent = new Intent(Android.Provider.AlarmClock.ActionShowAlarms);
                            intent.SetFlags(ActivityFlags.NewTask);
                            MainActivityBase.TryStartActivity(intent);
                            break;
                        }
                        case CalenderButtonId:
                        {
                            // Builds the calendar provider's time URI, ending in /time/<epoch
                            // milliseconds>, which asks a calendar app to open at that moment. The
                            // moment is "now" in the device locale's calendar.
                            var builder = CalendarContract.ContentUri.BuildUpon();
                            builder.AppendPath("time");
                            ContentUris.AppendId(builder, Java.Util.Calendar.GetInstance(BaseUtilities.DeviceLocale(MainActivityBase)).TimeInMillis);
                            var calendarIntent = new Intent(Intent.ActionView).SetData(builder.Build());
                            MainActivityBase.TryStartActivity(calendarIntent);
                            break;
                        }
                        case AddEventButtonId:
                        {
                            // Opens the calendar app's new-event editor. The event starts at the
                            // selected date's instant and ends 60*60*1000 = 3,600,000 ms later, so
                            // a selection at 10:00 gives 10:00–11:00. It requires sfCalendar and
                            // its SelectedDate to be set.
                            var addEventIntent = new Intent(Intent.ActionEdit);
                            addEventIntent.SetType("vnd.android.cursor.item/event");
                            var startTime = sfCalendar.SelectedDate.TimeInMillis;
                            addEventIntent.PutExtra("beginTime", startTime);
                            addEventIntent.PutExtra("endTime", startTime + 60 * 60 * 1000);
                            MainActivityBase.TryStartActivity(addEventIntent);
                            break;
                        }
                    }
        }
        
        private void OnCalendarSettingsChanged(object sender, EventArgs e)
        {
            // Posted to the UI thread because the calendar view is created and attached here. The
            // old control is removed and disposed, which also drops its event handlers, before a
            // fresh one is built from the current settings.
            MainActivityBase.RunOnUiThread(()=>
            {
                try
                {
                    LauncherSettings launcherSettings = MainActivityBase.LauncherSettings;

                    sfCalendarLayout.RemoveAllViews();
                    DisposeExistingCalendar();
                    sfCalendar = new SfCalendar(MainActivityBase);
                    // Resetting the populated month means the first population for the new control
                    // is never skipped as already done.
                    currentMonthWithEventsPopulated = DateTime.MinValue;
                    sfCalendarLayout.AddView(sfCalendar);
                    sfCalendar.ShowNavigationButtons = true;
                    sfCalendar.NavigationDirection = launcherSettings.SwipeVerticallyToChangeMonth
                        ? NavigationDirection.Vertical
                        : NavigationDirection.Horizontal;
                    sfCalendar.InlineViewMode = launcherSettings.ShowEventsAsAgenda ? InlineViewMode.Agenda : InlineViewMode.Inline;
                    sfCalendar.AgendaViewHeight = launcherSettings.CalendarAgendaViewSize;
                    // AddView without explicit parameters gives the calendar default LinearLayout
                    // parameters. Their width and height are replaced with the saved size and
                    // reassigned so they take effect.
                    var layoutParams = sfCalendar.LayoutParameters;
                    layoutParams.Width = launcherSettings.CalendarWidth;
                    layoutParams.Height = launcherSettings.CalendarHeight;
                    sfCalendar.LayoutParameters = layoutParams;
                    sfCalendar.Locale = BaseUtilities.DeviceLocale(MainActivityBase);
                    sfCalendar.YearViewMode = launcherSettings.DoNotDisplayDaysInYearView ? YearViewMode.Month : YearViewMode.Date;
                    // Monday is set only when the setting is on. Otherwise the control keeps its
                    // own default first day.
                    if (launcherSettings.MondayAsFirstCalendarDay)
                    {
                        sfCalendar.FirstDayOfWeek = Java.Util.Calendar.Monday;
                    }
                    sfCalendar.ShowLeadingAndTrailingDays = true;
                    sfCalendar.ShowEventsInline = launcherSettings.ShowEventsInCalendar;
                    // "EEE" is the Java date pattern for an abbreviated weekday name, such as
                    // "Mon".
                    var monthLabelSetting = new MonthViewLabelSetting {DayFormat = "EEE", DateLabelSize = MainActivityBase.DeviceConstants.CalendarDateLabelSize};
                    var monthSettings = new MonthViewSettings {DayHeight = MainActivityBase.DeviceConstants.ButtonSize, MonthViewLabelSetting = monthLabelSetting, InlineAppointmentTextSize = MainActivityBase.DeviceConstants.TextSize, InlineAppointmentTimeTextSize = MainActivityBase.DeviceConstants.SmallTextSize};
                    sfCalendar.MonthViewSettings = monthSettings;
                    sfCalendar.HeaderHeight = MainActivityBase.DeviceConstants.ButtonSize;
                    // MonthChanged is attached to each new instance only. DisposeExistingCalendar
                    // removes it before the instance is disposed.
                    sfCalendar.MonthChanged += SfCalendar_MonthChanged;
                    UpdateCalendarControlColorDependentSettings();
                }
                catch (Exception exception)
                {
                    BaseUtilities.SendEmailForBenignException(MainActivityBase, exception, "OnCalendarSettingsChanged");
                }
            });
        }

        /// <summary>
        /// Applies theme colours to the calendar and then forces an event reload so events pick up
        /// the new default colour. It runs after each rebuild and on every WinX settings change.
        /// Errors are swallowed.
        /// </summary>
        private void UpdateCalendarControlColorDependentSettings()
        {
            try
            {
                // Computed before the null check so event colouring has a default even when no
                // calendar exists yet.
                defaultEventColor = ThemeUtilities.ThemeColorWithNoTransparency.ChangeColorWeight(80, false);
                if (sfCalendar == null)
                {
                    return;
                }
                
                var todayColor = BaseUtilities.ConvertColorResourceToColor(MainActivityBase, Resource.Color.background_badged_icon)!;
                var themeColor = ThemeUtilities.ThemeColorWithNoTransparency;
                var selectionColor = themeColor.ChangeColorWeight(60, false)!;
                var weekFooterColor = themeColor.ChangeColorWeight(10, false)!;
                var darkBackColor = themeColor.ChangeColorWeight(20, false)!;
                var monthHeaderColor = themeColor.ChangeColorWeight(40, false)!;
                
                var yearViewSettings = new YearViewSettings
                {
                    YearHeaderTextColor = ThemeUtilities.MyTextColor,
                    YearHeaderBackground = darkBackColor,
                    YearLayoutBackground = themeColor,
                    MonthHeaderTextColor = ThemeUtilities.MyTextColor,
                    DateTextColor = ThemeUtilities.MyTextColor,
                    MonthHeaderBackground = monthHeaderColor
                };
                
                // The existing MonthViewSettings object from the rebuild is changed in place, so
                // its day height, label and inline text sizes are kept.
                var monthViewSetting = sfCalendar.MonthViewSettings;
                monthViewSetting.TodayTextColor = ThemeUtilities.MyTextColor;
                monthViewSetting.TodayBorderColor = ThemeUtilities.MyTextColor;
                monthViewSetting.WeekDayTextColor = ThemeUtilities.MyTextColor;
                // Weekend columns get the lighter weight-10 shade unless the do-not-highlight
                // setting is on, in which case they match the normal background.
                monthViewSetting.WeekEndBackgroundColor =
                    MainActivityBase.LauncherSettings.DoNotHighlightWeekendColumns ? themeColor : weekFooterColor;
                monthViewSetting.CurrentMonthBackgroundColor = themeColor;
                monthViewSetting.DisabledBackgroundColor = themeColor;
                monthViewSetting.PreviousMonthBackgroundColor = themeColor;
                monthViewSetting.PreviousMonthTextColor = ThemeUtilities.MyDullTextColor;
                monthViewSetting.WeekDayBackgroundColor = monthHeaderColor;
                    
                monthViewSetting.TodaySelectionBackgroundColor = todayColor;
                monthViewSetting.TodaySelectionTextColor = ThemeUtilities.MyTextColor;
                monthViewSetting.SelectedDayTextColor = ThemeUtilities.MyTextColor;
                monthViewSetting.CurrentMonthTextColor = ThemeUtilities.MyTextColor;
                monthViewSetting.DateSelectionColor = selectionColor;
                monthViewSetting.AgendaSelectedDateColor = MainActivityBase.DeviceConstants.LauncherBlack;
                monthViewSetting.InlineTextColor = ThemeUtilities.MyTextColor;
                monthViewSetting.InlineBackgroundColor = monthHeaderColor;
                    
                sfCalendar.YearViewSettings = yearViewSettings;
                sfCalendar.SetBackgroundColor(themeColor);
                sfCalendar.HeaderBackgroundColor = darkBackColor;
                sfCalendar.HeaderTextColor = ThemeUtilities.MyTextColor;
                PopulateCalendarEventsForMonth(true);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Every month navigation asks for that month's events. PopulateCalendarEventsForMonth
        /// skips the query when that month is already loaded.
        /// </summary>
        private void SfCalendar_MonthChanged(object sender, MonthChangedEventArgs e)
        {
            PopulateCalendarEventsForMonth();
        }

        /// <summary>
        /// Loads events for the month the calendar is showing. forcePopulate bypasses the
        /// already-loaded check so a rebuild or recolour reloads the same month. It requires
        /// sfCalendar to exist.
        /// </summary>
        private void PopulateCalendarEventsForMonth(bool forcePopulate = false)
        {
            if (!MainActivityBase.LauncherSettings.ShowEventsInCalendar)
            {
                // With events turned off, the remembered month is cleared and the data source is
                // emptied.
                currentMonthWithEventsPopulated = DateTime.MinValue;
                sfCalendar.DataSource = null;
            }
            else
            {
                // We need to do this hack because Android does not update the 
                // date field inside sfCalendar
                var display = sfCalendar.DisplayDate;
                var year = display.Get(CalendarField.Year);
                // Java months are zero-based. A display date in July returns 6, so monthToPopulate
                // becomes 1 July 00:00 local time.
                var month = display.Get(CalendarField.Month)+1;
                var day = 1;
                
                var monthToPopulate = new DateTime(year, month, day, 0,0, 0, DateTimeKind.Local);
                // Nothing is queried when inline events are off on the control or calendar
                // permission is not granted. The remembered month is left as it was.
                if (!sfCalendar.ShowEventsInline || !MainActivityBase.PermissionsManager.CheckWriteCalendarPermission())
                {
                    return;
                }
                
                if(!forcePopulate && currentMonthWithEventsPopulated == monthToPopulate)
                {
                    return;
                }
                
                // The month is recorded before the worker starts. If the user navigates again, the
                // newer value makes DoWork drop the older result.
                currentMonthWithEventsPopulated = monthToPopulate;
                PopulateEventsForMonth(monthToPopulate);
            }
        }

        /// <summary>
        /// Queries only when at least one calendar is selected. Otherwise the current data source
        /// is left unchanged. Each call starts its own BackgroundWorker, so requests can overlap,
        /// and the month check on the UI thread decides which result is applied.
        /// </summary>
        private void PopulateEventsForMonth(DateTime month)
        {
            if (MainActivityBase.LauncherSettings.SelectedCalendars.Count > 0)
            {
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += BackgroundWorker_DoWork;
                backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync(month);
                }
        }

        /// <summary>
        /// Runs on a worker thread. It reads every event occurrence in a window around the month
        /// from the calendar provider's Instances table and builds a collection for the control.
        /// All failures are swallowed.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var themeColorWithNoTransparency = ThemeUtilities.ThemeColorWithNoTransparency;
                var events = new CalendarEventCollection();
                var month = (DateTime) e.Argument;
                
                // The order of this projection fixes the column indices read below: 0 is event ID,
                // 1 is calendar ID, and so on up to 7 for colour.
                var eventList = new string[] { CalendarContract.Instances.EventId,
                    CalendarContract.Instances.InterfaceConsts.CalendarId,
                    CalendarContract.Instances.InterfaceConsts.CalendarDisplayName,
                    CalendarContract.Instances.InterfaceConsts.Title,
                    CalendarContract.Instances.Begin,
                    CalendarContract.Instances.End,
                    CalendarContract.Instances.InterfaceConsts.AllDay,
                    CalendarContract.Instances.InterfaceConsts.EventColor
                };
                
                // The window starts 6 days before the 1st and spans 50 days, covering the leading
                // and trailing days the control shows. For 1 March in a non-leap year it runs from
                // 23 February to 14 April.
                var from = month.Subtract(TimeSpan.FromDays(6));
                var to = from.AddDays(50);
                var fromTime = BaseUtilities.DateTimeInLong(from);
                var toTime = BaseUtilities.DateTimeInLong(to);
                
                var builder = CalendarContract.Instances.ContentUri.BuildUpon();
                // The Instances URI takes the window's start and end as two path segments in epoch
                // milliseconds, in that order.
                ContentUris.AppendId(builder, fromTime);
                ContentUris.AppendId(builder, toTime);
                var instancesUri = builder.Build();

                // Rows come back sorted by start day. A null cursor simply yields no events, and
                // the using block closes the cursor.
                using (var instanceResult = MainActivityBase.ContentResolver.Query(instancesUri,
                        eventList, null, null, CalendarContract.Instances.StartDay + " ASC"))
                {
                    while (instanceResult != null && instanceResult.MoveToNext())
                    {
                        var id = instanceResult.GetLong(0);
                        var calendarOwnerId = instanceResult.GetLong(1);

                        // The query returns occurrences from every calendar, so those from
                        // calendars not selected in the launcher settings are skipped here.
                        if (!MainActivityBase.LauncherSettings.IsCalendarSelected(calendarOwnerId))
                        {
                            continue;
                        }
                        
                        string calendarDisplayName = instanceResult.GetString(2);
                        string title = instanceResult.GetString(3);
                        long beginTimeInMillis = instanceResult.GetLong(4);
                        long endTimeInMillis = instanceResult.GetLong(5);
                        bool isAllDayEvent = instanceResult.GetLong(6) == 1L; // 1 = all day, 0 = not
                        int colorRgb = instanceResult.GetInt(7);
                        
                        // The all-day flag is passed to the conversion along with each timestamp.
                        var startTime = BaseUtilities.ConvertLongToDateTime(beginTimeInMillis, isAllDayEvent);
                        var endTime = BaseUtilities.ConvertLongToDateTime(endTimeInMillis, isAllDayEvent);
                        
                        var calendarEvent = new LauncherCalendarInlineEvent {EventId = id, CalendarId = 5};
                        calendarEvent.StartTime = ConvertDateTimeToCalender(startTime);
                        // All-day events get their start as their end, so the event is tied to its
                        // start date only.
                        calendarEvent.EndTime = ConvertDateTimeToCalender(isAllDayEvent? startTime : endTime);
                        // The subject combines the event title and calendar name, for example
                        // "Dentist / Personal".
                        calendarEvent.Subject = title + " / " + calendarDisplayName;
                        calendarEvent.Color = GetEventColor(colorRgb);
                        calendarEvent.IsAllDay = isAllDayEvent;
                        events.Add(calendarEvent);
                    }
                }
                // Events are assigned to the control on the UI thread in one batch, after the
                // cursor has been fully read, and only if that month is still the one shown.
                MainActivityBase.RunOnUiThread(() =>
                {
                    try
                    {
                        if (!IsDisposed && sfCalendar != null && currentMonthWithEventsPopulated == month)
                        {
                            sfCalendar.DataSource = events;
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }
            catch
            {
                // ignored
            }
        }

        private Color GetEventColor(int colorRgb)
        {
            // A colour of 0 means the provider row has no event colour. Such events, and all
            // events when inheriting colours is off, use defaultEventColor.
            if (colorRgb == 0 || !MainActivityBase.LauncherSettings.InheritEventColors)
            {
                return defaultEventColor;
            }

            try
            {
                // The default event color is ARGB. There doesn't seem to be any way to change this.
                // We remain compatible and assume the default color : ARGB
                
                int red = Android.Graphics.Color.GetRedComponent(colorRgb);
                int green = Android.Graphics.Color.GetGreenComponent(colorRgb);
                int blue = Android.Graphics.Color.GetBlueComponent(colorRgb);

                // Only the red, green and blue of the provider colour are kept. The provider's
                // alpha is replaced by the fixed argument 100, so every inherited colour gets the
                // same transparency.
                Color result = BaseUtilities.GetColorFromRGBA(red, green, blue, 100);
                return result;
            }
            catch
            {
                return defaultEventColor;
            }
        }
        
        /// <summary>
        /// Raised after each population, even when DoWork swallowed an error. Removing and then
        /// adding the handler keeps exactly one tap subscription no matter how many loads complete.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!IsDisposed)
            {
                sfCalendar.InlineItemTapped -= SfCalendar_InlineItemTapped;
                sfCalendar.InlineItemTapped += SfCalendar_InlineItemTapped;
            }
        }

        /// <summary>
        /// Opens the tapped event's detail screen through the Events content URI with its ID, such
        /// as …/events/42. A failed cast or launch is swallowed.
        /// </summary>
        private void SfCalendar_InlineItemTapped(object sender, InlineItemTappedEventArgs e)
        {
            try
            {
                LauncherCalendarInlineEvent target = (LauncherCalendarInlineEvent) e.InlineEvent;
                var intent = new Intent(Intent.ActionView);
                var eventUri = $"{CalendarContract.Events.ContentUri}/{target.EventId}";
                intent.SetData(Android.Net.Uri.Parse(eventUri));
                intent.SetFlags(ActivityFlags.NewTask);
                MainActivityBase.TryStartActivity(intent);     
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Copies the date and time fields into a Java Calendar in the default time zone, lowering
        /// the month by one. The millisecond field keeps whatever the current instant had, because
        /// Set does not clear it.
        /// </summary>
        private static Java.Util.Calendar ConvertDateTimeToCalender(DateTime dateTime)
        {
            var calender= Java.Util.Calendar.Instance;
            calender.Set(dateTime.Year, dateTime.Month - 1, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
            return calender;
        }

        /// <summary>
        /// On WinX settings changes the panel is realigned below the search area, the base handling
        /// runs, and the calendar is recoloured.
        /// </summary>
        protected override void WinXSettingsChanged(object sender, EventArgs e)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.VerticallyBelowSearch);
            base.WinXSettingsChanged(sender, e);
            UpdateCalendarControlColorDependentSettings();
        }
        
        public void OnDialogLaunch()
        {
        }

        /// <summary>
        /// The dialog and the resize control are released in separate try blocks, so a failure in
        /// one still lets the other run.
        /// </summary>
        public void OnDialogDismiss()
        {
            try
            {
                dialogFrag?.Dismiss();
            }
            catch
            {
                // ignored
            }

            try
            {
                resizeControl?.Dispose();
            }
            catch
            {
                // ignored
            }
        }
        
        /// <summary>
        /// Shrinks the height by one step, starting from the saved height rather than the live
        /// layout. It stops at the minimum: with step 20 and minimum 300, a height of 500 becomes
        /// 480 and 310 becomes 300. The result is then saved.
        /// </summary>
        public void OnPressDownArrow()
        {
            try
            {
                var layoutParams = sfCalendar.LayoutParameters;
                var calendarHeight = System.Math.Max(minCalendarSize, MainActivityBase.LauncherSettings.CalendarHeight - sizeChangeStep);
                layoutParams.Height = calendarHeight;
                sfCalendar.LayoutParameters = layoutParams;       
                MainActivityBase.LauncherSettings.UpdateCalendarHeight(calendarHeight);
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// The left arrow widens the calendar by one step. Only a lower bound is applied, so
        /// repeated presses can grow it without limit. The new width is saved.
        /// </summary>
        public void OnPressLeftArrow()
        {
            try
            {
                var layoutParams = sfCalendar.LayoutParameters;
                var width = System.Math.Max(minCalendarSize, MainActivityBase.LauncherSettings.CalendarWidth + sizeChangeStep);
                layoutParams.Width =  width;
                sfCalendar.LayoutParameters = layoutParams;
                MainActivityBase.LauncherSettings.UpdateCalendarWidth(width);                               
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// The right arrow narrows the calendar by one step, never below minCalendarSize. The
        /// result is saved.
        /// </summary>
        public void OnPressRightArrow()
        {
            try
            {
                var layoutParams = sfCalendar.LayoutParameters;
                var width = System.Math.Max(minCalendarSize, MainActivityBase.LauncherSettings.CalendarWidth - sizeChangeStep);
                layoutParams.Width =  width;
                sfCalendar.LayoutParameters = layoutParams;      
                MainActivityBase.LauncherSettings.UpdateCalendarWidth(width);
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// The up arrow grows the height by one step. The Max call only guards the lower bound, and
        /// the result is saved.
        /// </summary>
        public void OnPressUpArrow()
        {
            try
            {
                var layoutParams = sfCalendar.LayoutParameters;
                var calendarHeight = System.Math.Max(minCalendarSize, MainActivityBase.LauncherSettings.CalendarHeight + sizeChangeStep);
                layoutParams.Height =  calendarHeight;
                sfCalendar.LayoutParameters = layoutParams;      
                MainActivityBase.LauncherSettings.UpdateCalendarHeight(calendarHeight);
            }
            catch
            {
                // ignored
            }
        }
        
        /// <summary>
        /// Restores the device's default width and height without applying minCalendarSize, and
        /// saves both values.
        /// </summary>
        public void OnResetSize()
        {
            try
            {
                var layoutParams = sfCalendar.LayoutParameters;
                var calendarHeight = MainActivityBase.DeviceConstants.DefaultCalendarHeight;
                layoutParams.Height =  calendarHeight;
                var calendarWidth = MainActivityBase.DeviceConstants.DefaultCalendarWidth;
                layoutParams.Width =  calendarWidth;
                sfCalendar.LayoutParameters = layoutParams;      
                MainActivityBase.LauncherSettings.UpdateCalendarHeight(calendarHeight);
                MainActivityBase.LauncherSettings.UpdateCalendarWidth(calendarWidth);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Skips repeated disposal. Click handlers are removed before their views are disposed. The
        /// settings subscriptions are dropped so the settings object no longer calls into this
        /// view, and the calendar is disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                BaseUtilities.RemoveButtonHandlers(dateSettingsButton, OnButtonClicked);
                BaseUtilities.RemoveButtonHandlers(todayButton, OnButtonClicked);
                BaseUtilities.RemoveButtonHandlers(resizeButton, OnButtonClicked);
                BaseUtilities.RemoveButtonHandlers(timeTextView, OnButtonClicked);
                BaseUtilities.RemoveButtonHandlers(dateView, OnButtonClicked);
                BaseUtilities.RemoveButtonHandlers(addEventButton, OnButtonClicked);
                resizeControl?.Dispose();
                resizeButton?.Dispose();
                todayButton?.Dispose();
                dateSettingsButton?.Dispose();
                timeTextView?.Dispose();
                dateView?.Dispose();
                addEventButton?.Dispose();
                
                if(MainActivityBase != null && MainActivityBase.LauncherSettings != null)
                {
                    MainActivityBase.LauncherSettings.CalendarSettingChanged -= OnCalendarSettingsChanged;
                    MainActivityBase.LauncherSettings.ShowEventsInCalendarSettingChanged -= LauncherSettings_ShowEventsInCalendarSettingChanged;
                }

                DisposeExistingCalendar();
                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The calendar's MonthChanged and InlineItemTapped handlers are detached before it is
        /// disposed. Exceptions are ignored because this also runs during every rebuild.
        /// </summary>
        private void DisposeExistingCalendar()
        {
            try
            {
                if(sfCalendar != null)
                {
                    sfCalendar.MonthChanged -= SfCalendar_MonthChanged;
                    sfCalendar.InlineItemTapped -= SfCalendar_InlineItemTapped;
                    sfCalendar.Dispose();
                }
            }
            catch
            {
                // Do nothing
            }
        }
    }
}
