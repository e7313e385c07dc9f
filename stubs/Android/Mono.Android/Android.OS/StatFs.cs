// Stand-in of Mono.Android: Android.OS.StatFs, the real free and total space of a folder's disk.
using System.IO;

namespace Android.OS
{
    public partial class StatFs : Java.Lang.Object
    {
        readonly DriveInfo drive;

        public StatFs(string path)
        {
            Restat(path);
            drive = new DriveInfo(Path.GetFullPath(path));
        }

        public void Restat(string path)
        {
        }

        DriveInfo Drive
        {
            get
            {
                return drive;
            }
        }

        public long BlockSizeLong => 4096;

        public long BlockCountLong => TotalBytes / BlockSizeLong;

        public long AvailableBlocksLong => AvailableBytes / BlockSizeLong;

        public long FreeBlocksLong => FreeBytes / BlockSizeLong;

        public long TotalBytes => Drive.TotalSize;

        public long AvailableBytes => Drive.AvailableFreeSpace;

        public long FreeBytes => Drive.TotalFreeSpace;
    }
}
