// Stand-in of the Syncfusion calendar: MonthViewLabelSetting, the labels of the month view; it keeps what is set.
namespace Com.Syncfusion.Calendar
{
    public partial class MonthViewLabelSetting : Java.Lang.Object
    {
        /// <summary>The pattern of the week-day names, e.g. "EEE".</summary>
        public string DayFormat { get; set; } = "EE";

        public float DateLabelSize { get; set; }
    }
}
