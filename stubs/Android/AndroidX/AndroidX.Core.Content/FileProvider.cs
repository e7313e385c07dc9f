// Stand-in of AndroidX: AndroidX.Core.Content.FileProvider, which shares the app's files with other
// apps through content:// URIs of the given authority.
using Android.Content;
using AndroidX.StandIn;

namespace AndroidX.Core.Content
{
    public partial class FileProvider : Java.Lang.Object
    {
        public FileProvider()
        {
        }

        /// <summary>content://AUTHORITY/root/PATH for the file (the "root" path of a provider that
        /// shares the whole file system).</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            string path = file.AbsolutePath.Replace('\\', '/');
            var segments = path.Split('/', System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < segments.Length; i++)
                segments[i] = System.Uri.EscapeDataString(segments[i]);
            return Android.Net.Uri.Parse("content://" + authority + "/root/" + string.Join("/", segments));
        }
    }
}
