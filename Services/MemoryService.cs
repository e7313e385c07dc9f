/*
 * Builds the storage list that the launcher shows (RAM, internal disk, removable cards, FTP and
 * OneDrive), reports RAM and disk usage in megabytes, and resolves folder paths for downloads,
 * documents, a recycle bin and settings backups. The constructor keeps the activity and its
 * ActivityManager, which the RAM queries, path lookups and tile building depend on, so calls
 * belong before Dispose, which clears both. GetMomoryDetails chooses RAM when the path is empty
 * and filesystem statistics otherwise, and both routes pass megabyte totals to
 * BaseUtilities.ConvertToMemoryDetails for formatting.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Services;

public class MemoryService : IDisposable
{
    private MainActivityBase mainActivity;
    private ActivityManager? activityManager;
    private bool disposedValue;

    public MemoryService(MainActivityBase mainActivity)
    {
        this.mainActivity = mainActivity;
        this.activityManager = mainActivity.GetSystemService(Android.Content.Context.ActivityService) as ActivityManager;
    }

    /// <summary>
    /// Gives the external storage root, or an empty string if the lookup throws. The SD-card filter
    /// compares against this value and the local backup path is built on it.
    /// </summary>
    private static string CDriveInternalFolder
    {
        get
        {
            try
            {
                return Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            }
            catch
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Reads the system low-memory flag through activityManager, which is null after Dispose or
    /// when the cast in the constructor did not yield an ActivityManager.
    /// </summary>
    public bool IsMemoryLow()
    {
        var mi = new ActivityManager.MemoryInfo();
        activityManager.GetMemoryInfo(mi);
        return mi.LowMemory;
    }


    public string GetLocalDiskRootPath()
    {
        return Android.OS.Environment.DataDirectory.Path;
    }

    public string GetDownloadFolderPath()
    {
        return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
    }

    internal string GetDocumentsFolderPath()
    {
        return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath;
    }

    /// <summary>
    /// A null or empty drivePath selects RAM figures. Any exception from StatFs or the RAM query is
    /// swallowed and yields null, so callers must handle a null result.
    /// </summary>
    internal MemoryDetails GetMomoryDetails(string drivePath)
    {
        try
        {
            if (!string.IsNullOrEmpty(drivePath))
            {
                var stat = new StatFs(drivePath);
                return GetMemoryDetailsFromStats(stat);
            }
            else
            {
                return GetRamInfo();
            }
        }
        catch { }

        return null;
    }

    /// <summary>
    /// Collects removable volume roots from the app's external files directories, each cut down to
    /// its first two path segments. Entries containing "emulated", "self" or "sdcard0" in any
    /// letter case are skipped, as is the internal storage root, so mainly secondary volumes
    /// remain.
    /// </summary>
    private IList<string> GetSDCardPaths()
    {
        var files = mainActivity.GetExternalFilesDirs(null);
        var sdPaths = new List<string>();
        if (files is not null && files.Length > 0)
        {
            foreach (var file in files)
            {
                var path = GetSecondLevelDir(file);
                var pathLower = path.ToLower();
                if (string.IsNullOrWhiteSpace(pathLower)
                    || pathLower.Contains("emulated")
                    || pathLower.Contains("self")
                    || pathLower.Contains("sdcard0"))
                {
                    continue;
                }

                if (path != CDriveInternalFolder)
                {
                    sdPaths.Add(path);
                }
            }
        }

        return sdPaths;
    }

    /// <summary>
    /// Example: "/storage/ABCD-1234/Android/data/pkg/files" is trimmed and split, and
    /// "/storage/ABCD-1234" is returned. A null file, an empty path or fewer than two segments
    /// gives an empty string, which GetSDCardPaths then skips.
    /// </summary>
    private string GetSecondLevelDir(Java.IO.File directory)
    {
        if (directory == null || string.IsNullOrEmpty(directory.AbsolutePath))
        {
            return string.Empty;
        }

        var pathComponenets = directory.AbsolutePath.Trim('/').Split('/');
        if (pathComponenets.Length >= 2)
        {
            return $"/{pathComponenets[0]}/{pathComponenets[1]}";
        }

        return string.Empty;
    }

    /// <summary>
    /// Clears the container and rebuilds it in a fixed order: RAM (id 1, not clickable), internal
    /// disk (id 2), one entry per card (ids from 3), then FTP and OneDrive with the next free ids.
    /// With a null container the list is still built and returned, but no views are created.
    /// </summary>
    public List<MemoryControlData> InitializeMemoryControls(
        MainActivityBase mainActivity,
        LinearLayout memoryControlContainer,
        bool showRam,
        bool showFtp,
        EventHandler onClickCallback)
    {
        memoryControlContainer?.RemoveAllViews();
        // Each title post-increments the letter, so internal storage is "C:" and two cards become
        // "D:" and "E:".
        var driveLetter = 'C';

        //ram
        var memoryControlList = new List<MemoryControlData>();
        if (showRam)
        {

            memoryControlList.Add(new MemoryControlData
            {
                Id = 1,
                ImageResource = Resource.Drawable.memory,
                MemoryControlTitle = mainActivity.GetString(Resource.String.memoryView_ram),
                StorageMediaType = Utility.StorageMediaType.None,
                Clickable = false,
            });
        }


        //Local Drive
        memoryControlList.Add(new MemoryControlData
        {
            Id = 2,
            ImageResource = Resource.Drawable.cDrive,
            MemoryControlTitle = mainActivity.GetString(Resource.String.memoryView_internalMemory) + $" ({driveLetter++}:)",
            DrivePath = GetLocalDiskRootPath(),
            RootFolderPath = CDriveInternalFolder,
            StorageMediaType = Utility.StorageMediaType.Files,
            Clickable = true,
        });

        //SD Card drives
        var sdPaths = GetSDCardPaths();
        // Numbering continues after the internal disk whether or not RAM was added, so id 1 can be
        // absent from the list.
        var nextId = 3;
        foreach (var sdPath in sdPaths)
        {
            memoryControlList.Add(new MemoryControlData
            {
                Id = nextId++,
                ImageResource = Resource.Drawable.drive,
                MemoryControlTitle = mainActivity.GetString(Resource.String.memoryView_externalMemory) + $" ({driveLetter++}:)",
                DrivePath = sdPath,
                RootFolderPath = sdPath,
                StorageMediaType = Utility.StorageMediaType.Files,
                Clickable = true,
            });
        }
        //FTP
        if (showFtp && !mainActivity.LauncherSettings.HideFtpShortcut)
        {
            // Added only when the caller asks for FTP and the launcher setting does not hide it.
            // The root folder path is the FTP service's display name, not a filesystem path, and
            // DrivePath stays empty.
            memoryControlList.Add(new MemoryControlData
            {
                Id = nextId++,
                MemoryControlTitle = mainActivity.FTPService.FtpDriveName,
                RootFolderPath = mainActivity.FTPService.FtpDriveName,
                DrivePath = string.Empty,
                StorageMediaType = Utility.StorageMediaType.Ftp,
                ImageResource = Resource.Drawable.ftpDrive,
                Clickable = true
            });
        }

        //OneDrive           
        if (!mainActivity.LauncherSettings.HideOneDriveShortcut)
        {
            // Unlike FTP, this entry ignores the caller's flags; only the launcher setting can
            // hide it.
            memoryControlList.Add(new MemoryControlData
            {
                Id = nextId++,
                MemoryControlTitle = mainActivity.OneDriveService.OnedriveFolderName,
                RootFolderPath = mainActivity.OneDriveService.OnedriveFolderName,
                DrivePath = string.Empty,
                StorageMediaType = Utility.StorageMediaType.OneDrive,
                ImageResource = Resource.Drawable.onedrive,
                Clickable = true
            });
        }

        if (memoryControlContainer != null)
        {
            foreach (var controlData in memoryControlList)
            {
                var memoryControl = new Views.Controls.MemoryControl(mainActivity);
                memoryControl.Initialize(controlData);
                memoryControlContainer.AddView(memoryControl);

                // Entries marked not clickable, such as RAM, get no handler, and none is attached
                // when the callback is null.
                if (controlData.Clickable && onClickCallback != null)
                    memoryControl.ConfigureAsyncButtonHandlers(onClickCallback);
            }
        }

        return memoryControlList;
    }

    /// <summary>
    /// Every read looks up the package's data directory and creates a "Recycle Bin" folder inside
    /// it when it does not exist yet, then returns the combined path.
    /// </summary>
    public string RecycleBinFolderPath
    {
        get
        {

            var info = mainActivity.ApplicationContext.PackageManager.GetPackageInfo(mainActivity.ApplicationContext.PackageName, (PackageInfoFlags)0);
            var appDataDir = info.ApplicationInfo.DataDir;
            var recycleBinFolder = System.IO.Path.Combine(appDataDir, "Recycle Bin");
            var recycleBinJavaIoFolder = new Java.IO.File(recycleBinFolder);
            if (!recycleBinJavaIoFolder.Exists())
            {
                recycleBinJavaIoFolder.Mkdirs();
            }

            return recycleBinFolder;
        }
    }
    /// <summary>
    /// Local backups sit under Documents/WinXSettingsBackup on external storage, while OneDrive
    /// backups use a top-level folder with that name. A null existence result from OneDrive throws
    /// ApplicationException instead of returning a path, and folders are created only when
    /// createIfNotExistant is set.
    /// </summary>
    public async Task<string> GetLauncherBackupPathAsync(CancellationToken ct, bool createIfNotExistant)
    {
        if (!mainActivity.LauncherSettings.UseOneDriveForBackup)
        {
            // If CDriveInternalFolder came back empty, this becomes
            // "/Documents/WinXSettingsBackup".
            var launcherSettingsBackupFolderDir = $"{CDriveInternalFolder}/Documents/WinXSettingsBackup";
            var folder = new Java.IO.File(launcherSettingsBackupFolderDir);
            if (createIfNotExistant && !folder.Exists())
            {
                folder.Mkdirs();
            }

            return launcherSettingsBackupFolderDir;
        }
        else
        {
            var launcherSettingsBackupFolderDir = "WinXSettingsBackup";
            var folderExists = await mainActivity.OneDriveService.ExistsAsync(ct, launcherSettingsBackupFolderDir);
            if (!folderExists.HasValue)
            {
                throw new System.ApplicationException();
            }

            if (createIfNotExistant && !folderExists.Value)
            {
                await mainActivity.OneDriveService.CreateFileOrFolderAsync(ct, string.Empty, launcherSettingsBackupFolderDir, true);
            }

            return launcherSettingsBackupFolderDir;
        }
    }

    internal MemoryDetails GetRamInfo()
    {
        var mi = new ActivityManager.MemoryInfo();
        activityManager.GetMemoryInfo(mi);

        // Dividing bytes by 1048576 gives whole megabytes, e.g. 4294967296 bytes total becomes
        // 4096.
        var total = (int)(mi.TotalMem / 1048576L);
        var free = (int)(mi.AvailMem / 1048576L);

        return BaseUtilities.ConvertToMemoryDetails(total, free);
    }

    private MemoryDetails GetMemoryDetailsFromStats(StatFs stat)
    {
        // Dividing the block size and the block counts by 1024 each, then multiplying, gives
        // megabytes. Example: 4096-byte blocks become 4, and 2097152 available blocks become 2048,
        // so 2048 * 4 = 8192 MB free. Integer division drops remainders at each step.
        var blockSize = (int)(stat.BlockSizeLong / 1024);
        var availableBlocks = (int)(stat.AvailableBlocksLong / 1024);
        var totalBlocks = (int)(stat.BlockCountLong / 1024);

        var freeSpaceMegs = availableBlocks * blockSize;
        var totalSpaceMegs = totalBlocks * blockSize;
        return BaseUtilities.ConvertToMemoryDetails(totalSpaceMegs, freeSpaceMegs);
    }

    /// <summary>
    /// Clears the cached activity and ActivityManager only on the managed path; later calls that
    /// use them will then fail. A second call does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                activityManager = null;
                mainActivity = null;
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Holds the formatted and raw megabyte figures that BaseUtilities.ConvertToMemoryDetails produces
/// for RAM or a drive.
/// </summary>
public class MemoryDetails
{
    public string Available { get; set; }
    public string Total { get; set; }
    public int FillPercentage { get; set; }
    public int TotalInMB { get; internal set; }
    public int AvailableInMB { get; internal set; }
    public string FreeTextDescription { get; internal set; }
}
