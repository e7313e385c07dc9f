// Stand-in of Mono.Android: Java.Util.Calendar, Locale and TimeZone over .NET dates and cultures.
using System;
using System.Globalization;

namespace Java.Util
{
    public partial class Calendar : Java.Lang.Object
    {
        public const int Sunday = 1;
        public const int Monday = 2;
        public const int Year = 1;
        public const int Month = 2;
        public const int DayOfMonth = 5;
        public const int DayOfWeek = 7;
        public const int HourOfDay = 11;
        public const int Minute = 12;
        public const int Second = 13;

        DateTime time = DateTime.Now;

        protected Calendar()
        {
        }

        public static Calendar Instance => new GregorianCalendar();

        /// <summary>
        /// The locale is ignored in this stub, unlike Java, whose Calendar.getInstance(Locale)
        /// takes it for week rules.
        /// </summary>
        public static Calendar GetInstance(Locale locale) => new GregorianCalendar();

        /// <summary>
        /// The zone is ignored here, so fields read in local time, unlike Java, which reads them in
        /// the given zone.
        /// </summary>
        public static Calendar GetInstance(TimeZone zone) => new GregorianCalendar();

        public int FirstDayOfWeek { get; set; } = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 1;

        public long TimeInMillis
        {
            get => new DateTimeOffset(time).ToUnixTimeMilliseconds();
            set => time = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime;
        }

        public int Get(CalendarField field) => Get((int)field);

        /// <summary>
        /// Era, WeekOfYear and WeekOfMonth read 0 in this stub, while Java's GregorianCalendar
        /// gives 1 for AD and real week numbers.
        /// </summary>
        public int Get(int field) => field switch
        {
            Year => time.Year,
            Month => time.Month - 1,
            DayOfMonth => time.Day,
            DayOfWeek => (int)time.DayOfWeek + 1,
            HourOfDay => time.Hour,
            Minute => time.Minute,
            Second => time.Second,
            6 => time.DayOfYear,
            9 => time.Hour < 12 ? 0 : 1,
            10 => time.Hour % 12,
            14 => time.Millisecond,
            _ => 0,
        };

        /// <summary>Sets year, month (0-based) and day; time of day is kept.</summary>
        public void Set(int year, int month, int date)
        {
            time = new DateTime(year, 1, 1, time.Hour, time.Minute, time.Second, time.Millisecond, time.Kind).AddMonths(month).AddDays(date - 1);
        }

        public void Set(int year, int month, int date, int hourOfDay, int minute, int second)
        {
            time = new DateTime(year, 1, 1, 0, 0, 0, time.Millisecond, time.Kind).AddMonths(month).AddDays(date - 1)
                .AddHours(hourOfDay).AddMinutes(minute).AddSeconds(second);
        }
    }

    public enum CalendarField
    {
        Era = 0,
        Year = 1,
        Month = 2,
        WeekOfYear = 3,
        WeekOfMonth = 4,
        Date = 5,
        DayOfMonth = 5,
        DayOfYear = 6,
        DayOfWeek = 7,
        AmPm = 9,
        Hour = 10,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14,
    }

    public partial class GregorianCalendar : Calendar
    {
    }

    public sealed partial class Locale : Java.Lang.Object
    {
        readonly CultureInfo culture;

        Locale(CultureInfo culture)
        {
            this.culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string ToLanguageTag() => culture.Name;

        public override string ToString() => culture.Name.Replace('-', '_');
    }

    public partial class TimeZone : Java.Lang.Object
    {
        readonly TimeZoneInfo zone;

        TimeZone(TimeZoneInfo zone)
        {
            this.zone = zone;
        }

        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);
    }
}
