// Stand-in of Mono.Android: Android.Media.MediaScannerConnection. The media rows are read from the device
// folder's sdcard/ on each query, so a scan has nothing to index: it answers at once with the file's media uri.
namespace Android.Media
{
    public partial class MediaScannerConnection : Java.Lang.Object
    {
        public partial interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }

        public partial interface IMediaScannerConnectionClient : IOnScanCompletedListener
        {
            void OnMediaScannerConnected();
        }

        readonly Android.Content.Context context;
        readonly IMediaScannerConnectionClient client;

        public MediaScannerConnection(Android.Content.Context context, IMediaScannerConnectionClient client)
        {
            this.context = context;
            this.client = client;
        }

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IsConnected = true;
            // Calls OnMediaScannerConnected right away, inside Connect, unlike Android, which
            // calls it later, once the scanner service is bound.
            client?.OnMediaScannerConnected();
        }

        public void Disconnect() => IsConnected = false;

        public void ScanFile(string path, string mimeType)
        {
            if (!IsConnected)
                throw new System.InvalidOperationException("not connected to MediaScannerService");
            client?.OnScanCompleted(path, Android.Content.ContentResolver.MediaUriOf(path));
        }

        public static void ScanFile(Android.Content.Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            if (paths == null)
                return;
            foreach (string path in paths)
                callback?.OnScanCompleted(path, Android.Content.ContentResolver.MediaUriOf(path));
        }
    }
}
