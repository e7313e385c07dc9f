// Stand-in of Mono.Android: Android.Content.ContentUris, ids appended to content URIs.
namespace Android.Content
{
    public partial class ContentUris : Java.Lang.Object
    {
        public static Android.Net.Uri.Builder AppendId(Android.Net.Uri.Builder builder, long id) => builder.AppendEncodedPath(id.ToString());

        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);

        public static long ParseId(Android.Net.Uri contentUri)
        {
            string text = contentUri?.ToString() ?? "";
            string last = text.Substring(text.LastIndexOf('/') + 1);
            return long.TryParse(last, out var id) ? id : -1;
        }
    }
}
