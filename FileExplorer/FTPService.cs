/*
 * Gives the file explorer's FTP drive a single FluentFTP AsyncFtpClient for listing folders,
 * deleting, uploading, downloading and signing out. Each operation first awaits
 * ValidateFtpConnectionAsync, which builds the client from the host, user name and password in
 * LauncherAgnosticSettings if needed, connects it, and throws PermissionException when no
 * connection results. Connects, listings and transfers on the client go through a one-slot
 * semaphore, so these FTP commands never overlap across callers. The client is dropped when the
 * FTP settings change, on sign-out and on dispose, so the next operation reconnects with the
 * current settings.
 */
using System.Runtime.CompilerServices;
using Android.Util;
using Android.Widget;
using FluentFTP;
using _Microsoft.Android.Resource.Designer;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Api.Views;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer;

public class FTPService : IDisposable
{
    /// <summary>
    /// Log tag used by the Log.Error calls in listing and deletion.
    /// </summary>
    private static readonly string TAG = "TalmeRexWinX_" + typeof(FTPService).Name;
    public const string FTP_PROTOCOL = "ftp://";


    /// <summary>
    /// Display name of the FTP drive, resolved from resources through mainActivity;
    /// ProcessAndCleanPath also strips it as a path prefix.
    /// </summary>
    public string FtpDriveName => mainActivity.GetString(Resource.String.fileExplorer_ftpDrive);
    private const int SEMAPHORE_SIZE = 1;
    /// <summary>
    /// One-slot lock around the client: connect, listing, delete, upload and download each take it.
    /// Every acquisition is released in a finally block, because a missed release would leave every
    /// later FTP call waiting.
    /// </summary>
    private readonly SemaphoreSlim semaphore = new(SEMAPHORE_SIZE);
    /// <summary>
    /// Stays null until the first validation with a non-empty host. It is set back to null after a
    /// failed validation, a settings change, sign-out and dispose.
    /// </summary>
    private AsyncFtpClient? client = null;
    private MainActivityBase? mainActivity;

    public FTPService(MainActivityBase mainActivity)
    {
        this.mainActivity = mainActivity;
        // Subscribes so that changed FTP credentials drop the current client; Dispose removes this
        // handler.
        this.mainActivity.LauncherAgnosticSettings.FtpServerDataChanged += LauncherAgnosticSettings_FtpServerDataChanged;
    }

    void LauncherAgnosticSettings_FtpServerDataChanged(object? sender, EventArgs e)
    {
        // The client is only disposed here, not reconnected, so the next validation builds a new
        // one from the updated settings.
        DisposeClient();
    }

    /// <summary>
    /// Returns at once if the client exists and is connected. Otherwise it creates and
    /// auto-connects the client when a host name is set. If that gives no connection, it optionally
    /// shows the login dialog, disposes the client and throws PermissionException. A cancelled wait
    /// or connect is caught like any other exception and surfaces as PermissionException with that
    /// exception's message.
    /// </summary>
    public async Task ValidateFtpConnectionAsync(bool showDialog, CancellationToken ct)
    {

        string errorMessage = string.Empty;
        LauncherAgnosticSettings settings = mainActivity.LauncherAgnosticSettings;
        bool result = false;
        try
        {
            if (client is null || !client.IsConnected)
            {
                // try to establish connection if at all previous session was setup
                if (!string.IsNullOrEmpty(settings.FtpHostName))
                {
                    // create new client if initial instance is empty
                    client ??= new AsyncFtpClient(settings.FtpHostName, settings.FtpUsername, settings.FtpPassword);

                    // If another caller is already connecting, this skips a second AutoConnect and
                    // waits for that connect to finish before reading IsConnected.
                    if (!connectionInProgress)
                    {
                        await semaphore.WaitAsync(ct);
                        connectionInProgress = true;

                        try
                        {
                            var profile = await client.AutoConnect(ct);
                        }
                        finally
                        {
                            connectionInProgress = false;
                            semaphore.Release();
                        }
                    }
                    else
                    {
                        // This waiting caller takes the semaphore only to learn that the other
                        // connect has ended, then releases it at once and reads the shared
                        // client's state.
                        await semaphore.WaitAsync(ct);
                        semaphore.Release();
                    }

                    // Read after either branch, so a waiting caller reports the outcome of the
                    // other caller's connect.
                    result = client?.IsConnected ?? false;
                }
            }
            else
            {
                // Already connected: nothing to do and no exception.
                return;
            }
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
        }

        if (!result)
        {
            if (showDialog)
            {
                DirectUserToPersonalizeSettingToLogin();
            }
            // The failed client is discarded so the next call starts from a fresh instance.
            client?.Dispose();
            client = null;

            if (string.IsNullOrEmpty(errorMessage))
            {
                // An empty host reaches this point without any exception, so it gets the
                // host-empty message. A host that was set but still did not connect gets the
                // timed-out message.
                var errorMessageResource = string.IsNullOrEmpty(settings.FtpHostName)
                    ? Resource.String.fileExplorer_ftpHostNameEmptyErrorMessage
                    : Resource.String.fileExplorer_ftpConnectionTimedOutMessage;
                errorMessage = mainActivity.GetString(errorMessageResource);
            }
            // Callers catch PermissionException as the sign of any connection failure.
            throw new Microsoft.Maui.ApplicationModel.PermissionException(errorMessage);
        }
    }

    private void DirectUserToPersonalizeSettingToLogin()
    {
        // On confirmation, opens the Personalize window on the right desktop side in right-to-left
        // layouts and on the left otherwise, tied to the File Explorer ribbon button.
        BaseUtilities.ShowDialogForConfirmation(mainActivity, () =>
        {
            var desktopAffiliation = mainActivity.DeviceConstants.IsRtl ? DesktopAffiliation.Right : DesktopAffiliation.Left;
            mainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", desktopAffiliation, RibbonButtonIds.File_Explorer);
        },
        null, Resource.String.fileExplorer_ftpDrive, Resource.String.fileExplorer_ftpDriveFailedConnectionMessage);

    }

    internal MemoryDetails GetSummary()
    {
        var memory = new MemoryDetails() { FreeTextDescription = FTP_PROTOCOL + mainActivity.LauncherAgnosticSettings.FtpHostName };
        return memory;
    }

    /// <summary>
    /// Turns a drive-prefixed path into a server path. With drive name "FTP", "FTP/docs//a" drops 4
    /// characters to give "docs//a", then "docs/a". Math.Min keeps a path equal to the drive name
    /// from running past its end: "FTP" becomes "". Replace makes one pass, so "///" becomes "//".
    /// </summary>
    private string ProcessAndCleanPath(string inputPath)
    {
        var prefix = FtpDriveName;
        if (inputPath.StartsWith(prefix))
        {
            inputPath = inputPath[Math.Min(inputPath.Length, prefix.Length + 1)..];
        }
        return inputPath.Replace("//", "/");
    }

    /// <summary>
    /// Lists one remote folder as FileExplorerApp items. Only an empty path, the drive root, shows
    /// the login dialog when the connection fails. The validation call sits outside the try, so its
    /// PermissionException keeps its own message.
    /// </summary>
    internal async Task<List<DesktopApp>> GetDriveContentsAsync(CancellationToken ct, string inputPath = "")
    {
        inputPath = ProcessAndCleanPath(inputPath);

        await ValidateFtpConnectionAsync(string.IsNullOrEmpty(inputPath), ct);
        List<DesktopApp> result = new();
        try
        {
            long size;
            FtpListItem[] ftpItems;
            await semaphore.WaitAsync(ct);
            try
            {
                // Only the listing call holds the lock; converting the items happens after
                // release.
                ftpItems = await client.GetListing(inputPath, ct);
            }
            finally
            {
                semaphore.Release();
            }
            // A null listing yields an empty result instead of an error.
            if (ftpItems is null)
            {
                return result;
            }
            foreach (var driveItem in ftpItems)
            {
                bool isFolder = driveItem.Type == FtpObjectType.Directory;
                if (isFolder)
                {
                    // Folders report size 0, so no directory sizes are taken from the listing.
                    size = 0;
                }
                else
                {
                    size = driveItem.Size;
                }
                long modifiedDate = driveItem.Modified.DateTimeInLong();
                // PackageName joins the cleaned path and the item name: "docs" and "a.txt" give
                // "docs/a.txt", and the root gives "/a.txt". Name carries the Ftp media type so
                // later actions can route by medium.
                var desktopApp = new FileExplorerApp
                {
                    PackageName = inputPath + "/" + driveItem.Name,
                    Label = driveItem.Name,
                    SizeInBytes = size,
                    ModifiedDate = modifiedDate,
                    AppType = isFolder ? AppType.SystemFolder : AppType.SystemFile,
                    Name = StorageMediaType.Ftp.ToString()
                };
                result.Add(desktopApp);
            }
        }
        catch (Exception e)
        {
            // Listing and conversion errors are logged, then rethrown as PermissionException.
            Log.Error(TAG, $"GetDriveContentsAsync. Exception: {e}");
            throw new Microsoft.Maui.ApplicationModel.PermissionException("test");
        }
        await Task.Delay(0);
        return result;
    }

    /// <summary>
    /// Deletes each item, folders recursively, holding the lock for the whole batch. Any exception,
    /// including a failed validation, returns Failed. The first failure stops the loop, and items
    /// deleted before it stay deleted. semaphoreAcquired ensures a cancelled or failed wait is not
    /// released.
    /// </summary>
    public async Task<FileActionState> DeleteFilesOrFoldersAsync(List<DesktopApp> selectedFiles, CancellationToken ct)
    {
        bool semaphoreAcquired = false;
        try
        {
            await ValidateFtpConnectionAsync(false, ct);

            await semaphore.WaitAsync(ct);
            semaphoreAcquired = true;
            // Iterates over a snapshot, so changes to the caller's list during the awaits cannot
            // break the enumeration.
            foreach (var item in selectedFiles.ToArray())
            {
                // Stored package names may carry the drive prefix, so they are cleaned the same
                // way as listing paths.
                var itemPath = ProcessAndCleanPath(item.PackageName);
                if (item.AppType == AppType.SystemFolder)
                {
                    await client.DeleteDirectory(itemPath, FtpListOption.Recursive, ct);
                }
                else
                {
                    await client.DeleteFile(itemPath, ct);
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"DeleteFilesOrFoldersAsync. Exception: {e}");
            return FileActionState.Failed;
        }
        finally
        {
            if (semaphoreAcquired)
            {
                semaphore.Release();
            }
        }

        return FileActionState.Succeeded;
    }

    /// <summary>
    /// The None action returns NA without contacting the server. Any other action uploads the same
    /// way, because the action is not passed on.
    /// </summary>
    internal async Task<FileActionState> UploadFileOrFolderAsync(string sourceFilePath, string targetFolderPath, ClipboardExpectedAction expectedAction, string newFileName, bool isFolder, CancellationToken ct)
    {
        if (expectedAction == ClipboardExpectedAction.None)
        {
            return FileActionState.NA;
        }

        if (isFolder)
        {
            return await UploadFolderAsync(sourceFilePath, targetFolderPath, newFileName, ct);
        }
        return await UploadFileAsync(sourceFilePath, targetFolderPath, newFileName, ct);
    }

    /// <summary>
    /// Uploads a local folder into targetFolderPath/newFolderName, where an empty name defaults to
    /// the source folder's last segment. The result is Succeeded whenever UploadDirectory returns,
    /// and exceptions reach the caller.
    /// </summary>
    private async Task<FileActionState> UploadFolderAsync(string sourceFolderPath, string targetFolderPath, string newFolderName, CancellationToken ct)
    {
        await ValidateFtpConnectionAsync(false, ct);
        if (string.IsNullOrEmpty(newFolderName))
        {
            newFolderName = Path.GetFileName(sourceFolderPath);
        }

        await semaphore.WaitAsync(ct);
        try
        {
            // Update mode with FtpRemoteExists.Skip leaves files that already exist on the server
            // untouched. Path.Combine("docs", "photos") gives "docs/photos".
            var statusList = await client.UploadDirectory(sourceFolderPath, Path.Combine(targetFolderPath, newFolderName), FtpFolderSyncMode.Update, FtpRemoteExists.Skip, FtpVerify.None, null, null, ct);
        }
        finally
        {
            semaphore.Release();
        }

        return FileActionState.Succeeded;
    }

    /// <summary>
    /// Uploads one file and overwrites any remote file of the same name. Validation runs outside
    /// the try, so its PermissionException propagates, while upload errors become Failed.
    /// </summary>
    private async Task<FileActionState> UploadFileAsync(string sourceFilePath, string targetFolderPath, string newFileName, CancellationToken ct)
    {
        await ValidateFtpConnectionAsync(false, ct);

        if (string.IsNullOrEmpty(newFileName))
        {
            newFileName = Path.GetFileName(sourceFilePath);
        }

        bool semaphoreAcquired = false;
        try
        {
            await semaphore.WaitAsync(ct);
            semaphoreAcquired = true;
            FtpStatus status = await client.UploadFile(sourceFilePath, Path.Combine(targetFolderPath, newFileName), FtpRemoteExists.Overwrite, false, FtpVerify.None, null, ct);
            // Only FtpStatus.Success counts as Succeeded; every other status maps to Failed.
            return status == FtpStatus.Success ? FileActionState.Succeeded : FileActionState.Failed;
        }
        catch (Exception e)
        {
            return FileActionState.Failed;
        }
        finally
        {
            if (semaphoreAcquired)
            {
                semaphore.Release();
            }
        }
    }

    /// <summary>
    /// Mirrors the upload dispatcher: None returns NA, and folders and files go to separate
    /// helpers.
    /// </summary>
    internal async Task<FileActionState> DownloadFileOrFolderAsync(string sourceFilePath, string targetFolderPath, ClipboardExpectedAction expectedAction, string recommendedFileName, bool isFolder, CancellationToken ct)
    {
        if (expectedAction == ClipboardExpectedAction.None)
        {
            return FileActionState.NA;
        }

        if (isFolder)
        {
            return await DownloadFolderAsync(sourceFilePath, targetFolderPath, recommendedFileName, ct);
        }
        return await DownloadFileAsync(sourceFilePath, targetFolderPath, recommendedFileName, ct);
    }


    /// <summary>
    /// Downloads one remote file to targetFolderPath/newFileName and overwrites a local file of
    /// that name. DownloadFile takes the local path first and the remote path second.
    /// </summary>
    private async Task<FileActionState> DownloadFileAsync(string sourceFilePath, string targetFolderPath, string newFileName, CancellationToken ct)
    {
        await ValidateFtpConnectionAsync(false, ct);

        if (string.IsNullOrEmpty(newFileName))
        {
            newFileName = Path.GetFileName(sourceFilePath);
        }

        bool semaphoreAcquired = false;
        try
        {
            await semaphore.WaitAsync(ct);
            semaphoreAcquired = true;
            FtpStatus status = await client.DownloadFile(Path.Combine(targetFolderPath, newFileName), sourceFilePath, FtpLocalExists.Overwrite, FtpVerify.None, null, ct);
            return status == FtpStatus.Success ? FileActionState.Succeeded : FileActionState.Failed;
        }
        catch (Exception e)
        {
            return FileActionState.Failed;
        }
        finally
        {
            if (semaphoreAcquired)
            {
                semaphore.Release();
            }
        }
    }

    /// <summary>
    /// Downloads a remote folder with FtpLocalExists.Skip, so existing local files are kept. The
    /// result is Succeeded whenever DownloadDirectory returns, and exceptions propagate.
    /// </summary>
    private async Task<FileActionState> DownloadFolderAsync(string sourceFolderPath, string targetFolderPath, string newFolderName, CancellationToken ct)
    {
        await ValidateFtpConnectionAsync(false, ct);
        if (string.IsNullOrEmpty(newFolderName))
        {
            newFolderName = Path.GetFileName(sourceFolderPath);
        }
        await semaphore.WaitAsync(ct);
        try
        {
            var statusList = await client.DownloadDirectory(Path.Combine(targetFolderPath, newFolderName), sourceFolderPath, FtpFolderSyncMode.Update, FtpLocalExists.Skip, FtpVerify.None, null, null, ct);
        }
        finally
        {
            semaphore.Release();
        }
        return FileActionState.Succeeded;
    }

    /// <summary>
    /// Copies one item between local storage and the FTP drive for a folder view, with the progress
    /// bar hidden in finally even when a transfer throws. The destination folder comes from the
    /// view's media type and window id. An action that matches neither case leaves NA, which ends
    /// in the failure toast.
    /// </summary>
    public async Task MoveFileOrFolderBetweenCDriveAndFTPServerAndRefreshFolderViewAsync(IFolderView folderView,
        IFileExplorerAppControl sourceFileAppControl, DataTransferAction action)
    {
        string destinationPackageName = FileExplorerService.GetPackageNameFromWindowIdForDesktopFolder(folderView.NavigationStep.MediaType, folderView.NavigationStep.WindowViewId);

        var moveResult = FileActionState.NA;
        StorageMediaType storageMediaTypeWithAction = StorageMediaType.Files;
        try
        {
            folderView.ShowProgressBar();
            switch (action)
            {
                case DataTransferAction.DownloadFromRemoteDrive:
                    moveResult = await DownloadFileOrFolderAsync(sourceFileAppControl.PackageName, destinationPackageName,
                    ClipboardExpectedAction.Copy, string.Empty, sourceFileAppControl.AppType == AppType.SystemFolder, folderView.GetCancellationToken());
                    // After a download the local Files view is refreshed; after an upload the Ftp
                    // view is refreshed.
                    storageMediaTypeWithAction = StorageMediaType.Files;
                    break;
                case DataTransferAction.UploadToRemoteDrive:
                    moveResult = await UploadFileOrFolderAsync(sourceFileAppControl.PackageName, destinationPackageName,
                          ClipboardExpectedAction.Copy, string.Empty, sourceFileAppControl.AppType == AppType.SystemFolder,
                          folderView.GetCancellationToken());
                    storageMediaTypeWithAction = StorageMediaType.Ftp;
                    break;
            }


            // Only Succeeded triggers a refresh. EmptyFile shows its own toast, and Failed or NA
            // show the generic failure toast.
            if (moveResult == FileActionState.Succeeded)
            {
                mainActivity.FileExplorerService.InvokeConventionalFolderUpdated(storageMediaTypeWithAction, true);
            }
            else if (moveResult == FileActionState.EmptyFile)
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.emptyFileError_message, ToastLength.Long);
            }
            else
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.media_viewer_operation_failed, ToastLength.Long);
            }
        }
        finally
        {
            folderView.HideProgressBar();
        }
    }

    /// <summary>
    /// The client is disposed before the stored host, user name and password are cleared. With an
    /// empty host, the next validation throws the host-empty message instead of connecting.
    /// </summary>
    public void SignOutUser()
    {
        DisposeClient();
        var settings = mainActivity.LauncherAgnosticSettings;

        settings.UpdateFtpHostNameSetting(string.Empty);
        settings.UpdateFtpUserNameSetting(string.Empty);
        settings.UpdateFtpPasswordSetting(string.Empty);
    }

    private void DisposeClient()
    {
        client?.Dispose();
        client = null;
    }

    private bool disposedValue;
    /// <summary>
    /// Set only by the caller holding the semaphore during AutoConnect. Other callers read it to
    /// wait for that connect instead of starting their own.
    /// </summary>
    private bool connectionInProgress;

    /// <summary>
    /// A second call does nothing. On disposal it drops the client, removes the settings handler
    /// and releases the activity reference.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                DisposeClient();
                if (mainActivity is not null)
                {
                    mainActivity.LauncherAgnosticSettings.FtpServerDataChanged -= LauncherAgnosticSettings_FtpServerDataChanged;
                }
                mainActivity = null;
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // There is no finalizer work to run after an explicit Dispose.
        GC.SuppressFinalize(this);
    }
}
