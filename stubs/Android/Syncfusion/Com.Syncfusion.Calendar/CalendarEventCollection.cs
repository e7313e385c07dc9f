// Stand-in of the Syncfusion calendar: CalendarEventCollection, the events of a calendar.
using System.Collections.ObjectModel;

namespace Com.Syncfusion.Calendar
{
    public partial class CalendarEventCollection : Collection<CalendarInlineEvent>
    {
        public CalendarEventCollection()
        {
        }
    }
}
