// Stand-in of the Syncfusion calendar: MonthViewSettings, MonthViewLabelSetting and YearViewSettings.
// They keep what is set (nothing is drawn).
using Android.Graphics;

namespace Com.Syncfusion.Calendar
{
    public partial class MonthViewLabelSetting : Java.Lang.Object
    {
        /// <summary>The pattern of the week-day names, e.g. "EEE".</summary>
        public string DayFormat { get; set; } = "EE";

        public float DateLabelSize { get; set; }
    }

    public partial class MonthViewSettings : Java.Lang.Object
    {
        public int DayHeight { get; set; }

        public MonthViewLabelSetting MonthViewLabelSetting { get; set; } = new MonthViewLabelSetting();

        public float InlineAppointmentTextSize { get; set; }

        public float InlineAppointmentTimeTextSize { get; set; }

        public Color TodayTextColor { get; set; }

        public Color TodayBorderColor { get; set; }

        public Color WeekDayTextColor { get; set; }

        public Color WeekEndBackgroundColor { get; set; }

        public Color CurrentMonthBackgroundColor { get; set; }

        public Color DisabledBackgroundColor { get; set; }

        public Color PreviousMonthBackgroundColor { get; set; }

        public Color PreviousMonthTextColor { get; set; }

        public Color WeekDayBackgroundColor { get; set; }

        public Color TodaySelectionBackgroundColor { get; set; }

        public Color TodaySelectionTextColor { get; set; }

        public Color SelectedDayTextColor { get; set; }

        public Color CurrentMonthTextColor { get; set; }

        public Color DateSelectionColor { get; set; }

        public Color AgendaSelectedDateColor { get; set; }

        public Color InlineTextColor { get; set; }

        public Color InlineBackgroundColor { get; set; }
    }

    public partial class YearViewSettings : Java.Lang.Object
    {
        public Color YearHeaderTextColor { get; set; }

        public Color YearHeaderBackground { get; set; }

        public Color YearLayoutBackground { get; set; }

        public Color MonthHeaderTextColor { get; set; }

        public Color DateTextColor { get; set; }

        public Color MonthHeaderBackground { get; set; }
    }
}
