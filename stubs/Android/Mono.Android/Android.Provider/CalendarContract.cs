// Stand-in of Mono.Android: Android.Provider.CalendarContract, the calendar provider's uris and column names.
// The rows come from device.json "calendar" through Android.Content.ContentResolver.
namespace Android.Provider
{
    public sealed partial class CalendarContract : Java.Lang.Object
    {
        public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar");

        public sealed partial class Calendars : Java.Lang.Object
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/calendars");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarDisplayName = "calendar_displayName";
                public const string AccountName = "account_name";
                public const string AccountType = "account_type";
            }
        }

        public sealed partial class Events : Java.Lang.Object
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");
        }

        public sealed partial class Instances : Java.Lang.Object
        {
            /// <summary>content://com.android.calendar/instances/when, followed by /BEGIN/END in milliseconds.</summary>
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/instances/when");

            public const string EventId = "event_id";
            public const string Begin = "begin";
            public const string End = "end";
            public const string StartDay = "startDay";

            public static partial class InterfaceConsts
            {
                public const string CalendarId = "calendar_id";
                public const string CalendarDisplayName = "calendar_displayName";
                public const string Title = "title";
                public const string AllDay = "allDay";
                public const string EventColor = "eventColor";
            }
        }
    }
}
