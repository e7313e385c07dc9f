// Stand-in of Mono.Android: Android.OS.Environment. External storage is the device folder's sdcard/.
namespace Android.OS
{
    public partial class Environment : Java.Lang.Object
    {
        public const string MediaMounted = "mounted";

        public static string DirectoryDownloads => "Download";

        public static string DirectoryDocuments => "Documents";

        static Java.IO.File Folder(params string[] parts)
        {
            var dir = Android.Stub.Device.PathOf(parts);
            System.IO.Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public static Java.IO.File ExternalStorageDirectory => Folder("sdcard");

        public static Java.IO.File DataDirectory => Folder("data");

        public static string ExternalStorageState => MediaMounted;

        /// <summary>
        /// Defaults to true here; on Android it is true only when the app holds all-files access.
        /// </summary>
        public static bool IsExternalStorageManager => Android.Stub.Device.Setting("externalStorageManager")?.GetValue<bool>() ?? true;

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => Folder("sdcard", type ?? "");
    }
}
