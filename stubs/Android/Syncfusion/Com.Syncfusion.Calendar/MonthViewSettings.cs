// Stand-in of the Syncfusion calendar: MonthViewSettings, the look of the month view; it keeps what is set (nothing is drawn).
using Android.Graphics;

namespace Com.Syncfusion.Calendar
{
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
}
