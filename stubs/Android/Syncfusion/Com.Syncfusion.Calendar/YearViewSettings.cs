// Stand-in of the Syncfusion calendar: YearViewSettings, the look of the year view; it keeps what is set (nothing is drawn).
using Android.Graphics;

namespace Com.Syncfusion.Calendar
{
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
