/*
 * Lists, describes and changes the items shown by a launcher's file explorer across several
 * storage kinds: media-store buckets for images, videos and audio, plain file-system folders,
 * OneDrive, FTP and desktop folders. GetListOfFoldersOrFilesAsync dispatches on StorageMediaType
 * to a per-kind loader, and most loaders finish through Sort, which puts folders first.
 * Conventional paths arrive as breadcrumb text and go through ProcessFolderName, which turns a
 * memory-control title or the recycle-bin label back into a real path. Create, copy, delete,
 * rename and zip operations report a FileActionState and, on success, raise
 * ConventionalFolderUpdated on the UI thread. The instance shares mainActivity, a lazily filled
 * memory-control list and a cached root-folder list that ResetRootLevelFolderList clears.
 */
using Syncfusion.Licensing;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Text.Style;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Microsoft.Maui.ApplicationModel;
using Java.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Util;
using Resource = _Microsoft.Android.Resource.Designer.Resource;
using Stream = System.IO.Stream;

#nullable enable
namespace Com.TalmeRex.Launcher.WinX.FileExplorer
{
    public class FileExplorerService : IDisposable
    {
        #region Field
        /// <summary>
        /// Tag passed to Android.Util.Log so this class's log lines can be filtered together.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + nameof(FileExplorerService);
        /// <summary>
        /// Host activity that supplies resources, services, settings and the content resolver.
        /// Almost every instance member dereferences it with the null-forgiving operator, so it
        /// must be set before use; after Dispose clears it, those members throw
        /// NullReferenceException.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MainActivityBase? mainActivity;

        /// <summary>
        /// Cache filled on the first call to GetListOfRootLevelFolders and kept until
        /// ResetRootLevelFolderList sets it back to null. Without a reset, later changes to the
        /// hide-shortcut settings do not show up in the root listing.
        /// </summary>
        private List<DesktopApp>? rootLevelFolders;
        /// <summary>
        /// Backing field for MemoryControlDataList. A null or empty value makes the property
        /// rebuild it on the next read.
        /// </summary>
        private List<MemoryControlData>? memoryControlDataList;

        /// <summary>
        /// Set by the first Dispose(bool) call so that later calls do nothing.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Counts swallowed listing failures in GetListOfFoldersOrFilesAsync so that only some of
        /// them are reported by email. The count is kept per instance.
        /// </summary>
        private int emailSentCount;
        #endregion

        #region Event
        /// <summary>
        /// Raised through InvokeConventionalFolderUpdated, which posts it to the UI thread after a
        /// create, delete, rename or zip succeeds. The event args carry the storage kind that
        /// changed.
        /// </summary>
        public event StorageMediaTypeEventHandler? ConventionalFolderUpdated;
        public delegate Task EventHandlerAsync(object sender, EventArgs e);

        public delegate void StorageMediaTypeEventHandler(object sender, StorageMediaTypeEventArgs e);
        #endregion

        #region Properties
        /// <summary>
        /// Localized label for the Documents entry that GetListOfRootLevelFolders adds.
        /// </summary>
        private string DocumentsFolderName
        {
            get
            {
                return mainActivity!.GetString(Resource.String.fileExplorer_documentsFolder);
            }
        }

        /// <summary>
        /// Localized label for the Downloads entry that GetListOfRootLevelFolders adds.
        /// </summary>
        private string DownloadFolderName
        {
            get
            {
                return mainActivity!.GetString(Resource.String.fileExplorer_downloadFolder);
            }
        }

        /// <summary>
        /// Localized recycle-bin label. It is used as the breadcrumb prefix in
        /// GetBreadCrumbPathForSystemFolder, and ProcessFolderName turns the exact same text back
        /// into the recycle-bin path, so both sides must read this same property.
        /// </summary>
        public string RecycleBinFolderName
        {
            get
            {
                return mainActivity!.GetString(Resource.String.fileExplorer_recycleBin);
            }
        }

        public string ThisPCFolderName
        {
            get
            {
                return mainActivity!.GetString(Resource.String.fileExplorer_thisPC);
            }
        }


        /// <summary>
        /// Memory-control descriptors whose RootFolderPath and MemoryControlTitle drive the
        /// path-to-breadcrumb translation in both directions. On first read it is built without a
        /// container or click callback. InitializeMemoryControls later replaces it with a list
        /// bound to the UI. An empty result is rebuilt on every read.
        /// </summary>
        public List<MemoryControlData> MemoryControlDataList
        {
            get
            {
                if (memoryControlDataList == null || memoryControlDataList.Count == 0)
                {
                    memoryControlDataList = mainActivity!.MemoryService.InitializeMemoryControls(mainActivity, null, false, true, null);
                }

                return memoryControlDataList!;
            }
            private set
            {
                memoryControlDataList = value;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Takes the host activity by reference and does no other work. The parameter is nullable
        /// in its type, but instance members assume it is non-null.
        /// </summary>
        public FileExplorerService(MainActivityBase? mainActivity)
        {
            this.mainActivity = mainActivity;
        }


        public static bool IsMediaFile(string fileUri)
        {
            return fileUri.StartsWith("content://", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Opens an item by one of three routes: web links go to the browser, content URIs are
        /// parsed into an intent, and everything else is treated as a file-system path and opened
        /// with a view or install intent. Any exception is logged and shown as the generic
        /// file-not-found toast, so callers never see it.
        /// </summary>
        public void OpenFile(string fileUri, string fileName)
        {
            try
            {
                // The "http" prefix check also matches "https" links.
                bool isHttpLink = fileUri.StartsWith("http", StringComparison.OrdinalIgnoreCase);

                if (isHttpLink)
                {
                    BaseUtilities.OpenBrowserAsync(mainActivity!, fileUri, true);
                    return;
                }

                // A path without a content scheme is handled as a plain file.
                if (!IsMediaFile(fileUri))
                {
                    // Conventional file case

                    Java.IO.File androidFile = new(fileUri);

                    // A missing file produces a toast that names it and no intent is started.
                    if (androidFile.Exists())
                    {
                        // The MIME type comes from the file name's extension, not from the file's
                        // contents.
                        string type = MimeHelper.GetMimeType(fileName);

                        Intent? intent;
                        Android.Net.Uri? androidFileUri;

                        // On Android N and later, an APK is exposed through a FileProvider content
                        // URI and launched with the install-package action. Handing a file URI to
                        // another app there raises FileUriExposedException. The authority string
                        // must match a FileProvider registered by the app.
                        if (type.Contains("vnd.android.package-archive") && Build.VERSION.SdkInt >= BuildVersionCodes.N)
                        {
                            androidFileUri = AndroidX.Core.Content.FileProvider.GetUriForFile(mainActivity!, mainActivity!.ApplicationContext!.PackageName + ".com.package.name.provider", androidFile);
                            intent = new Intent(Intent.ActionInstallPackage);
                        }
                        else
                        {
                            // All other files, and APKs on older API levels, use a plain file URI
                            // with the view action.
                            androidFileUri = global::Android.Net.Uri.FromFile(androidFile);
                            intent = new Intent(Intent.ActionView);
                        }

                        // NewTask is set along with the URI grants so that the receiving app can
                        // read and write the exposed URI.
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantPersistableUriPermission | ActivityFlags.GrantWriteUriPermission | ActivityFlags.GrantReadUriPermission);
                        // Sets data and type together, because calling SetData and SetType
                        // separately would each clear the other. The call also normalizes the
                        // scheme and MIME type to lower case.
                        intent.SetDataAndTypeAndNormalize(androidFileUri, type);
                        mainActivity!.TryStartActivity(intent, Resource.String.file_explorer_fileNotExistentError);
                    }
                    else
                    {
                        string fileNonExistentError = string.Format(mainActivity!.GetString(Resource.String.file_explorer_fileNotExistentErrorFormat), androidFile.Name);
                        BaseUtilities.ShowToast(mainActivity!, fileNonExistentError, ToastLength.Long);
                    }
                }
                else
                {
                    // Media file case
                    Intent intent = Intent.ParseUri(fileUri, IntentUriType.None);
                    mainActivity!.TryStartActivity(intent, Resource.String.file_explorer_fileNotExistentError);
                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, $"OpenFile. Error during OpenFile. Exception: {e}");
                BaseUtilities.ShowToast(mainActivity!, Resource.String.file_explorer_fileNotExistentError, ToastLength.Long);
            }
        }

        /// <summary>
        /// Opens a read stream for an item according to its storage kind. For Images the path is a
        /// content URI read through the content resolver, for OneDrive it is fetched by the
        /// OneDrive service, and for Files it is a local path. Every other kind returns null. The
        /// caller owns the returned stream and must dispose it.
        /// </summary>
        public static async Task<Stream?> LoadStreamAsync(MainActivityBase mainActivity, string filePath, StorageMediaType mediaType)
        {
            switch (mediaType)
            {
                case StorageMediaType.Images:
                    {
                        Android.Net.Uri androidUri = Android.Net.Uri.Parse(filePath);
                        //Converting Uri to Stream   
                        Stream? stream = mainActivity.ApplicationContext!.ContentResolver!.OpenInputStream(androidUri);
                        return stream;
                    }
                case StorageMediaType.OneDrive:
                    {
                        Stream? stream = await mainActivity.OneDriveService!.LoadImageFileAsStreamAsync(filePath);
                        return stream;
                    }
                case StorageMediaType.Files:
                    {
                        Stream? stream = System.IO.File.OpenRead(filePath);
                        return stream;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Single entry point for listing a location. None returns the root shortcut list. Every
        /// other kind requires relativePath, and FolderAppControl also requires windowViewId. A
        /// PermissionException is rethrown so the caller can request access. Any other exception is
        /// swallowed, throttled to an occasional report, and turned into an empty list. The result
        /// can be null only when a loader returns null.
        /// </summary>
        public async Task<List<DesktopApp>?> GetListOfFoldersOrFilesAsync(StorageMediaType mediaType, string? relativePath, string? windowViewId, FilesSortOption sortOption, CancellationToken ct = default)
        {
            try
            {
                switch (mediaType)
                {
                    case StorageMediaType.None:
                        {
                            return GetListOfRootLevelFolders(sortOption);
                        }
                    case StorageMediaType.Images:
                    case StorageMediaType.Videos:
                    case StorageMediaType.Audio:
                        {
                            return await GetFolderOrFilesAsync(mediaType, relativePath!, sortOption);
                        }
                    case StorageMediaType.OneDrive:
                        {
                            return await GetOnedriveFolderOrFilesAsync(relativePath!, sortOption);
                        }
                    case StorageMediaType.Ftp:
                        {
                            return await GetFTPlderOrFilesAsync(ct, relativePath!, sortOption);
                        }
                    case StorageMediaType.Files:
                        {
                            return await GetConventionalFilesAsync(relativePath!, sortOption);
                        }
                    case StorageMediaType.FolderAppControl:
                        {
                            return GetDesktopFoldersAndApps(relativePath!, windowViewId!, sortOption);
                        }
                    default:
                        break;
                }
            }
            catch (PermissionException)
            {
                // The permission failure is rethrown unchanged, unlike other errors.
                throw;
            }
            catch (Exception e)
            {
                // Reports only when the counter is a multiple of 20, that is on the 1st, 21st,
                // 41st failure and so on. The counter is incremented after the check, so the first
                // failure is always reported.
                if (emailSentCount % 20 == 0)
                {
                    BaseUtilities.SendEmailForBenignException(mainActivity!, e, $"GetListOfFoldersOrFilesAsync, relativePath={relativePath}, EmailSentCount ={emailSentCount}");
                }

                emailSentCount++;
            }

            // Reached for an unlisted kind or after a swallowed error, so the caller gets an empty
            // list rather than null.
            return new List<DesktopApp>();
        }

        /// <summary>
        /// Strips the media-type name from a window id to recover the desktop folder's package. For
        /// example, "FolderAppControlabc" with FolderAppControl gives "abc". Replace removes every
        /// occurrence of that text, not only a leading one.
        /// </summary>
        public static string GetPackageNameFromWindowIdForDesktopFolder(StorageMediaType mediaType, string windowId)
        {
            return windowId.Replace(mediaType.ToString(), string.Empty);
        }

        /// <summary>
        /// With a non-empty folderName it lists the children of the desktop folder named by the
        /// package in windowViewId. Otherwise it lists top-level desktop items, meaning those with
        /// no ParentId, and leaves widgets out. Ordering by a descending boolean puts folders
        /// first, then labels follow. NameDescending sorts labels descending and every other option
        /// sorts them ascending.
        /// </summary>
        private List<DesktopApp>? GetDesktopFoldersAndApps(string folderName, string windowViewId, FilesSortOption sortOption)
        {
            string packageForDesktopFolder = GetPackageNameFromWindowIdForDesktopFolder(StorageMediaType.FolderAppControl, windowViewId);
            if (!string.IsNullOrEmpty(folderName)) // Desktop folder content
            {
                return sortOption == FilesSortOption.NameDescending ?
                    mainActivity!.AppService!.GetAppsInsideFolder(packageForDesktopFolder)
                    .OrderByDescending(t => t.AppType == AppType.Folder)
                    .ThenByDescending(t => t.Label).ToList()
                    : mainActivity!.AppService!.GetAppsInsideFolder(packageForDesktopFolder)
                    .OrderByDescending(t => t.AppType == AppType.Folder)
                    .ThenBy(t => t.Label).ToList();
            }

            return sortOption == FilesSortOption.NameDescending ?
                        mainActivity!.AppService!.GetDesktopApps()
                            .Where(t => string.IsNullOrEmpty(t.ParentId) && t.AppType != AppType.Widget)
                            .OrderByDescending(t => t.AppType == AppType.Folder)
                            .ThenByDescending(t => t.Label).ToList()
                        : mainActivity!.AppService!.GetDesktopApps()
                            .Where(t => string.IsNullOrEmpty(t.ParentId) && t.AppType != AppType.Widget)
                            .OrderByDescending(t => t.AppType == AppType.Folder)
                            .ThenBy(t => t.Label).ToList();
        }

        /// <summary>
        /// Child count of a desktop folder. A null list from the app service counts as 0.
        /// </summary>
        private int DesktopFolderChildCount(string windowViewId)
        {
            List<DesktopApp>? appPackages = mainActivity!.AppService!.GetAppsInsideFolder(windowViewId);
            return appPackages == null ? 0 : appPackages.Count;
        }

        /// <summary>
        /// Builds the default name for a new item from localized labels: the folder label for
        /// folders, otherwise the file label plus the extension for the chosen type, such as
        /// ".docx" for WordFile. Clashes are resolved later by GetUniqueFileOrFolderPath.
        /// </summary>
        private string GetNewFolderOrFileName(CreateOption createType)
        {
            string newFileLabel = mainActivity!.GetString(Resource.String.file_label);

            return createType switch
            {
                CreateOption.Folder => mainActivity!.GetString(Resource.String.folder_label),
                CreateOption.TxtFile => $"{newFileLabel}.txt",
                CreateOption.WordFile => $"{newFileLabel}.docx",
                CreateOption.ExcelFile => $"{newFileLabel}.xlsx",
                CreateOption.PowerpointFile => $"{newFileLabel}.pptx",
                _ => newFileLabel,
            };
        }

        /// <summary>
        /// Creates a default-named file or folder for Files or OneDrive. Every other storage kind
        /// leaves the state at NA and shows no toast. NoOp shows the already-exists toast and
        /// Failed shows the permission toast. Any exception is reported and returned as Failed.
        /// </summary>
        public async Task<FileActionState> CreateNewFileOrFolderAsync(CancellationToken ct, StorageMediaType mediaType, string relativePath, CreateOption createType)
        {
            string nameOfFileOrFolder = string.Empty;
            try
            {
                FileActionState state = FileActionState.NA;

                switch (mediaType)
                {
                    case StorageMediaType.Files:
                        nameOfFileOrFolder = GetNewFolderOrFileName(createType);

                        bool folder = createType == CreateOption.Folder;
                        // Passing raiseEvent true makes a successful create refresh open views.
                        // The created path is discarded.
                        state = CreateNewConventionalFileOrFolder(relativePath!, nameOfFileOrFolder, folder, true, out _);
                        break;
                    case StorageMediaType.OneDrive:
                        nameOfFileOrFolder = GetNewFolderOrFileName(createType);

                        folder = createType == CreateOption.Folder;
                        // OneDrive creation is delegated to its service with the same default name
                        // and folder flag.
                        state = await mainActivity!.OneDriveService!.CreateFileOrFolderAsync(ct, relativePath!, nameOfFileOrFolder, folder);
                        break;
                }

                if (state == FileActionState.NoOp)
                {
                    BaseUtilities.ShowToast(mainActivity!, Resource.String.folder_view_fileAlreadyExists, ToastLength.Long);
                }
                else if (state == FileActionState.Failed)
                {
                    BaseUtilities.ShowToast(mainActivity!, Resource.String.folder_view_actionFailedDueToPermissions, ToastLength.Long);
                }

                return state;
            }
            catch (Exception e)
            {
                BaseUtilities.SendEmailForBenignException(mainActivity!, e, $"At CreateNewFileOrFolderAsync, mediaType : {mediaType}, relativePath: {relativePath}, nameOfFileOrFolder: {nameOfFileOrFolder}");
                return FileActionState.Failed;
            }
        }

        /// <summary>
        /// Runs the synchronous move or copy on the thread pool, because a recursive folder copy
        /// can take a long time.
        /// </summary>
        public async Task<FileCopyResultData> MoveConventionalFileOrFolderToNewFolderAsync(string packageToMove, string newFolderPackageName, ClipboardExpectedAction expectedAction, string recommendedName, bool raiseEvent = true)
        {
            return await Task.Run(() => MoveConventionalFileOrFolderToNewFolder(packageToMove, newFolderPackageName, expectedAction, recommendedName, raiseEvent));
        }

        /// <summary>
        /// Copies or moves one item into a folder. The destination may be a breadcrumb and is
        /// translated first. A cut into the item's own parent is refused, and so is any transfer
        /// into the item itself or one of its subfolders. A cut deletes the source only after the
        /// copy reports success, so a failed copy leaves the source in place.
        /// </summary>
        private FileCopyResultData MoveConventionalFileOrFolderToNewFolder(string packageToMove, string newFolderPackageName, ClipboardExpectedAction expectedAction, string recommendedName, bool raiseEvent)
        {
            Java.IO.File currentFile = new(packageToMove);
            newFolderPackageName = ProcessFolderName(newFolderPackageName);

            Java.IO.File? currentFolder = currentFile.ParentFile;

            // Only a cut is refused here. Copying into the same folder is allowed and gets a
            // suffixed name such as "name_1" from GetUniqueFileOrFolderPath.
            if (currentFolder!.Path == newFolderPackageName && expectedAction == ClipboardExpectedAction.Cut)
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.app_service_movingTosameLocationMessage, ToastLength.Long);
                return new FileCopyResultData
                {
                    FileActionState = FileActionState.NoOp
                };
            }

            // For example, moving or copying /s/a into /s/a/b is refused, and so is a destination
            // of /s/a itself.
            if (IsDestinationASubfolder(currentFile, newFolderPackageName))
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.file_explorer_moveToSubfolderError, ToastLength.Long);
                return new FileCopyResultData
                {
                    FileActionState = FileActionState.NoOp
                };
            }

            // recommendedName, when not empty, replaces the source's own name at the destination.
            // finalFileLabelName receives the full destination path.
            bool copied = CopyFileOrDirectory(mainActivity!, packageToMove, newFolderPackageName, recommendedName, out string? finalFileLabelName);

            // Deleting the source only after a successful copy keeps a cut from losing data when
            // the copy fails.
            if (copied && expectedAction == ClipboardExpectedAction.Cut)
            {
                DeleteConventionalFileOrFolder(packageToMove, raiseEvent);
            }

            if (copied)
            {
                // FinalFileName is set on both success and failure, so a caller can locate a
                // partial result.
                return new FileCopyResultData
                {
                    FileActionState = FileActionState.Succeeded,
                    FinalFileName = finalFileLabelName
                };
            }
            else
            {
                return new FileCopyResultData
                {
                    FileActionState = FileActionState.Failed,
                    FinalFileName = finalFileLabelName
                };
            }
        }

        /// <summary>
        /// Lets batch callers pass raiseEvent false to skip per-item refreshes and raise a single
        /// event at the end. The event is posted through RunOnUiThread, and any exception thrown
        /// while posting is ignored.
        /// </summary>
        public void InvokeConventionalFolderUpdated(StorageMediaType storageMediaType, bool raiseEvent = true)
        {
            if(!raiseEvent) 
            { 
                return;
            }
            try
            {
                mainActivity!.RunOnUiThread(() =>
                {
                    ConventionalFolderUpdated?.Invoke(this, new StorageMediaTypeEventArgs(storageMediaType));
                });
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Shares the selected items in a way that depends on their storage kind. Desktop folders
        /// allow only apps, and shares them as store-listing links. Other kinds allow at most 10
        /// items. Local files must all be existing regular files and go through the MAUI share
        /// sheet. OneDrive items are shared as generated links. Media items are sent together as
        /// content URIs.
        /// </summary>
        public async Task ShareAsync(List<App> selectedFiles, StorageMediaType mediaType)
        {
            if (mediaType == StorageMediaType.FolderAppControl)
            {
                // One non-app entry in a desktop-folder selection blocks the whole share.
                if (selectedFiles.Any(t => t.AppType != AppType.App))
                {
                    BaseUtilities.ShowToast(mainActivity!, Resource.String.file_explorer_onlyAppsCanBeShared, ToastLength.Long);
                    return;
                }
                // Each app becomes a store-listing URL built from its package name, and all of
                // them go into one text message.
                IEnumerable<string> links = selectedFiles.Select(t => @"https://play.google.com/store/apps/details?id=" + t.PackageName);
                await ShareUrlsAsync(links);
                return;
            }

            // The limit 10 appears both in the message and in the check below, so both must change
            // together. For example, 11 selected items give the toast and share nothing.
            var upperLimitMessage = string.Format(mainActivity!.GetString(Resource.String.folder_view_shareFilesUpperLimitFormat), 10);

            if (selectedFiles.Count > 10)
            {
                BaseUtilities.ShowToast(mainActivity!, upperLimitMessage, ToastLength.Long);
                return;
            }

            if (mediaType == StorageMediaType.Files)
            {
                // A single folder or missing path in the selection stops the whole share.
                if (selectedFiles.Any(t => !CheckSanityOfConventionalFileForSharing(t)))
                {
                    BaseUtilities.ShowToast(mainActivity!, Resource.String.file_explorer_folderCantBeShared, ToastLength.Long);
                    return;
                }

                string shareTitle = mainActivity!.GetString(Resource.String.shareMessageTitle);
                Microsoft.Maui.ApplicationModel.DataTransfer.ShareMultipleFilesRequest shareMessage = new()
                {
                    Title = shareTitle,
                    Files = selectedFiles.Select(t => new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(t.PackageName)).ToList(),
                };

                await Microsoft.Maui.ApplicationModel.DataTransfer.Share.RequestAsync(shareMessage);
            }

            // The Files branch ends up here too, but Files is neither OneDrive nor a media kind,
            // so nothing more happens for it.
            if (mediaType == StorageMediaType.OneDrive)
            {
                List<string> shareLinks = await mainActivity!.OneDriveService!.CreateSharableLinksAsync(selectedFiles, true);
                await ShareUrlsAsync(shareLinks);
            }
            else if (IsMediaRelatedFoldersOrFiles(mediaType))
            {
                // The MIME type is fixed per media kind, for example "image/jpeg" for Images,
                // whatever format the items really have.
                string sharingInentType = GetSharingIntentType(mediaType);
                Intent sharingIntent = new(Intent.ActionSendMultiple);
                sharingIntent.SetType(sharingInentType);

                List<IParcelable?> files = new();

                foreach (App selectedFile in selectedFiles)
                {
                    // An entry whose URI fails to parse is skipped and the rest are still shared.
                    try
                    {
                        Android.Net.Uri? screenshotUri = Android.Net.Uri.Parse(selectedFile.PackageName);
                        files.Add(screenshotUri);
                    }
                    catch
                    {
                    }
                }
                // The chooser is started only when at least one URI survived parsing.
                if (files.Count > 0)
                {
                    sharingIntent.PutParcelableArrayListExtra(Intent.ExtraStream, files);
                    mainActivity!.StartActivity(Intent.CreateChooser(sharingIntent, "Share image using"));
                }
            }
        }

        /// <summary>
        /// Builds one text body from a localized message line followed by one URL per line. Two
        /// URLs therefore give three lines.
        /// </summary>
        private async Task ShareUrlsAsync(IEnumerable<string> urls)
        {
            string shareTitle = mainActivity!.GetString(Resource.String.shareMessageTitle);
            string shareMessage = $"{mainActivity!.GetString(Resource.String.shareMessage)}{System.Environment.NewLine}";
            foreach (var url in urls)
            {
                shareMessage += url + System.Environment.NewLine;
            }

            Microsoft.Maui.ApplicationModel.DataTransfer.ShareTextRequest request = new()
            {
                Text = shareMessage,
                Title = shareTitle
            };

            await Microsoft.Maui.ApplicationModel.DataTransfer.Share.RequestAsync(request);
        }

        /// <summary>
        /// Maps a media kind to the MIME type used by ACTION_SEND_MULTIPLE. Other kinds get an
        /// empty string.
        /// </summary>
        private string GetSharingIntentType(StorageMediaType mediaType)
        {
            return mediaType switch
            {
                StorageMediaType.Images => "image/jpeg",
                StorageMediaType.Audio => "audio/mpeg",
                StorageMediaType.Videos => "video/mp4",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// True only for a path that exists and is a regular file, so directories fail this check.
        /// </summary>
        private bool CheckSanityOfConventionalFileForSharing(App selectedFile)
        {
            Java.IO.File file = new(selectedFile.PackageName);
            return file.Exists() && file.IsFile;
        }

        /// <summary>
        /// Walks from the destination up through each ParentFile until the root, and returns true
        /// when any of them, the destination included, has the same absolute path as the source,
        /// ignoring case. For source /s/a and destination /s/a/b, the walk visits /s/a/b and then
        /// /s/a, which matches. Despite its name, parentFolder is the item being moved.
        /// </summary>
        private bool IsDestinationASubfolder(Java.IO.File parentFolder, string destinationFolder)
        {
            Java.IO.File? folderToCheck = new(destinationFolder);
            while (folderToCheck != null)
            {
                if (string.Equals(folderToCheck.AbsolutePath, parentFolder.AbsolutePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                else
                {
                    folderToCheck = folderToCheck.ParentFile;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses where an item's icon or thumbnail comes from. OneDrive files try a remote
        /// thumbnail. Local and FTP files go to GetFileOrFolderMetaDataAsync. Any other explorer
        /// item tries a media-store thumbnail. Each of these falls back to
        /// GetFileOrFolderMetaDataAsync. A plain desktop folder is described as a desktop folder
        /// with its secure flag. Every other item gets an empty FileMetadata.
        /// </summary>
        public async Task<FileMetadata> GetMetadataAsync(string packageName, DesktopApp app, IAppUniqueInfo? appControl)
        {
            FileMetadata metadata = new();
            if (app is FileExplorerApp feApp)
            {
                if (feApp.StorageMediaType == StorageMediaType.OneDrive && feApp.AppType == AppType.SystemFile)
                {
                    // The thumbnail is requested through the OneDrive service using the item's
                    // unique info. When it returns null, the code below falls back to a generic
                    // icon.
                    Drawable? bitmapDrawable = await mainActivity!.OneDriveService!.GetThumbnailDrawableStartThreadedAsync(packageName, appControl!);

                    if (bitmapDrawable != null)
                    {
                        metadata.BitmapDrawable = bitmapDrawable;
                    }
                    else
                    {
                        metadata = await mainActivity!.FileExplorerService!.GetFileOrFolderMetaDataAsync(feApp.StorageMediaType,
                            feApp.AppType, feApp.PackageName, feApp.IconResource, false, (int)feApp.SizeInBytes);
                    }
                }
                else if ((feApp.StorageMediaType == StorageMediaType.Files || feApp.StorageMediaType == StorageMediaType.Ftp)
                    && feApp.AppType == AppType.SystemFile)
                {
                    metadata = await GetFileOrFolderMetaDataAsync(feApp.StorageMediaType,
                        feApp.AppType, feApp.PackageName, feApp.IconResource, false, (int)feApp.SizeInBytes);
                }
                else
                {
                    // Media-store thumbnails exist only for images and videos. Folders and audio
                    // get null here and fall back to static icons.
                    Drawable? thumbnail = GetThumbnailDrawableFromMedia(mainActivity!, feApp.StorageMediaType, feApp.PackageName, feApp.FileId);
                    if (thumbnail != null)
                    {
                        metadata.BitmapDrawable = thumbnail;
                    }
                    else
                    {
                        metadata = await GetFileOrFolderMetaDataAsync(feApp.StorageMediaType,
                          feApp.AppType, feApp.PackageName, feApp.IconResource, false, (int)feApp.SizeInBytes);
                    }
                }
            }
            else if (app.AppType == AppType.Folder)
            {
                // Plain desktop folders are always described as FolderAppControl, and their child
                // count is worked out inside.
                metadata = await GetFileOrFolderMetaDataAsync(StorageMediaType.FolderAppControl,
              app.AppType, app.PackageName, app.IconResource, app.IsSecure, 0);
            }

            return metadata;
        }


        // folderPath can be of media type for instance: content://media/external/images/media
        // folderPath can be of Files media type for instance: /storage/emulated/0/Download

        public async Task<FileMetadata> GetFileOrFolderMetaDataAsync(StorageMediaType mediaType, AppType appType, string filePath, int initialIconResource = 0, bool isSecure = false, int childCount = 0)
        {
            // Awaiting an already-completed Task.Delay(0) continues synchronously, so the method
            // runs on the caller's thread until its first real await.
            await Task.Delay(0);

            // The settings supply icon choices based on extension and on folder state.
            LauncherSettings s = mainActivity!.LauncherSettings!;
            // The initial true is only returned by the Files-folder branch and the default branch.
            bool isFolder = true;

            switch (mediaType)
            {
                // Media kinds use static icons, folder or file version chosen by IsFolder on the
                // app type.
                case StorageMediaType.Images:
                    {
                        isFolder = IsFolder(appType);
                        int bitmapResource = isFolder ? Resource.Drawable.imageFolder : Resource.Drawable.imageFile;
                        return new FileMetadata { IconResource = bitmapResource, IsFolder = isFolder };
                    }
                case StorageMediaType.Videos:
                    {
                        isFolder = IsFolder(appType);
                        int bitmapResource = isFolder ? Resource.Drawable.videoFolder : Resource.Drawable.videoFile;
                        return new FileMetadata { IconResource = bitmapResource, IsFolder = isFolder };
                    }
                case StorageMediaType.Audio:
                    {
                        isFolder = IsFolder(appType);
                        int bitmapResource = isFolder ? Resource.Drawable.audioFolder : Resource.Drawable.audioFile;
                        return new FileMetadata { IconResource = bitmapResource, IsFolder = isFolder };
                    }

                case StorageMediaType.Files:
                    {
                        Android.Graphics.Bitmap bitmap = null!;
                        Drawable? bitmapDrawable = null;
                        int bitmapResource;

                        // For local files and file shortcuts it tries a real thumbnail for images
                        // and videos, and otherwise falls back to an icon chosen from the file
                        // extension.
                        if (appType == AppType.SystemFile || appType == AppType.SystemFileShortcut)
                        {
                            FileMetadata metadata = new() { IsFolder = false };

                            bitmap = await GetBitmapFromFilesAsync(mainActivity!, filePath, true);
                            if(bitmap != null)
                            {
                                metadata.BitmapDrawable = BaseUtilities.ConvertBitmapToDrawable(mainActivity!, bitmap);
                            }
                            else
                            {
                                metadata.IconResource = s.GetFileImageResourceBasedOnExtension(filePath);
                            }
                            return metadata;
                        }

                        // Folder branch. ListFiles returns null for an unreadable path or one that
                        // is not a directory, and that counts as 0 children.
                        int childrenCount = 0;

                        if (!string.IsNullOrEmpty(filePath))
                        {
                            Java.IO.File androidFile = new(filePath);

                            Java.IO.File[]? children = androidFile.ListFiles();
                            childrenCount = children == null ? 0 : children.Count();

                            // The recycle-bin icon shows full or empty by child count, for example
                            // 3 children give recyleBinFull.
                            if (appType == AppType.RecycleBinFolder)
                            {
                                bitmapResource = childrenCount > 0 ? Resource.Drawable.recyleBinFull : Resource.Drawable.recyleBinEmpty;
                                return new FileMetadata { IconResource = bitmapResource, ChildCount = childrenCount, IsFolder = true };
                            }
                        }
                        else  
                        {
                            // An empty path stands for the This-PC root. Its bitmap comes from the
                            // thisPC drawable and is returned together with the icon fields below.
                            bitmap = BaseUtilities.ConvertDrawableToBitmap(mainActivity!, mainActivity!.GetDrawable(Resource.Drawable.thisPC));
                        }

                        // An initial icon of 0, FullFolder or emptyFolder means the icon is still
                        // to be chosen here. Any other initial icon, such as downloadFolder, is
                        // kept as it is.
                        bool isGenericFolderIcon = initialIconResource == 0
                            || initialIconResource == Resource.Drawable.FullFolder || initialIconResource == Resource.Drawable.emptyFolder;

                        if (isGenericFolderIcon)
                        {
                            // The icon-pack override is tried first, keyed by the path and the
                            // Files kind. Only when it gives nothing does the settings folder icon
                            // apply, with the empty state taken from childrenCount.
                            bitmapDrawable = mainActivity!.IconPackService!.FetchIconBitmap(new AppUniqueInfo(filePath, StorageMediaType.Files.ToString(), null), null);
                            int iconResource = bitmapDrawable == null ?
                               s.GetFolderImageIconResource(appType == AppType.SystemFolderShortcut, childrenCount <= 0, false, out bitmapDrawable) : 0;

                            // Exactly one of the drawable or the resource carries the icon. For
                            // example, with no icon-pack drawable and a settings resource R but no
                            // settings drawable, IconResource is R. With any drawable present,
                            // IconResource is 0.
                            bitmapResource = bitmapDrawable == null ? iconResource : 0;
                        }
                        else
                        {
                            bitmapResource = initialIconResource;
                        }

                        return new FileMetadata
                        {
                            Bitmap = bitmap!,
                            BitmapDrawable = bitmapDrawable,
                            IconResource = bitmapResource,
                            ChildCount = childrenCount,
                            IsFolder = isFolder
                        };
                    }
                // OneDrive: the drive shortcut gets the OneDrive icon, a folder shortcut gets an
                // icon-pack drawable or onedriveFolder, a file gets an extension icon, and
                // anything else gets a settings folder icon whose empty state comes from
                // childCount. IsFolder is false for an empty path, which is the drive root.
                case StorageMediaType.OneDrive:
                    {
                        Drawable? bitmapDrawable;
                        int bitmapResource;

                        if (appType == AppType.SystemFileShortcut)
                        {
                            bitmapResource = Resource.Drawable.onedrive;
                            return new FileMetadata { IconResource = bitmapResource, IsFolder = false };
                        }
                        else if (appType == AppType.SystemFolderShortcut)
                        {
                            bitmapDrawable = mainActivity!.IconPackService!.FetchIconBitmap(new AppUniqueInfo(filePath, StorageMediaType.OneDrive.ToString(), null), null);
                            int iconResource = bitmapDrawable == null ? Resource.Drawable.onedriveFolder : 0;
                            return new FileMetadata { IconResource = iconResource, BitmapDrawable = bitmapDrawable, IsFolder = true };
                        }
                        else if (appType == AppType.SystemFile)
                        {
                            bitmapResource = s.GetFileImageResourceBasedOnExtension(filePath);
                            return new FileMetadata { IconResource = bitmapResource, IsFolder = false };
                        }
                        else
                        {
                            int iconResource = s.GetFolderImageIconResource(false, childCount <= 0, false, out bitmapDrawable);
                            bitmapResource = bitmapDrawable == null ? iconResource : 0;
                        }

                        return new FileMetadata { IconResource = bitmapResource, BitmapDrawable = bitmapDrawable, ChildCount = childCount, IsFolder = !string.IsNullOrEmpty(filePath) };
                    }
                // FTP follows the same rules as OneDrive, with ftpDrive and ftpFolder as the
                // built-in icons.
                case StorageMediaType.Ftp:
                    {
                        Drawable? bitmapDrawable;
                        int bitmapResource;

                        if (appType == AppType.SystemFileShortcut)
                        {
                            bitmapResource = Resource.Drawable.ftpDrive;
                            return new FileMetadata { IconResource = bitmapResource, IsFolder = false };
                        }
                        else if (appType == AppType.SystemFolderShortcut)
                        {
                            bitmapDrawable = mainActivity!.IconPackService!.FetchIconBitmap(new AppUniqueInfo(filePath, StorageMediaType.Ftp.ToString(), null), null);
                            int iconResource = bitmapDrawable == null ? Resource.Drawable.ftpFolder : 0;
                            return new FileMetadata { IconResource = iconResource, BitmapDrawable = bitmapDrawable, IsFolder = true };
                        }
                        else if (appType == AppType.SystemFile)
                        {
                            bitmapResource = s.GetFileImageResourceBasedOnExtension(filePath);
                            return new FileMetadata { IconResource = bitmapResource, IsFolder = false };
                        }
                        else
                        {
                            int iconResource = s.GetFolderImageIconResource(false, childCount <= 0, false, out bitmapDrawable);
                            bitmapResource = bitmapDrawable == null ? iconResource : 0;
                        }

                        return new FileMetadata { IconResource = bitmapResource, BitmapDrawable = bitmapDrawable, ChildCount = childCount, IsFolder = !string.IsNullOrEmpty(filePath) };
                    }
                // Desktop folders count their children through the app service, try an icon-pack
                // drawable keyed by the folder path alone, and then fall back to a settings folder
                // icon that also reflects isSecure. System folders and their shortcuts get the
                // desktopFolder icon. Any other type gets empty metadata.
                case StorageMediaType.FolderAppControl:
                    {
                        if (appType == AppType.Folder)
                        {
                            int childrenCount = DesktopFolderChildCount(filePath);

                            Drawable? bitmapDrawable = mainActivity!.IconPackService!.FetchIconBitmap(new AppUniqueInfo(filePath, null, null), null);

                            int iconResource = bitmapDrawable == null ? s.GetFolderImageIconResource(false, childrenCount <= 0, isSecure, out bitmapDrawable) : 0;
                            int bitmapResource = bitmapDrawable == null ? iconResource : 0;

                            return new FileMetadata { IconResource = bitmapResource, BitmapDrawable = bitmapDrawable, ChildCount = childrenCount, IsFolder = true };
                        }
                        else if (appType == AppType.SystemFolder || appType == AppType.SystemFolderShortcut)
                        {
                            int bitmapResource = Resource.Drawable.desktopFolder;
                            return new FileMetadata { IconResource = bitmapResource, IsFolder = true };
                        }

                        return new();
                    }
                default:
                    // Any other kind passes the caller's icon and child count through unchanged.
                    return new FileMetadata { IconResource = initialIconResource, ChildCount = childCount, IsFolder = isFolder };
            }
        }

        /// <summary>
        /// Turns a real location into breadcrumb text. Media, OneDrive and FTP locations get their
        /// localized root name, then "/" and the relative path, or the root name alone when the
        /// path is empty. A Files path under the recycle bin or under a memory control's root has
        /// that prefix replaced by its label. ProcessFolderName performs the reverse translation.
        /// </summary>
        public string GetBreadCrumbPathForSystemFolder(StorageMediaType mediaType, string packageName)
        {
            if (IsMediaRelatedFoldersOrFiles(mediaType) || mediaType == StorageMediaType.OneDrive || mediaType == StorageMediaType.Ftp)
            {
                return GetFolderName(mainActivity!, mediaType) + (string.IsNullOrEmpty(packageName) ? string.Empty : "/") + packageName;
            }
            else
            {
                if (mediaType == StorageMediaType.Files)
                {
                    string recycleBinFolder = mainActivity!.MemoryService!.RecycleBinFolderPath;
                    // IndexOf(...) == 0 acts as a starts-with test using the current culture's
                    // comparison rules.
                    if (packageName.IndexOf(recycleBinFolder) == 0)
                    {
                        string remaining = packageName[(recycleBinFolder.Length)..];
                        return RecycleBinFolderName + remaining;
                    }
                    else
                    {
                        if (MemoryControlDataList != null)
                        {
                            // The first memory control in list order whose root is a prefix wins.
                            // For example, root "/storage/emulated/0" with title T turns
                            // "/storage/emulated/0/Download" into "T/Download".
                            MemoryControlData? memoryControlData = MemoryControlDataList!.Find(t => packageName.IndexOf(t.RootFolderPath) == 0);
                            if (memoryControlData != null)
                            {
                                string remaining = packageName[(memoryControlData.RootFolderPath.Length)..];
                                return memoryControlData.MemoryControlTitle + remaining;
                            }
                        }
                    }
                }
                else if (mediaType == StorageMediaType.FolderAppControl)
                {
                    // Desktop folders ignore packageName and always get the desktop-folder
                    // breadcrumb.
                    return BaseUtilities.GetFolderAppBreadcrumbPath(mainActivity!, string.Empty, true);
                }

                // A path that matches no prefix is returned unchanged.
                return packageName;
            }
        }

        /// <summary>
        /// Decodes a preview bitmap for a local file according to its extension-based MIME type.
        /// Images are decoded in full and, when getThumbnail is set, scaled to app-icon size.
        /// Videos get a micro or full-screen frame. Other types and any exception give null even
        /// though the return type is non-nullable, so callers compare the result with null.
        /// </summary>
        public static async Task<Android.Graphics.Bitmap> GetBitmapFromFilesAsync(MainActivityBase mainActivity, string fileUri, bool getThumbnail)
        {
            try
            {
                if (MimeHelper.GetMimeType(fileUri).Contains("image"))
                {
                    Android.Graphics.Bitmap thumbnailBitmap = await Android.Graphics.BitmapFactory.DecodeFileAsync(fileUri);
                    bool requiredThumbnail = thumbnailBitmap != null && getThumbnail;
                    return requiredThumbnail ? BaseUtilities.CreateScaledBitmapForAppIcon(mainActivity, thumbnailBitmap, true) : thumbnailBitmap!;
                }
                else if (MimeHelper.GetMimeType(fileUri).Contains("video"))
                {
                    ThumbnailKind thumbnailKind = getThumbnail ?
                        ThumbnailKind.MicroKind : ThumbnailKind.FullScreenKind;

                    return await ThumbnailUtils.CreateVideoThumbnailAsync(fileUri, thumbnailKind);
                }
                else
                {
                    return null!;
                }
            }
            catch
            { 
            }

            return null!;
        }

        /// <summary>
        /// Wraps the thumbnail bitmap in a Drawable, and returns null when no bitmap could be made.
        /// </summary>
        public static async Task<Drawable?> GetThumbnailDrawableFromFilesAsync(MainActivityBase mainActivity, string fileUri)
        {
            Android.Graphics.Bitmap bitmap = await GetBitmapFromFilesAsync(mainActivity, fileUri, true);

            if(bitmap == null)
            {
                return null;
            }
            
            return BaseUtilities.ConvertBitmapToDrawable(mainActivity, bitmap);
        }

        /// <summary>
        /// Reads a media-store thumbnail. Files and Audio return null straight away. From Android Q
        /// on it loads a 640×480 thumbnail from the content URI. Older versions use the legacy
        /// per-id micro thumbnails, which only exist for Images and Videos. Any exception gives
        /// null.
        /// </summary>
        public static Drawable? GetThumbnailDrawableFromMedia(MainActivityBase mainActivity, StorageMediaType mediaType, string fileUri, long fileId)
        {
            if (fileUri == null) return null;

            try
            {
                // Audio and plain files never get a media thumbnail here, and callers then fall
                // back to static icons.
                if (mediaType != StorageMediaType.Files && mediaType != StorageMediaType.Audio)
                {
                    Android.Graphics.Bitmap thumbnail = null!;
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        if (!string.IsNullOrEmpty(fileUri))
                        {
                            Android.Net.Uri uri = Android.Net.Uri.Parse(fileUri);
                            thumbnail = mainActivity!.ApplicationContext!.ContentResolver!.LoadThumbnail(uri, new(640, 480), null);
                        }
                    }
                    else
                    {
                        if (mediaType == StorageMediaType.Images)
                        {
                            thumbnail = Android.Provider.MediaStore.Images.Thumbnails.GetThumbnail(mainActivity!.ApplicationContext!.ContentResolver!, fileId, ThumbnailKind.MicroKind, null);
                        }
                        else if (mediaType == StorageMediaType.Videos)
                        {
                            thumbnail = Android.Provider.MediaStore.Video.Thumbnails.GetThumbnail(mainActivity!.ApplicationContext!.ContentResolver!, fileId, VideoThumbnailKind.MicroKind, null);
                        }
                    }

                    return thumbnail == null ? null : BaseUtilities.ConvertBitmapToDrawable(mainActivity, thumbnail);
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }




        /// <summary>
        /// Decodes the full bitmap of a media-store image from its content URI. Any other kind, and
        /// any exception, gives null.
        /// </summary>
        public static async Task<Android.Graphics.Bitmap?> GetBitmapFromMediaAsync(MainActivityBase mainActivity, StorageMediaType mediaType, string fileUri)
        {
            if (fileUri == null) return null;

            try
            {
                if (mediaType == StorageMediaType.Images)
                {
                    Android.Graphics.Bitmap thumbnailBitmap = null!;
                    if (!string.IsNullOrEmpty(fileUri))
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse(fileUri);
                        Stream? stream = mainActivity!.ApplicationContext!.ContentResolver!.OpenInputStream(uri);
                        thumbnailBitmap = await Android.Graphics.BitmapFactory.DecodeStreamAsync(stream);
                    }
                    return thumbnailBitmap;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
        /// <summary>
        /// Copies a file or a whole folder tree into destDirName without overwriting anything. A
        /// missing source shows a toast and returns false. A file gets a unique name inside the
        /// destination, which is created when needed. A folder gets a unique name, is created, and
        /// then each child is copied recursively under its own name. The result becomes true once
        /// the top-level copy is done, whatever the children's own results. Any exception returns
        /// false.
        /// </summary>
        private static bool CopyFileOrDirectory(MainActivityBase mainActivity, string packageToMoveOrCopy, string destDirName, string recommendedName, out string? finalFileLabelName)
        {
            finalFileLabelName = string.Empty;

            try
            {
                Java.IO.File file = new(packageToMoveOrCopy);
                if (!file.Exists())
                {
                    string fileNonExistentError = string.Format(mainActivity.GetString(Resource.String.file_explorer_fileNotExistentErrorFormat), file.Name);
                    BaseUtilities.ShowToast(mainActivity, fileNonExistentError, ToastLength.Long);
                    return false;
                }

                if (file.IsFile)
                {
                    if (!Directory.Exists(destDirName))
                    {
                        Directory.CreateDirectory(destDirName);
                    }

                    CopyFile(new System.IO.FileInfo(packageToMoveOrCopy), destDirName, recommendedName, out finalFileLabelName);
                }
                else if (file.IsDirectory)
                {
                    // Only the top-level folder takes recommendedName. Children are passed null,
                    // so they keep their own names.
                    string folderLabel = string.IsNullOrEmpty(recommendedName) ? file.Name : recommendedName;
                    string uniqueFolderPath = GetUniqueFileOrFolderPath(destDirName, folderLabel, true);

                    // The full path of the new folder is reported back to the caller.
                    finalFileLabelName = uniqueFolderPath;

                    Java.IO.File destinationFolder = new(uniqueFolderPath);
                    destinationFolder.Mkdirs();

                    // When Mkdirs could not create the folder, the copy stops before touching any
                    // child.
                    if (!destinationFolder.Exists())
                    {
                        return false;
                    }

                    Java.IO.File[]? files = file.ListFiles();
                    if (files != null)
                    {
                        foreach (Java.IO.File subFile in files)
                        {
                            CopyFileOrDirectory(mainActivity, subFile.AbsolutePath, destinationFolder.AbsolutePath, null!, out _);
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies one file into the destination under a free name, with overwrite disabled, then
        /// runs a media scan on the new path so media-store listings pick it up.
        /// </summary>
        private static void CopyFile(FileInfo file, string destDirName, string recommendedName, out string? finalFileLabelName)
        {
            string fileLabel = string.IsNullOrEmpty(recommendedName) ? file.Name : recommendedName;
            finalFileLabelName = GetUniqueFileOrFolderPath(destDirName, fileLabel, false);

            file.CopyTo(finalFileLabelName, false);

            SingleMediaScanner scanner = new(finalFileLabelName, false);
            scanner.Scan();
        }

        /// <summary>
        /// Finds a path that does not exist yet, trying the plain name first and then a suffixed
        /// form. Files keep their extension after the suffix: with Report.txt and Report_1.txt
        /// present, "Report.txt" becomes Report_2.txt. Folders take the suffix at the end: with a
        /// and a_1 present, "a" becomes a_2. Only the name parts of the FileInfo are used, so its
        /// relative base directory does not matter.
        /// </summary>
        private static string GetUniqueFileOrFolderPath(string directoryName, string fileOrFolderName, bool ForFolder)
        {
            if (!ForFolder)
            {
                FileInfo finalFileLabelName;
                FileInfo file = new(fileOrFolderName);
                int duplicateCopyFileName = 0;
                do
                {
                    string extension = file.Extension;

                    string fileLabelName = string.IsNullOrEmpty(extension) ? file.Name : file.Name.Replace(extension, string.Empty);
                    string filelabelPath = System.IO.Path.Combine(directoryName, fileLabelName + (duplicateCopyFileName == 0 ? string.Empty : $"_{duplicateCopyFileName}") + extension);
                    finalFileLabelName = new(filelabelPath);

                    duplicateCopyFileName++;
                } while (finalFileLabelName.Exists);

                return finalFileLabelName.FullName;
            }
            else
            {
                int duplicateCopyFileName = 0;

                Java.IO.File destinationFolder;
                string destinationFolderLabelPath;
                do
                {
                    destinationFolderLabelPath = System.IO.Path.Combine(directoryName, fileOrFolderName + (duplicateCopyFileName == 0 ? string.Empty : $"_{duplicateCopyFileName}"));
                    duplicateCopyFileName++;

                    destinationFolder = new(destinationFolderLabelPath);
                } while (destinationFolder.Exists());

                return destinationFolderLabelPath;
            }
        }



        /// <summary>
        /// Media-store column holding the album or bucket name for each media kind, or null for
        /// other kinds.
        /// </summary>
        private static string? GetBucketDisplayNameColumn(StorageMediaType mediaType)
        {
            return mediaType switch
            {
                StorageMediaType.Images => Android.Provider.MediaStore.Images.Media.InterfaceConsts.BucketDisplayName,
                StorageMediaType.Videos => Android.Provider.MediaStore.Video.Media.InterfaceConsts.BucketDisplayName,
                StorageMediaType.Audio => Android.Provider.MediaStore.Audio.Media.InterfaceConsts.BucketDisplayName,
                _ => null,
            };
        }

        /// <summary>
        /// Column lists read by position elsewhere: [0] display name, [1] id, [2] date, [3] size,
        /// [4] bucket name. OrderingParamForCategoryItems and GetCategoryItems depend on this
        /// order, so it must not change. Before Android Q, audio uses DateAdded at [2] and has no
        /// bucket column.
        /// </summary>
        private static string[]? GetColumProjections(StorageMediaType mediaType)
        {
            switch (mediaType)
            {
                case StorageMediaType.Images:
                    {
                        return new string[]
                        {
                             Android.Provider.MediaStore.Images.Media.InterfaceConsts.DisplayName
                            ,Android.Provider.MediaStore.Images.Media.InterfaceConsts.Id
                            ,Android.Provider.MediaStore.Images.Media.InterfaceConsts.DateTaken
                            ,Android.Provider.MediaStore.Images.Media.InterfaceConsts.Size
                            ,Android.Provider.MediaStore.Images.Media.InterfaceConsts.BucketDisplayName
                        };
                    }
                case StorageMediaType.Videos:
                    {
                        return new string[]
                        {
                             Android.Provider.MediaStore.Video.Media.InterfaceConsts.DisplayName
                            ,Android.Provider.MediaStore.Video.Media.InterfaceConsts.Id
                            ,Android.Provider.MediaStore.Video.Media.InterfaceConsts.DateTaken
                            ,Android.Provider.MediaStore.Video.Media.InterfaceConsts.Size
                            ,Android.Provider.MediaStore.Video.Media.InterfaceConsts.BucketDisplayName
                        };
                    }
                case StorageMediaType.Audio:
                    {
                        if (IsAudioDatabaseOldStyle())
                        {
                            return new string[]
                            {
                             Android.Provider.MediaStore.Audio.Media.InterfaceConsts.DisplayName
                            ,Android.Provider.MediaStore.Audio.Media.InterfaceConsts.Id
                            ,Android.Provider.MediaStore.Audio.Media.InterfaceConsts.DateAdded
                            ,Android.Provider.MediaStore.Video.Media.InterfaceConsts.Size
                            };
                        }
                        else
                        {
                            return new string[]
                            {
                             Android.Provider.MediaStore.Audio.Media.InterfaceConsts.DisplayName
                            ,Android.Provider.MediaStore.Audio.Media.InterfaceConsts.Id
                            ,Android.Provider.MediaStore.Audio.Media.InterfaceConsts.DateTaken
                            ,Android.Provider.MediaStore.Video.Media.InterfaceConsts.Size
                            ,Android.Provider.MediaStore.Audio.Media.InterfaceConsts.BucketDisplayName
                            };
                        }
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Collection URI on external storage for each media kind, or null for other kinds.
        /// </summary>
        private static Android.Net.Uri? GetMediaFileUri(StorageMediaType mediaType)
        {
            return mediaType switch
            {
                StorageMediaType.Images => Android.Provider.MediaStore.Images.Media.ExternalContentUri,
                StorageMediaType.Videos => Android.Provider.MediaStore.Video.Media.ExternalContentUri,
                StorageMediaType.Audio => Android.Provider.MediaStore.Audio.Media.ExternalContentUri,
                _ => null,
            };
        }

        /// <summary>
        /// True below Android 10 (Q). On those versions audio is listed without album buckets.
        /// </summary>
        public static bool IsAudioDatabaseOldStyle()
        {
            return Build.VERSION.SdkInt < BuildVersionCodes.Q;
        }

        /// <summary>
        /// Localized root names used for the root entries and for breadcrumbs. Files and None get
        /// null.
        /// </summary>
        private static string? GetFolderName(MainActivityBase mainActivity, StorageMediaType mediaType)
        {
            return mediaType switch
            {
                StorageMediaType.Images => mainActivity.GetString(Resource.String.startView_imagesButtonText),
                StorageMediaType.Videos => mainActivity.GetString(Resource.String.fileExplorer_videoFolder),
                StorageMediaType.Audio => mainActivity.GetString(Resource.String.fileExplorer_audioFolder),
                StorageMediaType.OneDrive => mainActivity.GetString(Resource.String.fileExplorer_onedriveFolder),
                StorageMediaType.Ftp => mainActivity.GetString(Resource.String.fileExplorer_ftpDrive),
                StorageMediaType.FolderAppControl => mainActivity.GetString(Resource.String.fileExplorer_desktopFolder),
                _ => null
            };
        }

        /// <summary>
        /// OneDrive contents come from its service and are ordered through Sort.
        /// </summary>
        private async Task<List<DesktopApp>> GetOnedriveFolderOrFilesAsync(string filePath, FilesSortOption sortOption)
        {
            List<DesktopApp> toReturn = await mainActivity!.OneDriveService!.GetDriveContentsAsync(filePath);
            return Sort(toReturn, sortOption)!;
        }

        /// <summary>
        /// FTP contents come from its service, honoring the cancellation token, and are ordered
        /// through Sort.
        /// </summary>
        private async Task<List<DesktopApp>> GetFTPlderOrFilesAsync(CancellationToken ct, string filePath, FilesSortOption sortOption)
        {
            List<DesktopApp> toReturn = await mainActivity!.FTPService!.GetDriveContentsAsync(ct, filePath);
            return Sort(toReturn, sortOption)!;
        }

        /// <summary>
        /// Lists a local folder. Missing storage permission throws PermissionException, which the
        /// dispatcher rethrows. So does unmounted storage or a path that is not a directory, so
        /// these cases reach the caller instead of becoming an empty list. The breadcrumb is
        /// translated before listing.
        /// </summary>
        private async Task<List<DesktopApp>?> GetConventionalFilesAsync(string filePath, FilesSortOption sortOption)
        {
            if (!mainActivity!.PermissionsManager!.CheckWriteStoragePermission(PermissionsManager.StoragePermissionRequestIdFromFileExplorer))
            {
                throw new PermissionException("PermissionDenied");
            }

            if (Android.OS.Environment.ExternalStorageState == Android.OS.Environment.MediaMounted)
            {
                string processedFolder = ProcessFolderName(filePath);
                Java.IO.File folder = new(processedFolder);

                if (folder != null && folder.IsDirectory)
                {
                    var childFiles = await folder.ListFilesAsync();
                    return Convert(childFiles!, sortOption);
                }
            }

            throw new PermissionException("Folder does not exist");
        }

        /// <summary>
        /// Creates a file or folder under a translated parent, picking a free name first. Empty
        /// inputs return NA. Folders are created with Mkdirs. Files get template bytes when
        /// GetByteArrayToWriteForNewFile has some, and are otherwise created empty. Success is
        /// judged by whether the path exists afterwards, and newPath is set even when creation
        /// fails.
        /// </summary>
        public FileActionState CreateNewConventionalFileOrFolder(string filePath, string newFileOrFolderName, bool folder, bool raiseEvent, out string newPath)
        {
            newPath = string.Empty;
            if (string.IsNullOrEmpty(newFileOrFolderName) || string.IsNullOrEmpty(filePath))
            {
                return FileActionState.NA;
            }

            string processedFolder = ProcessFolderName(filePath);
            string createdFilePath = GetUniqueFileOrFolderPath(processedFolder, newFileOrFolderName, folder);
            newPath = createdFilePath;

            Java.IO.File androidFile = new(createdFilePath);
            // Because the name was just made unique, this check is true only if the path appeared
            // in between.
            if (androidFile.Exists())
            {
                return FileActionState.NoOp;
            }

            if (folder)
            {
                androidFile.Mkdirs();
            }
            else
            {
                byte[]? bytesToWrite = GetByteArrayToWriteForNewFile(createdFilePath);
                if (bytesToWrite != null)
                {
                    System.IO.File.WriteAllBytes(createdFilePath, bytesToWrite);
                }
                else
                {
                    androidFile.CreateNewFile();
                }
            }

            if (androidFile.Exists())
            {
                InvokeConventionalFolderUpdated(StorageMediaType.Files, raiseEvent);
                return FileActionState.Succeeded;
            }
            else
            {
                return FileActionState.Failed;
            }
        }

        /// <summary>
        /// Writes the content as UTF-8. Empty or null content falls back to the template for the
        /// file's type, and a type with no template leaves the file untouched.
        /// </summary>
        public void WriteToFile(string filePath, string content)
        {
            byte[]? bytesToWrite = GetByteArrayToWriteForNewFile(filePath, content);
            if (bytesToWrite != null)
            {
                System.IO.File.WriteAllBytes(filePath, bytesToWrite);
            }
        }

        public static byte[]? GetByteArrayToWriteForNewFile(string fileName, string? content = null)
        {
            // The using declaration disposes the memory stream after ToArray has copied it out.
            using var stream = GetMemoryStreamToWriteForNewFile(fileName, content);

            return stream?.ToArray();
        }

        /// <summary>
        /// Picks the initial bytes for a new file in this order: the given text, a fixed line for
        /// text/plain, or an embedded blank Office template matched by MIME type. Null means no
        /// template, and the caller creates an empty file.
        /// </summary>
        public static MemoryStream? GetMemoryStreamToWriteForNewFile(string fileName, string? content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(content);
                return new MemoryStream(bytes);
            }

            string mimeType = MimeHelper.GetMimeType(fileName);
            if (mimeType == "text/plain")
            {
                byte[] bytes = Encoding.UTF8.GetBytes("New Text File");
                return new MemoryStream(bytes);
            }

            string resourceName = string.Empty;

            // Office types are recognized by substrings of their OpenXML MIME types. Each one maps
            // to a blank template embedded in this assembly.
            if (mimeType.Contains("officedocument.spreadsheetml.sheet"))
            {
                resourceName = "Com.TalmeRex.Launcher.WinX.Api.Utility.EmbeddedResources.Book1.xlsx";
            }
            else if (mimeType.Contains("officedocument.wordprocessingml.document"))
            {
                resourceName = "Com.TalmeRex.Launcher.WinX.Api.Utility.EmbeddedResources.Doc1.docx";
            }
            else if (mimeType.Contains("officedocument.presentationml.presentation"))
            {
                resourceName = "Com.TalmeRex.Launcher.WinX.Api.Utility.EmbeddedResources.Presentation1.pptx";
            }

            if (!string.IsNullOrEmpty(resourceName))
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                using System.IO.Stream resourceStream = assembly.GetManifestResourceStream(resourceName)!;

                return resourceStream.GetMemoryStream();
            }

            return null;
        }

        /// <summary>
        /// Zips or unzips the item at its path. Success refreshes open views, and failure shows the
        /// generic error toast.
        /// </summary>
        public void ZipOrUnzipFile(IAppUniqueInfo selectedFile, bool zip)
        {
            bool operationResult;
            if (zip)
            {
                operationResult = ZipUtility.TryZip(selectedFile.PackageName!);
            }
            else
            {
                operationResult = ZipUtility.TryUnzip(selectedFile.PackageName!);
            }

            if (operationResult)
            {
                InvokeConventionalFolderUpdated(StorageMediaType.Files);
            }
            else
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.unknownError_message, ToastLength.Long);
            }
        }

        /// <summary>
        /// Deletes a file or a whole folder after translating a breadcrumb path. An empty path
        /// gives NA and a missing one gives NoOp. A media scan then drops the path from media-store
        /// listings, and success is judged by the path no longer existing. Exceptions are reported
        /// and return Failed.
        /// </summary>
        public FileActionState DeleteConventionalFileOrFolder(string filePath, bool raiseEvent)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return FileActionState.NA;
                }

                string processedFolder = ProcessFolderName(filePath);

                Java.IO.File androidFile = new(processedFolder);
                // Read before the delete, because a deleted path no longer reports itself as a
                // directory, and the scanner needs to know.
                bool isDirectory = androidFile.IsDirectory;
                if (!androidFile.Exists())
                {
                    return FileActionState.NoOp;
                }

                if (isDirectory)
                {
                    FileUtilities.DeleteDirectory(processedFolder);
                }
                else
                {
                    androidFile.Delete();
                }

                SingleMediaScanner scanner = new(processedFolder, isDirectory);
                scanner.Scan();

                FileActionState state = androidFile.Exists() ? FileActionState.Failed : FileActionState.Succeeded;
                InvokeConventionalFolderUpdated(StorageMediaType.Files, raiseEvent);
                return state;
            }
            catch (Exception e)
            {
                BaseUtilities.SendEmailForBenignException(mainActivity!, e, "DeleteConventionalFileOrFolder, Delete failed. filePath: " + filePath);
                return FileActionState.Failed;
            }
        }

        /// <summary>
        /// Media-store kinds, which list buckets and content URIs instead of paths.
        /// </summary>
        public static bool IsMediaRelatedFoldersOrFiles(StorageMediaType media)
        {
            return media == StorageMediaType.Audio || media == StorageMediaType.Videos || media == StorageMediaType.Images;
        }

        /// <summary>
        /// Kinds offered as quick-access roots: the media kinds plus desktop folders.
        /// </summary>
        public static bool AreQuickAccessFilesOrFolders(StorageMediaType media)
        {
            return media == StorageMediaType.Audio || media == StorageMediaType.Videos || media == StorageMediaType.Images || media == StorageMediaType.FolderAppControl;
        }

        public static bool IsFolder(App app)
        {
            return IsFolder(app.AppType);
        }

        /// <summary>
        /// Folder-like types. The recycle bin counts as a folder.
        /// </summary>
        public static bool IsFolder(AppType appType)
        {
            return appType == AppType.Folder || appType == AppType.SystemFolder || appType == AppType.SystemFolderShortcut || appType == AppType.RecycleBinFolder;
        }

        /// <summary>
        /// A folder shortcut counts as special only when it carries one of the built-in location
        /// icons, such as Documents or the recycle bin.
        /// </summary>
        public static bool IsASpecialSystemFolder(AppType appType, int folderIconResource)
        {
            return appType == AppType.SystemFolderShortcut && (
                folderIconResource == Resource.Drawable.documentsFolder ||
                folderIconResource == Resource.Drawable.desktopFolder || folderIconResource == Resource.Drawable.audioFolder ||
                folderIconResource == Resource.Drawable.downloadFolder || folderIconResource == Resource.Drawable.imageFolder ||
                folderIconResource == Resource.Drawable.videoFolder || folderIconResource == Resource.Drawable.thisPC ||
                folderIconResource == Resource.Drawable.recyleBinEmpty || folderIconResource == Resource.Drawable.recyleBinFull);
        }

        /// <summary>
        /// Shortcut-like types. The recycle bin counts as a shortcut too.
        /// </summary>
        public static bool IsShortcut(AppType appType)
        {
            return appType == AppType.Shortcut || appType == AppType.SystemFileShortcut || appType == AppType.SystemFolderShortcut || appType == AppType.RecycleBinFolder;
        }

        /// <summary>
        /// Rebuilds the memory controls inside the given container with a click callback. The
        /// result replaces the lazily built list used for path translation.
        /// </summary>
        public void InitializeMemoryControls(Android.Widget.LinearLayout memoryControlContainer, EventHandler onClickCallback)
        {
            MemoryControlDataList = mainActivity!.MemoryService!.InitializeMemoryControls(mainActivity!, memoryControlContainer, false, true, onClickCallback);
        }

        /// <summary>
        /// Reverse of GetBreadCrumbPathForSystemFolder. Text exactly equal to the recycle-bin label
        /// becomes its path. Text that starts with a memory control's title has that title replaced
        /// by its root, so "T/Download" with root "/storage/emulated/0" becomes
        /// "/storage/emulated/0/Download". Anything else, such as a path that is already absolute,
        /// is returned unchanged.
        /// </summary>
        private string ProcessFolderName(string breadCrumbPath)
        {
            string newPath = string.Empty;
            bool isConverted = false;

            // Only an exact match is translated here. Longer text starting with the label goes on
            // to the memory-control lookup.
            if (breadCrumbPath == RecycleBinFolderName)
            {
                return mainActivity!.MemoryService!.RecycleBinFolderPath;
            }

            // Reading the property can build the memory-control list lazily at this point.
            if (MemoryControlDataList != null)
            {
                MemoryControlData? memoryControlData = MemoryControlDataList!.Find(t => breadCrumbPath.IndexOf(t.MemoryControlTitle) == 0);
                if (memoryControlData != null)
                {
                    var remaining = breadCrumbPath[(memoryControlData.MemoryControlTitle.Length)..];
                    newPath = memoryControlData.RootFolderPath + remaining;
                    isConverted = true;
                }
            }

            if (!isConverted)
            {
                newPath = breadCrumbPath;
            }

            return newPath;
        }

        /// <summary>
        /// Turns a directory listing into explorer items. A folder becomes a SystemFolder with no
        /// size, and a file becomes a SystemFile carrying its byte length. Each item keeps its
        /// absolute path as PackageName and the Java last-modified time in milliseconds. FileId is
        /// set to 1 for every item. The list then goes through Sort.
        /// </summary>
        private List<DesktopApp>? Convert(Java.IO.File[] files, FilesSortOption sortOption)
        {
            List<DesktopApp> parcels = new();
            if (files != null)
            {
                foreach (Java.IO.File solidObject in files)
                {
                    FileExplorerApp item = new()
                    {
                        FileId = 1,
                        Label = solidObject.Name,
                        PackageName = solidObject.AbsolutePath,
                        AppType = AppType.SystemFolder,
                        Name = StorageMediaType.Files.ToString(),

                    };

                    if (!solidObject.IsDirectory)
                    {
                        item.SizeInBytes = solidObject.Length();
                        item.AppType = AppType.SystemFile;
                    }

                    item.ModifiedDate = solidObject.LastModified();

                    parcels.Add(item);
                }
            }

            return Sort(parcels, sortOption);
        }

        /// <summary>
        /// Puts folders before files, then orders by name, date or size in either direction. Date
        /// and size are read only from FileExplorerApp items, and other items get a null key that
        /// sorts before any value when ascending. An unknown option returns the same list instance
        /// unsorted, and a null input returns null.
        /// </summary>
        public static List<DesktopApp>? Sort(List<DesktopApp> desktopApps, FilesSortOption sortOption)
        {
            if (desktopApps != null)
            {
                return sortOption switch
                {
                    FilesSortOption.NameAscending =>
                    desktopApps
                    .OrderByDescending(t => IsFolder(t))
                    .ThenBy(t => t.Label).ToList(),

                    FilesSortOption.NameDescending =>
                    desktopApps
                    .OrderByDescending(t => IsFolder(t))
                    .ThenByDescending(t => t.Label).ToList(),

                    FilesSortOption.DateAscending =>
                    desktopApps
                    .OrderByDescending(t => IsFolder(t))
                    .ThenBy(t => (t as FileExplorerApp)?.ModifiedDate).ToList(),

                    FilesSortOption.DateDescending =>
                    desktopApps
                    .OrderByDescending(t => IsFolder(t))
                    .ThenByDescending(t => (t as FileExplorerApp)?.ModifiedDate).ToList(),

                    FilesSortOption.SizeAscending =>
                    desktopApps
                    .OrderByDescending(t => IsFolder(t))
                    .ThenBy(t => (t as FileExplorerApp)?.SizeInBytes).ToList(),

                    FilesSortOption.SizeDescending =>
                    desktopApps
                    .OrderByDescending(t => IsFolder(t))
                    .ThenByDescending(t => (t as FileExplorerApp)?.SizeInBytes).ToList(),

                    _ => desktopApps,
                };
            }

            return null;
        }

        /// <summary>
        /// Lists media-store content after two permission checks, each of which throws
        /// PermissionException when it fails. An empty album lists the buckets, except for audio
        /// before Android Q, which lists every track. A non-empty album lists the items in that
        /// bucket.
        /// </summary>
        private async Task<List<DesktopApp>?> GetFolderOrFilesAsync(StorageMediaType mediaType, string albumToShow, FilesSortOption sortOption)
        {
            if (!mainActivity!.PermissionsManager!.CheckWriteStoragePermission(PermissionsManager.StoragePermissionRequestIdFromFileExplorer))
            {
                throw new PermissionException("PermissionDenied");
            }

            if (IsMediaRelatedFoldersOrFiles(mediaType) && !mainActivity!.PermissionsManager!.CheckAccessMediaLocationPermission(PermissionsManager.AccessMediaLocationPermissionRequestIdFromFileExplorer))
            {
                throw new PermissionException("PermissionDenied");
            }

            // The queries run on the thread pool. Task.Run unwraps the inner task that is
            // returned, and because the callbacks fire synchronously that task has already
            // completed.
            Task< List<DesktopApp>> populationTask = Task.Run(() =>
            {
                var completionSource = new TaskCompletionSource<List<DesktopApp>>();

                if (string.IsNullOrEmpty(albumToShow))
                {
                    if (IsAudioDatabaseOldStyle() && mediaType == StorageMediaType.Audio)
                    {
                        GetCategoryItems(mediaType, albumToShow, sortOption, (List<DesktopApp> s) => completionSource.TrySetResult(s));
                    }
                    else
                    {
                        GetCategories(mediaType, sortOption, (List<DesktopApp> s) => completionSource.TrySetResult(s));
                    }
                }
                else
                {
                    GetCategoryItems(mediaType, albumToShow, sortOption, (List<DesktopApp> s) => completionSource.TrySetResult(s));
                }

                return completionSource.Task;
            });

            return await populationTask;
        }

        #region Category

        /// <summary>
        /// Queries only the bucket column and collects names into a SortedSet, which drops
        /// duplicates and empty names and orders the rest ascending with the default string
        /// comparer. Each bucket becomes a SystemFolder whose PackageName is the bucket name, and
        /// that name later comes back as albumToShow. Only NameDescending reverses the order. A
        /// null or empty cursor gives an empty list.
        /// </summary>
        private void GetCategories(StorageMediaType mediaType, FilesSortOption sortOption, Action<List<DesktopApp>> onCompleted)
        {
            List<DesktopApp> apps = new();

            string? columnName = GetBucketDisplayNameColumn(mediaType);
            string[] projections = new string[] { columnName! };
            Android.Net.Uri? mediaFileUri = GetMediaFileUri(mediaType);

            var cursorCategory = mainActivity!.ContentResolver!.Query(mediaFileUri!, projections, null, null, null);
            if (cursorCategory != null && cursorCategory.Count > 0)
            {
                SortedSet<string> records = new();

                if (cursorCategory.MoveToFirst())
                {
                    do
                    {
                        string? bucketDisplayName = cursorCategory.GetString(cursorCategory.GetColumnIndex(columnName));

                        if (!string.IsNullOrEmpty(bucketDisplayName))
                        {
                            records.Add(bucketDisplayName);
                        }
                    } while (cursorCategory.MoveToNext());
                }

                cursorCategory.Close();

                foreach (var t in records)
                {
                    FileExplorerApp item = new()
                    {
                        FileId = 1,
                        Label = t,
                        PackageName = t,
                        AppType = AppType.SystemFolder,
                        Name = mediaType.ToString()
                    };

                    apps.Add(item);
                }
                if (sortOption == FilesSortOption.NameDescending)
                {
                    apps = apps.OrderByDescending(t => t.Label).ToList();
                }
            }

            onCompleted?.Invoke(apps);
        }

      
        /// <summary>
        /// Builds the media-store sort clause from projection positions. For example,
        /// DateDescending gives the column at [2] followed by " DESC". An unknown option gives an
        /// empty string.
        /// </summary>
        private string OrderingParamForCategoryItems(string[] projection, FilesSortOption sortOption)
        {
            return sortOption switch
            {
                FilesSortOption.NameAscending => projection[0] + " ASC",
                FilesSortOption.NameDescending => projection[0] + " DESC",
                FilesSortOption.DateAscending => projection[2]! + " ASC",
                FilesSortOption.DateDescending => projection[2]! + " DESC",
                FilesSortOption.SizeAscending => projection[3]! + " ASC",
                FilesSortOption.SizeDescending => projection[3]! + " DESC",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Queries one bucket, or the whole collection when albumToShow is empty, in provider-side
        /// order. Each row becomes a SystemFile whose PackageName is the collection URI with the
        /// row id appended, for example ".../media/42" for id 42. Date and size become 0 when they
        /// do not parse. The id is parsed strictly and must be present.
        /// </summary>
        private void GetCategoryItems(StorageMediaType mediaType, string albumToShow, FilesSortOption sortOption, Action<List<DesktopApp>> onCompleted)
        {
            List<DesktopApp> apps = new();

            string[]? projection = GetColumProjections(mediaType);

            // The bucket filter reads projection[4], so it applies only to projections that
            // include the bucket column.
            string? whereClause = string.IsNullOrEmpty(albumToShow) ? null : projection![4] + " = ?";
            string[]? whereArgs = string.IsNullOrEmpty(albumToShow) ? null : new string[] { albumToShow };

            Android.Net.Uri? mediaFileUri = GetMediaFileUri(mediaType);

            string ordering = OrderingParamForCategoryItems(projection!, sortOption);

            var cursor = mainActivity!.ContentResolver!.Query(mediaFileUri!, projection, whereClause, whereArgs, ordering);

            if (cursor != null && cursor.Count > 0)
            {
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        long fileId = long.Parse(cursor.GetString(cursor.GetColumnIndex(projection![1]))!);

                        string? displayNameForThisFile = cursor.GetString(cursor.GetColumnIndex(projection![0]));

                        string? dateModified = cursor.GetString(cursor.GetColumnIndex(projection![2]));
                        long.TryParse(dateModified, out long modifiedDate);

                        long.TryParse(cursor.GetString(cursor.GetColumnIndex(projection![3])), out long fileSize);

                        FileExplorerApp item = new()
                        {
                            FileId = fileId,
                            Label = displayNameForThisFile,
                            AppType = AppType.SystemFile,
                            Name = mediaType.ToString(),
                            ModifiedDate = modifiedDate,
                            PackageName = ContentUris.WithAppendedId(mediaFileUri!, fileId).ToString(),
                            SizeInBytes = fileSize

                        };

                        apps.Add(item);
                    } while (cursor.MoveToNext());
                }

                cursor.Close();
            }

            onCompleted?.Invoke(apps);
        }
        /// <summary>
        /// Clears the cache so that the next root listing is rebuilt from the current hide-shortcut
        /// settings.
        /// </summary>
        public void ResetRootLevelFolderList()
        {
            rootLevelFolders = null;
        }
        /// <summary>
        /// Builds the root shortcut list once and caches it. The desktop-folders entry is added
        /// first, then audio, video and pictures unless hidden, the recycle bin unconditionally,
        /// and Downloads and Documents unless hidden. Media roots have an empty PackageName, which
        /// means bucket level. Name-based options return a sorted copy, and any other option
        /// returns the cached list itself.
        /// </summary>
        private List<DesktopApp> GetListOfRootLevelFolders(FilesSortOption sortOption)
        {
            if (rootLevelFolders == null)
            {
                List<StorageMediaType> mediaTypes = new() 
                { 
                    StorageMediaType.FolderAppControl 
                };

                if (!mainActivity!.LauncherSettings!.HideAudioShortcut)
                {
                    mediaTypes.Add(StorageMediaType.Audio);
                }

                if (!mainActivity!.LauncherSettings!.HideVideoShortcut)
                {
                    mediaTypes.Add(StorageMediaType.Videos);
                }

                if (!mainActivity!.LauncherSettings!.HidePicturesShortcut)
                {
                    mediaTypes.Add(StorageMediaType.Images);
                }

                rootLevelFolders = new List<DesktopApp>();
                foreach (var t in mediaTypes)
                {
                    rootLevelFolders.Add(new FileExplorerApp
                    {
                        PackageName = string.Empty,
                        AppType = AppType.SystemFolder,
                        Name = t.ToString(),
                        Label = GetFolderName(mainActivity!, t)
                    });
                }

                string recycleBinFolderPath = mainActivity!.MemoryService!.RecycleBinFolderPath;

                rootLevelFolders.Add(new FileExplorerApp
                {
                    PackageName = recycleBinFolderPath,
                    AppType = AppType.RecycleBinFolder,
                    Name = StorageMediaType.Files.ToString(),
                    Label = RecycleBinFolderName,
                });

                if (!mainActivity!.LauncherSettings!.HideDownloadsShortcut)
                {
                    string downloadFolderPath = mainActivity!.MemoryService!.GetDownloadFolderPath()!;
                    rootLevelFolders.Add(new FileExplorerApp
                    {
                        PackageName = downloadFolderPath,
                        AppType = AppType.SystemFolder,
                        Name = StorageMediaType.Files.ToString(),
                        Label = DownloadFolderName,
                        IconResource = Resource.Drawable.downloadFolder
                    });
                }

                if (!mainActivity!.LauncherSettings!.HideDocumentsShortcut)
                {
                    string documentFolderPath = mainActivity!.MemoryService!.GetDocumentsFolderPath()!;
                    rootLevelFolders.Add(new FileExplorerApp
                    {
                        PackageName = documentFolderPath,
                        AppType = AppType.SystemFolder,
                        Name = StorageMediaType.Files.ToString(),
                        Label = DocumentsFolderName,
                        IconResource = Resource.Drawable.documentsFolder
                    });
                }
            }

            return sortOption switch
            {
                FilesSortOption.NameAscending => rootLevelFolders.OrderBy(t => t.Label).ToList(),
                FilesSortOption.NameDescending => rootLevelFolders.OrderByDescending(t => t.Label).ToList(),
                _ => rootLevelFolders
            };
        }
        #endregion

        #endregion

        /// <summary>
        /// Deletes a selection and reports Succeeded if at least one item went. An empty or null
        /// selection counts as success. Local items are deleted one by one with their events
        /// suppressed, and their recycle-bin mappings are removed. Media items are deleted through
        /// the content resolver by display name. A single refresh event is raised at the end on
        /// success.
        /// </summary>
        public FileActionState DeleteFilesOrFolders(List<DesktopApp> selectedFiles, StorageMediaType mediaType, bool isRecycleBin = false)
        {
            if (selectedFiles == null || selectedFiles.Count == 0)
            {
                return FileActionState.Succeeded;
            }

            FileActionState state = FileActionState.Failed;

            if (mediaType == StorageMediaType.Files)
            {
                // Iterates over a copy of the list, so changes to selectedFiles during the loop do
                // not break the enumeration.
                foreach (DesktopApp t in selectedFiles.ToArray())
                {

                    FileActionState status = DeleteConventionalFileOrFolder(t.PackageName, false);
                    // NoOp, meaning the item was already gone, also counts as done and clears its
                    // recycle-bin mapping.
                    if (status == FileActionState.Succeeded || status == FileActionState.NoOp)
                    {
                        mainActivity!.RecycleBinMappingData.RemoveRecyclingMap(t.PackageName);
                        state = FileActionState.Succeeded;
                    }
                }
            }
            else if (IsMediaRelatedFoldersOrFiles(mediaType))
            {
                try
                {
                    Android.Net.Uri? externalDataUri = GetMediaFileUri(mediaType);
                    // A single-value IN clause that matches the item's display name, bound as a
                    // parameter.
                    string mClauseDelete = Android.Provider.MediaStore.IMediaColumns.DisplayName + " IN (?)";

                    int totalCount = 0;
                    foreach (DesktopApp t in selectedFiles)
                    {
                        totalCount += mainActivity!.ContentResolver!.Delete(externalDataUri!, mClauseDelete, new string[] { t.Label! });
                    }

                    if (totalCount > 0)
                    {
                        state = FileActionState.Succeeded;
                    }
                }
                catch (Java.Lang.SecurityException e)
                {
                    BaseUtilities.SendEmailForBenignException(mainActivity!, e, "DeleteFilesOrFolders, Deleting Media files.");
                    // From Android Q on, a recoverable denial starts the system consent screen
                    // with request code 1, and the state stays Failed. Before Q the state is set
                    // to Failed explicitly.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        if (e is Android.App.RecoverableSecurityException exception)
                        {
                            IntentSender intentSender = exception.UserAction!.ActionIntent!.IntentSender;

                            mainActivity!.StartIntentSenderForResult(intentSender, 1, null, 0, 0, 0, null);
                        }
                    }
                    else
                    { 
                        state = FileActionState.Failed;
                    }
                }
                catch (Exception e)
                {
                    BaseUtilities.SendEmailForBenignException(mainActivity!, e, "DeleteFilesOrFolders, Deleting Media files.");
                    state = FileActionState.Failed;
                }
            }

            if (state == FileActionState.Succeeded)
            {
                InvokeConventionalFolderUpdated(StorageMediaType.Files);
            }

            return state;
        }

        /// <summary>
        /// Renames within the same parent after translating the breadcrumb. The same target path,
        /// or one that already exists, returns NoOp, and an existing target also shows a toast.
        /// Success is judged by the new path existing. Both the old and the new paths are then
        /// media-scanned so media-store listings drop the old entry and pick up the new one.
        /// </summary>
        public FileActionState RenameConventionalFileOrFolder(string filePath, string newfileName)
        {
            string processedFolder = ProcessFolderName(filePath);
            Java.IO.File file = new(processedFolder);
            // The new path is the parent folder plus the platform separator plus the new name, so
            // newfileName must be a bare name rather than a path.
            string newFileOrDirectoryPath = file.Parent + Java.IO.File.Separator + newfileName;

            if (newFileOrDirectoryPath == filePath)
            {
                return FileActionState.NoOp;
            }

            Java.IO.File newFileOrDirectory = new(newFileOrDirectoryPath);
            bool newFilePathExists = newFileOrDirectory.Exists();

            if (newFilePathExists)
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.file_explorer_duplicateRenameError, ToastLength.Long);
                return FileActionState.NoOp;
            }

            if (file.Exists())
            {
                file.RenameTo(newFileOrDirectory);
            }

            if (newFileOrDirectory.Exists())
            {
                InvokeConventionalFolderUpdated(StorageMediaType.Files);

                SingleMediaScanner scanner1 = new(file.AbsolutePath, file.IsDirectory);
                scanner1.Scan();

                SingleMediaScanner scanner2 = new(newFileOrDirectory.AbsolutePath, newFileOrDirectory.IsDirectory);
                scanner2.Scan();

                return FileActionState.Succeeded;
            }
            else
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.file_explorer_unkownRenameError, ToastLength.Long);
                return FileActionState.Failed;
            }
        }

        /// <summary>
        /// Checks write access on the real path behind a breadcrumb.
        /// </summary>
        public bool CanWriteToConventionFolder(string directory)
        {
            string processedFolder = ProcessFolderName(directory);
            Java.IO.File androidFile = new(processedFolder);
            return androidFile.CanWrite();
        }

        #region IDisposable' :
        
        /// <summary>
        /// Drops every event subscriber and the activity reference on the first managed dispose.
        /// Later calls do nothing, and instance members that use mainActivity throw afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ConventionalFolderUpdated = null;
                    mainActivity = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
#nullable disable
