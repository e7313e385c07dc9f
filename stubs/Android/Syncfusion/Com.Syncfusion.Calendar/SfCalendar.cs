// Stand-in of the Syncfusion calendar: SfCalendar, a small working replacement view. It keeps the
// month/year view state, the displayed month and the selected date, raises MonthChanged when the
// displayed month changes (Forward, Backward, MoveToDate) and shows, as plain child views that can be
// tapped, the header, the navigation buttons, the days of the month (or the months of the year) and
// the inline events of the selected day. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.StandIn;
using Com.Syncfusion.Calendar.Enums;

namespace Com.Syncfusion.Calendar
{
    public partial class SfCalendar : FrameLayout
    {
        DateTime displayMonth;
        DateTime selectedDay;
        Java.Util.Calendar selectedDate;
        ViewMode viewMode = ViewMode.MonthView;
        CalendarEventCollection dataSource;
        bool showEventsInline;
        bool showNavigationButtons;

        public SfCalendar(Context context) : base(context)
        {
            Initialize();
            Rebuild();
        }

        public SfCalendar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
            Rebuild();
        }

        void Initialize()
        {
            selectedDay = DateTime.Today;
            displayMonth = new DateTime(selectedDay.Year, selectedDay.Month, 1);
        }

        public event EventHandler<MonthChangedEventArgs> MonthChanged;

        public event EventHandler<InlineItemTappedEventArgs> InlineItemTapped;

        public ViewMode ViewMode
        {
            get => viewMode;
            set
            {
                viewMode = value;
                Rebuild();
            }
        }

        public YearViewMode YearViewMode { get; set; } = YearViewMode.Date;

        public NavigationDirection NavigationDirection { get; set; } = NavigationDirection.Horizontal;

        public InlineViewMode InlineViewMode { get; set; } = InlineViewMode.Inline;

        public bool ShowNavigationButtons
        {
            get => showNavigationButtons;
            set
            {
                showNavigationButtons = value;
                Rebuild();
            }
        }

        public bool ShowEventsInline
        {
            get => showEventsInline;
            set
            {
                showEventsInline = value;
                Rebuild();
            }
        }

        public bool ShowLeadingAndTrailingDays { get; set; }

        public int AgendaViewHeight { get; set; }

        public int HeaderHeight { get; set; }

        public Color HeaderBackgroundColor { get; set; }

        public Color HeaderTextColor { get; set; }

        public Java.Util.Locale Locale { get; set; }

        /// <summary>The first day of the week, a Java.Util.Calendar day (Sunday = 1, Monday = 2).</summary>
        public int FirstDayOfWeek
        {
            get => firstDayOfWeek;
            set
            {
                firstDayOfWeek = value;
                Rebuild();
            }
        }

        int firstDayOfWeek = 1;

        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        public YearViewSettings YearViewSettings { get; set; } = new YearViewSettings();

        /// <summary>The events of the calendar; those of the selected day are shown inline. A value set off the
        /// main thread is applied on the main looper, as the control's views are rebuilt there.</summary>
        public CalendarEventCollection DataSource
        {
            get => dataSource;
            set
            {
                if (!Android.Stub.MainThread.IsCurrent)
                {
                    Android.Stub.MainThread.Post(() => DataSource = value);
                    return;
                }
                dataSource = value;
                Rebuild();
            }
        }

        /// <summary>The selected date (today until one is chosen).</summary>
        public Java.Util.Calendar SelectedDate
        {
            get => selectedDate ??= ToCalendar(selectedDay);
            set
            {
                selectedDate = value;
                selectedDay = value == null ? DateTime.Today : ToDate(value);
                Rebuild();
            }
        }

        /// <summary>The first day of the month shown.</summary>
        public Java.Util.Calendar DisplayDate => ToCalendar(displayMonth);

        /// <summary>Shows the month of the date.</summary>
        public Java.Util.Calendar MoveToDate
        {
            set
            {
                if (value == null)
                    return;
                var day = ToDate(value);
                ShowMonth(new DateTime(day.Year, day.Month, 1));
            }
        }

        /// <summary>Shows the next month (the next year in year view).</summary>
        public void Forward()
        {
            ShowMonth(viewMode == ViewMode.YearView ? displayMonth.AddYears(1) : displayMonth.AddMonths(1));
        }

        /// <summary>Shows the previous month (the previous year in year view).</summary>
        public void Backward()
        {
            ShowMonth(viewMode == ViewMode.YearView ? displayMonth.AddYears(-1) : displayMonth.AddMonths(-1));
        }

        /// <summary>The events of the data source that fall on the selected day.</summary>
        internal IList<CalendarInlineEvent> InlineEventsOfSelectedDay()
        {
            if (dataSource == null)
                return new List<CalendarInlineEvent>();
            return dataSource.Where(e => e?.StartTime != null && OnDay(e, selectedDay)).ToList();
        }

        static bool OnDay(CalendarInlineEvent e, DateTime day)
        {
            DateTime start = ToDate(e.StartTime).Date;
            DateTime end = e.EndTime == null ? start : ToDate(e.EndTime).Date;
            if (end < start)
                end = start;
            return day.Date >= start && day.Date <= end;
        }

        void ShowMonth(DateTime month)
        {
            if (month == displayMonth)
                return;
            var previous = displayMonth;
            displayMonth = month;
            Rebuild();
            MonthChanged?.Invoke(this, new MonthChangedEventArgs(ToCalendar(previous), ToCalendar(displayMonth)));
        }

        void SelectDay(DateTime day)
        {
            selectedDay = day.Date;
            selectedDate = null;
            Rebuild();
        }

        CultureInfo Culture()
        {
            try
            {
                string tag = Locale?.ToLanguageTag();
                return string.IsNullOrEmpty(tag) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(tag);
            }
            catch (Exception)
            {
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>Replaces the child views with those of the current state.</summary>
        void Rebuild()
        {
            this.RemoveAllViews();
            var culture = Culture();
            if (showNavigationButtons)
                AddLabel("<", Backward);
            AddLabel(viewMode == ViewMode.YearView
                ? displayMonth.Year.ToString(culture)
                : displayMonth.ToString("MMMM yyyy", culture), null);
            if (showNavigationButtons)
                AddLabel(">", Forward);

            if (viewMode == ViewMode.YearView)
            {
                for (int month = 1; month <= 12; month++)
                {
                    var first = new DateTime(displayMonth.Year, month, 1);
                    AddLabel(first.ToString("MMM", culture), () =>
                    {
                        viewMode = ViewMode.MonthView;
                        if (first == displayMonth)
                            Rebuild();
                        else
                            ShowMonth(first);
                    });
                }
                return;
            }

            // The names of the week's days, from the first day of the week on.
            for (int i = 0; i < 7; i++)
                AddLabel(culture.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)((FirstDayOfWeek - 1 + i) % 7)), null);

            int days = DateTime.DaysInMonth(displayMonth.Year, displayMonth.Month);
            for (int d = 1; d <= days; d++)
            {
                var day = new DateTime(displayMonth.Year, displayMonth.Month, d);
                AddLabel(d.ToString(culture), () => SelectDay(day));
            }

            if (showEventsInline)
            {
                foreach (var inlineEvent in InlineEventsOfSelectedDay())
                {
                    var tapped = inlineEvent;
                    AddLabel(inlineEvent.Subject ?? string.Empty, () => InlineItemTapped?.Invoke(this, new InlineItemTappedEventArgs(tapped)));
                }
            }
        }

        void AddLabel(string text, Action onClick)
        {
            var label = new TextView(Context);
            label.Text = text;
            if (onClick != null)
                label.SetOnClickListener(new ClickListener(onClick));
            this.AddView(label);
        }

        static DateTime ToDate(Java.Util.Calendar calendar)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(calendar.TimeInMillis).LocalDateTime;
        }

        static Java.Util.Calendar ToCalendar(DateTime date)
        {
            var calendar = Java.Util.Calendar.Instance;
            calendar.TimeInMillis = new DateTimeOffset(DateTime.SpecifyKind(date, DateTimeKind.Local)).ToUnixTimeMilliseconds();
            return calendar;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MonthChanged = null;
                InlineItemTapped = null;
                dataSource = null;
            }
            base.Dispose(disposing);
        }

        sealed class ClickListener : Java.Lang.Object, View.IOnClickListener
        {
            readonly Action action;

            public ClickListener(Action action)
            {
                this.action = action;
            }

            public void OnClick(View v)
            {
                action();
            }
        }
    }
}
