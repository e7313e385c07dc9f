/*
 * Extends the Syncfusion calendar inline event with long ids for the event and its calendar.
 */
using Com.Syncfusion.Calendar;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class LauncherCalendarInlineEvent : CalendarInlineEvent
{
    public long EventId { get; set; }
    public long CalendarId { get; set; }
}
