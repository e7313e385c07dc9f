/*
 * Holds a window's placement for JSON storage as a WindowLocation value plus two corner points,
 * kept as four private integers. The public Point properties read and write those integers. Clone
 * and CloneAndUpdate copy all four coordinates along with a location.
 */
namespace Com.TalmeRex.Launcher.WinX.Data
{
    public class WindowViewLocation
    {
        private Utility.WindowLocation windowLocation;
        [Newtonsoft.Json.JsonProperty("windowLocation")]
        public Utility.WindowLocation WindowLocation { 
            // A stored zero location reads back as Center unless both X2 and Y2 are non-zero; for
            // example, zero with X2=100 and Y2=0 still reads as Center.
            get { return (windowLocation == 0 && !(X2 != 0 && Y2 != 0)) ? Utility.WindowLocation.Center : windowLocation; }
            set { windowLocation = value; }
        }

        [Newtonsoft.Json.JsonProperty("x1")]
        private int X1 { get; set; } = 0;
        [Newtonsoft.Json.JsonProperty("x2")]
        private int X2 { get; set; } = 0;
        [Newtonsoft.Json.JsonProperty("y1")]
        private int Y1 { get; set; } = 0;
        [Newtonsoft.Json.JsonProperty("y2")]
        private int Y2 { get; set; } = 0;

        [Newtonsoft.Json.JsonIgnore]
        public Android.Graphics.Point StartPosition { 
            get { return new Android.Graphics.Point(X1, Y1); }
            // Assigning null resets the point to (0,0), and each read builds a new Point from the
            // stored integers.
            set { if(value == null) { X1 = 0; Y1 = 0; } else { X1 = value.X; Y1 = value.Y; } }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Android.Graphics.Point EndPosition {
            get { return new Android.Graphics.Point(X2, Y2); }
            set { if (value == null) { X2 = 0; Y2 = 0; } else { X2 = value.X; Y2 = value.Y; } }
        }

        public override bool Equals(object obj)
        {
            var collation = obj as WindowViewLocation;
            // Compares the getter's effective location, so a stored zero and an explicit Center
            // are equal while the end point is unset.
            if (collation == null) return false;
            else return WindowLocation == collation.WindowLocation
                    && X1 == collation.X1
                    && Y1 == collation.Y1
                    && X2 == collation.X2
                    && Y2 == collation.Y2;
        }
        public WindowViewLocation Clone()
        {
            return new WindowViewLocation()
            {
                WindowLocation = WindowLocation,
                X1 = X1,
                X2 = X2,
                Y1 = Y1,
                Y2 = Y2
            };
        }
        /// <summary>
        /// All coordinates stay zero here, so passing the zero location still reads back as Center.
        /// </summary>
        public static WindowViewLocation Default(Utility.WindowLocation windowLocation = Utility.WindowLocation.Center)
        {
            return new WindowViewLocation()
            {
                WindowLocation = windowLocation
            };
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Copies the coordinates like Clone but takes the given location.
        /// </summary>
        public WindowViewLocation CloneAndUpdate(Utility.WindowLocation windowLocation)
        {
            return new WindowViewLocation()
            {
                WindowLocation = windowLocation,
                X1 = X1,
                X2 = X2,
                Y1 = Y1,
                Y2 = Y2
            };
        }
    }
}
