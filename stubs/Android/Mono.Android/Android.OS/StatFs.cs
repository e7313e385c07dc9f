// Stand-in of Mono.Android: Android.OS.StatFs, the real free and total space of a folder's disk.
using System.IO;

namespace Android.OS
{
    public partial class StatFs : Java.Lang.Object
    {
        readonly DriveInfo drive;

        public StatFs(string path)
        {
            drive = new DriveInfo(Path.GetFullPath(path));
        }

        public long BlockSizeLong => 4096;

        public long BlockCountLong => drive.TotalSize / BlockSizeLong;

        public long AvailableBlocksLong => drive.AvailableFreeSpace / BlockSizeLong;
    }
}
