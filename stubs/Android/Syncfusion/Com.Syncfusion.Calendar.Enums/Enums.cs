// Stand-in of the Syncfusion calendar: the enums of Com.Syncfusion.Calendar.Enums.
namespace Com.Syncfusion.Calendar.Enums
{
    public enum ViewMode
    {
        MonthView = 0,
        YearView = 1,
    }

    public enum YearViewMode
    {
        Date = 0,
        Month = 1,
    }

    public enum NavigationDirection
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum InlineViewMode
    {
        Inline = 0,
        Agenda = 1,
    }
}
