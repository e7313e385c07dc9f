// Stand-in of Mono.Android: Android.Content.ContentUris (namespace of the "core" helper, written by "android"
// beside ContentResolver): appends and parses the row id at the end of a content uri.
using System.Globalization;

namespace Android.Content
{
    public partial class ContentUris : Java.Lang.Object
    {
        public static Android.Net.Uri.Builder AppendId(Android.Net.Uri.Builder builder, long id)
            => builder.AppendEncodedPath(id.ToString(CultureInfo.InvariantCulture));

        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
            => AppendId(contentUri.BuildUpon(), id).Build();

        /// <summary>The number at the end of the uri's path, or -1.</summary>
        public static long ParseId(Android.Net.Uri contentUri)
        {
            string last = contentUri.LastPathSegment;
            return last != null && long.TryParse(last, NumberStyles.Integer, CultureInfo.InvariantCulture, out long id) ? id : -1;
        }
    }
}
