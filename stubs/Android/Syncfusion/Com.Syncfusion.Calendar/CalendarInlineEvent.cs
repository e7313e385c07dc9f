// Stand-in of the Syncfusion calendar: CalendarInlineEvent, one event shown inline under its day.
namespace Com.Syncfusion.Calendar
{
    public partial class CalendarInlineEvent : Java.Lang.Object
    {
        public CalendarInlineEvent()
        {
        }

        public string Subject { get; set; }

        public Java.Util.Calendar StartTime { get; set; }

        public Java.Util.Calendar EndTime { get; set; }

        public Android.Graphics.Color Color { get; set; }

        public bool IsAllDay { get; set; }
    }
}
