// Stand-in of the Syncfusion calendar: the event arguments of SfCalendar.
using System;

namespace Com.Syncfusion.Calendar
{
    public partial class MonthChangedEventArgs : EventArgs
    {
        public MonthChangedEventArgs(Java.Util.Calendar previousValue, Java.Util.Calendar currentValue)
        {
            PreviousValue = previousValue;
            CurrentValue = currentValue;
        }

        /// <summary>The first day of the month shown before.</summary>
        public Java.Util.Calendar PreviousValue { get; }

        /// <summary>The first day of the month shown now.</summary>
        public Java.Util.Calendar CurrentValue { get; }
    }

    public partial class InlineItemTappedEventArgs : EventArgs
    {
        public InlineItemTappedEventArgs(CalendarInlineEvent inlineEvent)
        {
            InlineEvent = inlineEvent;
        }

        public CalendarInlineEvent InlineEvent { get; }
    }
}
