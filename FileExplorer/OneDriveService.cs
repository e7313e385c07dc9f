using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer;

/// <summary>
/// The OneDrive drive of the signed-in Microsoft account. Sign-in goes through MSAL, or SignIn when
/// set (one account at a time); every drive action is a Microsoft Graph drive REST call over one
/// HttpClient. The Graph address is the launcher-agnostic setting OneDriveGraphBaseUrl, the public
/// endpoint (through BaseUtilities.WebUrl) when it is empty. Paths are explorer paths: the drive's
/// own folder name, then the path inside the drive, e.g. "OneDrive/docs/a.txt"; items listed here
/// carry the path inside the drive.
/// </summary>
public class OneDriveService : IDisposable
{
    private static readonly string TAG = "TalmeRexWinX_" + typeof(OneDriveService).Name;

    private const string ClientId = "00000000-0000-0000-0000-000000000000";
    private const string RedirectUri = "msal" + ClientId + "://auth";
    private const string DefaultGraphBaseUrl = "https://graph.microsoft.com/v1.0";
    private static readonly string[] Scopes = { "User.Read", "Files.ReadWrite" };

    /// <summary>
    /// Files above this size are sent through an upload session, in chunks of UploadChunkSize
    /// (a multiple of 320 KiB, as Graph asks).
    /// </summary>
    private const long SimpleUploadLimit = 4 * 1024 * 1024;
    private const int UploadChunkSize = 16 * 320 * 1024;

    private MainActivityBase? mainActivity;
    private IPublicClientApplication? msalClient;
    private readonly HttpClient httpClient = new();
    private bool disposedValue;

    /// <summary>
    /// The Microsoft sign-in to use instead of MSAL's interactive one, when the device provides
    /// one (it hands the token and the account); null signs in through MSAL.
    /// </summary>
    public static IMicrosoftSignIn? SignIn { get; set; }

    public OneDriveService(MainActivityBase mainActivity)
    {
        this.mainActivity = mainActivity;
    }

    public string OnedriveFolderName => mainActivity!.GetString(Resource.String.fileExplorer_onedriveFolder);

    private string GraphBaseUrl
    {
        get
        {
            string url = mainActivity?.LauncherAgnosticSettings?.OneDriveGraphBaseUrl;
            return (string.IsNullOrEmpty(url) ? BaseUtilities.WebUrl(DefaultGraphBaseUrl) : url).TrimEnd('/');
        }
    }

    #region Sign-in

    private IPublicClientApplication GetMsalClient()
    {
        msalClient ??= PublicClientApplicationBuilder.Create(ClientId)
            .WithRedirectUri(RedirectUri)
            .WithAuthority(AzureCloudInstance.AzurePublic, AadAuthorityAudience.AzureAdAndPersonalMicrosoftAccount)
            .Build();
        return msalClient;
    }

    public async Task<IAccount?> GetRegisteredOneDriveAccountAsync()
    {
        try
        {
            if (SignIn != null)
            {
                return await SignIn.GetAccountAsync();
            }
            var accounts = await GetMsalClient().GetAccountsAsync();
            return accounts.FirstOrDefault();
        }
        catch (Exception ex)
        {
            Log.Error(TAG, $"{nameof(GetRegisteredOneDriveAccountAsync)}. Exception: {ex}");
            return null;
        }
    }

    /// <summary>
    /// Signs the user in: silently with the cached account, else through the interactive MSAL
    /// sign-in. Returns the access token, or null when sign-in did not complete.
    /// </summary>
    public async Task<string?> GetTokenForUserAsync()
    {
        try
        {
            return await GetAccessTokenAsync(true);
        }
        catch (Exception ex)
        {
            Log.Error(TAG, $"{nameof(GetTokenForUserAsync)}. Exception: {ex}");
            return null;
        }
    }

    private async Task<string?> GetAccessTokenAsync(bool interactiveIfNeeded)
    {
        if (SignIn != null)
        {
            return await SignIn.GetTokenAsync(interactiveIfNeeded);
        }
        var client = GetMsalClient();
        var account = (await client.GetAccountsAsync()).FirstOrDefault();
        if (account != null)
        {
            try
            {
                var silentResult = await client.AcquireTokenSilent(Scopes, account).ExecuteAsync();
                return silentResult.AccessToken;
            }
            catch (MsalUiRequiredException)
            {
                // The cached token can no longer be refreshed; only an interactive sign-in helps.
            }
        }

        if (!interactiveIfNeeded)
        {
            return null;
        }

        var result = await client.AcquireTokenInteractive(Scopes)
            .WithParentActivityOrWindow(mainActivity)
            .ExecuteAsync();
        return result.AccessToken;
    }

    /// <summary>
    /// Removes every cached account, so the next drive action needs a new sign-in.
    /// </summary>
    public async Task SignOutUserAsync()
    {
        try
        {
            if (SignIn != null)
            {
                await SignIn.SignOutAsync();
                return;
            }
            var client = GetMsalClient();
            foreach (var account in await client.GetAccountsAsync())
            {
                await client.RemoveAsync(account);
            }
        }
        catch (Exception ex)
        {
            Log.Error(TAG, $"{nameof(SignOutUserAsync)}. Exception: {ex}");
        }
    }

    #endregion

    #region Graph helpers

    /// <summary>
    /// Turns an explorer path into a path inside the drive: "OneDrive/docs/a.txt" gives
    /// "docs/a.txt", and "OneDrive" alone gives "", the drive root.
    /// </summary>
    private string ProcessAndCleanPath(string? inputPath)
    {
        inputPath ??= string.Empty;
        var prefix = OnedriveFolderName;
        if (!string.IsNullOrEmpty(prefix) && (inputPath == prefix || inputPath.StartsWith(prefix + "/")))
        {
            inputPath = inputPath[prefix.Length..];
        }
        return string.Join("/", inputPath.Split('/', StringSplitOptions.RemoveEmptyEntries));
    }

    private static string CombinePath(string folderPath, string name)
    {
        return string.IsNullOrEmpty(folderPath) ? name : folderPath + "/" + name;
    }

    /// <summary>
    /// The Graph address of a drive item by path, with an optional segment after it:
    /// ("docs", "/children") gives ".../me/drive/root:/docs:/children", ("", "/children") gives
    /// ".../me/drive/root/children".
    /// </summary>
    private string ItemUrl(string drivePath, string suffix = "")
    {
        if (string.IsNullOrEmpty(drivePath))
        {
            return $"{GraphBaseUrl}/me/drive/root{suffix}";
        }

        string escapedPath = string.Join("/", drivePath.Split('/').Select(Uri.EscapeDataString));
        return string.IsNullOrEmpty(suffix)
            ? $"{GraphBaseUrl}/me/drive/root:/{escapedPath}"
            : $"{GraphBaseUrl}/me/drive/root:/{escapedPath}:{suffix}";
    }

    /// <summary>
    /// The parentReference path of a folder inside the drive, as Graph wants it for moves and
    /// copies.
    /// </summary>
    private static string ParentReferencePath(string drivePath)
    {
        return string.IsNullOrEmpty(drivePath) ? "/drive/root:" : "/drive/root:/" + drivePath;
    }

    /// <summary>
    /// Sends one Graph request with the signed-in user's token. Without a token it throws
    /// PermissionException, as the FTP drive does for a missing connection.
    /// </summary>
    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, HttpContent? content, CancellationToken ct, bool interactiveIfNeeded = false)
    {
        string? token = await GetAccessTokenAsync(interactiveIfNeeded);
        if (string.IsNullOrEmpty(token))
        {
            throw new Microsoft.Maui.ApplicationModel.PermissionException(OnedriveFolderName);
        }

        using var request = new HttpRequestMessage(method, url) { Content = content };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return await httpClient.SendAsync(request, ct);
    }

    private static StringContent JsonContent(JObject body)
    {
        return new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
    }

    private async Task<JObject?> GetJsonAsync(string url, CancellationToken ct, bool interactiveIfNeeded = false)
    {
        using var response = await SendAsync(HttpMethod.Get, url, null, ct, interactiveIfNeeded);
        if (!response.IsSuccessStatusCode)
        {
            Log.Error(TAG, $"GET {url} answered {(int)response.StatusCode}");
            return null;
        }
        return JObject.Parse(await response.Content.ReadAsStringAsync(ct));
    }

    private async Task<byte[]?> DownloadBytesAsync(string drivePath, CancellationToken ct)
    {
        using var response = await SendAsync(HttpMethod.Get, ItemUrl(drivePath, "/content"), null, ct);
        if (!response.IsSuccessStatusCode)
        {
            Log.Error(TAG, $"Download of {drivePath} answered {(int)response.StatusCode}");
            return null;
        }
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    /// <summary>
    /// Lists the children of a folder inside the drive, following every next page.
    /// </summary>
    private async Task<List<JObject>> ListChildrenAsync(string drivePath, CancellationToken ct, bool interactiveIfNeeded = false)
    {
        List<JObject> children = new();
        string? url = ItemUrl(drivePath, "/children");
        while (!string.IsNullOrEmpty(url))
        {
            JObject? page = await GetJsonAsync(url, ct, interactiveIfNeeded);
            if (page == null)
            {
                // A refused or failed page is a failure of the listing, not an empty folder.
                throw new HttpRequestException($"Listing {drivePath} failed");
            }
            if (page["value"] is JArray items)
            {
                children.AddRange(items.OfType<JObject>());
            }
            url = (string?)page["@odata.nextLink"];
        }
        return children;
    }

    private static bool IsFolderItem(JObject item) => item["folder"] != null;

    #endregion

    #region Listing and reading

    /// <summary>
    /// Lists a folder of the drive. Opening the drive root may start the interactive sign-in;
    /// any failure reaches the caller as PermissionException.
    /// </summary>
    public async Task<List<DesktopApp>> GetDriveContentsAsync(string inputPath)
    {
        string drivePath = ProcessAndCleanPath(inputPath);
        List<DesktopApp> result = new();
        try
        {
            foreach (var item in await ListChildrenAsync(drivePath, CancellationToken.None, string.IsNullOrEmpty(drivePath)))
            {
                bool isFolder = IsFolderItem(item);
                string name = (string?)item["name"] ?? string.Empty;
                DateTime modified = (DateTime?)item["lastModifiedDateTime"] ?? DateTime.MinValue;
                result.Add(new FileExplorerApp
                {
                    PackageName = CombinePath(drivePath, name),
                    Label = name,
                    SizeInBytes = isFolder ? 0 : ((long?)item["size"] ?? 0),
                    ModifiedDate = modified == DateTime.MinValue ? 0 : modified.ToUniversalTime().DateTimeInLong(),
                    AppType = isFolder ? AppType.SystemFolder : AppType.SystemFile,
                    Name = StorageMediaType.OneDrive.ToString()
                });
            }
        }
        catch (Microsoft.Maui.ApplicationModel.PermissionException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(GetDriveContentsAsync)}. Exception: {e}");
            throw new Microsoft.Maui.ApplicationModel.PermissionException(e.Message);
        }
        return result;
    }

    /// <summary>
    /// True or false when the drive answered; null when it could not be asked (no sign-in, no
    /// connection, another error).
    /// </summary>
    public async Task<bool?> ExistsAsync(CancellationToken ct, string path)
    {
        try
        {
            using var response = await SendAsync(HttpMethod.Get, ItemUrl(ProcessAndCleanPath(path)), null, ct);
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }
            Log.Error(TAG, $"{nameof(ExistsAsync)} answered {(int)response.StatusCode}");
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(ExistsAsync)}. Exception: {e}");
        }
        return null;
    }

    /// <summary>
    /// The file's text as UTF-8, or null when it cannot be read.
    /// </summary>
    public async Task<string?> ReadFileAsync(string filePath)
    {
        try
        {
            byte[]? bytes = await DownloadBytesAsync(ProcessAndCleanPath(filePath), CancellationToken.None);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(ReadFileAsync)}. Exception: {e}");
            return null;
        }
    }

    /// <summary>
    /// The whole file in memory; the caller owns and disposes the stream. Null on failure.
    /// </summary>
    public async Task<Stream?> LoadImageFileAsStreamAsync(string filePath)
    {
        try
        {
            byte[]? bytes = await DownloadBytesAsync(ProcessAndCleanPath(filePath), CancellationToken.None);
            return bytes == null ? null : new MemoryStream(bytes);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(LoadImageFileAsStreamAsync)}. Exception: {e}");
            return null;
        }
    }

    public async Task<Bitmap?> LoadImageFileAsBitmapAsync(string filePath, CancellationToken ct)
    {
        try
        {
            byte[]? bytes = await DownloadBytesAsync(ProcessAndCleanPath(filePath), ct);
            if (bytes == null)
            {
                return null;
            }
            using var stream = new MemoryStream(bytes);
            return await BitmapFactory.DecodeStreamAsync(stream);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(LoadImageFileAsBitmapAsync)}. Exception: {e}");
            return null;
        }
    }

    public Task<Drawable?> GetThumbnailDrawableStartThreadedAsync(string packageName)
    {
        return GetThumbnailDrawableStartThreadedAsync(packageName, null);
    }

    /// <summary>
    /// Fetches the drive's medium thumbnail of a file off the UI thread. When appControl is given
    /// and shows another item by the time the thumbnail arrives (a recycled view), null is
    /// returned instead.
    /// </summary>
    public async Task<Drawable?> GetThumbnailDrawableStartThreadedAsync(string packageName, IAppUniqueInfo? appControl)
    {
        try
        {
            string drivePath = ProcessAndCleanPath(packageName);
            Bitmap? bitmap = await Task.Run(async () =>
            {
                using var response = await SendAsync(HttpMethod.Get, ItemUrl(drivePath, "/thumbnails/0/medium/content"), null, CancellationToken.None);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                using var stream = new MemoryStream(await response.Content.ReadAsByteArrayAsync());
                return await BitmapFactory.DecodeStreamAsync(stream);
            });

            if (bitmap == null || (appControl != null && appControl.PackageName != packageName))
            {
                return null;
            }
            return BaseUtilities.ConvertBitmapToDrawable(mainActivity!, bitmap);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(GetThumbnailDrawableStartThreadedAsync)}. Exception: {e}");
            return null;
        }
    }

    /// <summary>
    /// Null when the quota cannot be read, e.g. before sign-in; the memory control then stays
    /// visible without numbers.
    /// </summary>
    public async Task<MemoryDetails?> GetOneDriveQuotaAsync()
    {
        try
        {
            JObject? drive = await GetJsonAsync($"{GraphBaseUrl}/me/drive", CancellationToken.None);
            if (drive?["quota"] is not JObject quota)
            {
                return null;
            }
            long total = (long?)quota["total"] ?? 0;
            long used = (long?)quota["used"] ?? 0;
            long remaining = (long?)quota["remaining"] ?? Math.Max(0, total - used);
            return new MemoryDetails
            {
                Available = BaseUtilities.DisplayableBytes(remaining),
                Total = BaseUtilities.DisplayableBytes(total),
                TotalInMB = (int)(total / (1024 * 1024)),
                AvailableInMB = (int)(remaining / (1024 * 1024)),
                FillPercentage = total > 0 ? (int)(used * 100 / total) : 0
            };
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(GetOneDriveQuotaAsync)}. Exception: {e}");
            return null;
        }
    }

    /// <summary>
    /// Downloads the file into the app's external files folder and opens that copy the way a
    /// local file is opened.
    /// </summary>
    public async Task OpenFileAsync(string packageName, string label)
    {
        try
        {
            byte[]? bytes = await DownloadBytesAsync(ProcessAndCleanPath(packageName), CancellationToken.None);
            if (bytes == null)
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.unknownError_message, ToastLength.Long);
                return;
            }
            string localFolder = System.IO.Path.Combine(mainActivity!.GetExternalFilesDirs(null)!.First()!.AbsolutePath, StorageMediaType.OneDrive.ToString());
            Directory.CreateDirectory(localFolder);
            string localPath = System.IO.Path.Combine(localFolder, label);
            await System.IO.File.WriteAllBytesAsync(localPath, bytes);
            mainActivity.FileExplorerService.OpenFile(localPath, label);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(OpenFileAsync)}. Exception: {e}");
            BaseUtilities.ShowToast(mainActivity!, Resource.String.unknownError_message, ToastLength.Long);
        }
    }

    /// <summary>
    /// One view link per item, anonymous; readOnly false asks for edit links instead. Items whose
    /// link cannot be made are left out.
    /// </summary>
    public async Task<List<string>> CreateSharableLinksAsync(List<App> selectedFiles, bool readOnly)
    {
        List<string> links = new();
        foreach (var item in selectedFiles)
        {
            try
            {
                var body = new JObject { ["type"] = readOnly ? "view" : "edit", ["scope"] = "anonymous" };
                using var response = await SendAsync(HttpMethod.Post, ItemUrl(ProcessAndCleanPath(item.PackageName), "/createLink"), JsonContent(body), CancellationToken.None);
                if (!response.IsSuccessStatusCode)
                {
                    continue;
                }
                var link = (string?)JObject.Parse(await response.Content.ReadAsStringAsync())["link"]?["webUrl"];
                if (!string.IsNullOrEmpty(link))
                {
                    links.Add(link);
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, $"{nameof(CreateSharableLinksAsync)}. Exception: {e}");
            }
        }
        return links;
    }

    #endregion

    #region Changing the drive

    /// <summary>
    /// A folder is created empty; a file gets the starting content of a new file of its type.
    /// NoOp when an item of that name already exists.
    /// </summary>
    public async Task<FileActionState> CreateFileOrFolderAsync(CancellationToken ct, string relativePath, string nameOfFileOrFolder, bool isFolder)
    {
        string folderPath = ProcessAndCleanPath(relativePath);
        try
        {
            if (isFolder)
            {
                return await CreateFolderAsync(folderPath, nameOfFileOrFolder, ct);
            }

            bool? exists = await ExistsAsync(ct, CombinePath(folderPath, nameOfFileOrFolder));
            if (exists == true)
            {
                return FileActionState.NoOp;
            }
            byte[] bytes = FileExplorerService.GetByteArrayToWriteForNewFile(nameOfFileOrFolder) ?? Array.Empty<byte>();
            return await UploadBytesAsync(folderPath, nameOfFileOrFolder, bytes, "fail", ct);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(CreateFileOrFolderAsync)}. Exception: {e}");
            return FileActionState.Failed;
        }
    }

    private async Task<FileActionState> CreateFolderAsync(string parentPath, string folderName, CancellationToken ct)
    {
        var body = new JObject
        {
            ["name"] = folderName,
            ["folder"] = new JObject(),
            ["@microsoft.graph.conflictBehavior"] = "fail"
        };
        using var response = await SendAsync(HttpMethod.Post, ItemUrl(parentPath, "/children"), JsonContent(body), ct);
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            return FileActionState.NoOp;
        }
        return response.IsSuccessStatusCode ? FileActionState.Succeeded : FileActionState.Failed;
    }

    /// <summary>
    /// Writes text into a file of the drive. conflictBehavior is Graph's: "replace", "fail" or
    /// "rename".
    /// </summary>
    public async Task<FileActionState> UploadToFileAsync(CancellationToken ct, string directory, string fileName, string content, string conflictBehavior)
    {
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(content ?? string.Empty);
            return await UploadBytesAsync(ProcessAndCleanPath(directory), fileName, bytes, conflictBehavior, ct);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(UploadToFileAsync)}. Exception: {e}");
            return FileActionState.Failed;
        }
    }

    private async Task<FileActionState> UploadBytesAsync(string folderPath, string fileName, byte[] bytes, string conflictBehavior, CancellationToken ct)
    {
        string url = ItemUrl(CombinePath(folderPath, fileName), "/content") + "?@microsoft.graph.conflictBehavior=" + conflictBehavior;
        using var content = new ByteArrayContent(bytes);
        content.Headers.ContentType = new MediaTypeHeaderValue(MimeHelper.GetMimeType(fileName));
        using var response = await SendAsync(HttpMethod.Put, url, content, ct);
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            return FileActionState.NoOp;
        }
        return response.IsSuccessStatusCode ? FileActionState.Succeeded : FileActionState.Failed;
    }

    /// <summary>
    /// Sends a large local file in chunks through an upload session.
    /// </summary>
    private async Task<FileActionState> UploadLargeFileAsync(string localPath, string folderPath, string fileName, CancellationToken ct)
    {
        var body = new JObject { ["item"] = new JObject { ["@microsoft.graph.conflictBehavior"] = "replace" } };
        string? uploadUrl;
        using (var response = await SendAsync(HttpMethod.Post, ItemUrl(CombinePath(folderPath, fileName), "/createUploadSession"), JsonContent(body), ct))
        {
            if (!response.IsSuccessStatusCode)
            {
                return FileActionState.Failed;
            }
            uploadUrl = (string?)JObject.Parse(await response.Content.ReadAsStringAsync(ct))["uploadUrl"];
        }
        if (string.IsNullOrEmpty(uploadUrl))
        {
            return FileActionState.Failed;
        }

        using var file = System.IO.File.OpenRead(localPath);
        long total = file.Length;
        byte[] buffer = new byte[UploadChunkSize];
        long offset = 0;
        while (offset < total)
        {
            int read = await file.ReadAsync(buffer.AsMemory(0, (int)Math.Min(UploadChunkSize, total - offset)), ct);
            // The upload URL carries its own authorization, so no token is sent with the chunks.
            using var chunk = new ByteArrayContent(buffer, 0, read);
            chunk.Headers.ContentRange = new ContentRangeHeaderValue(offset, offset + read - 1, total);
            using var response = await httpClient.PutAsync(uploadUrl, chunk, ct);
            if (!response.IsSuccessStatusCode)
            {
                return FileActionState.Failed;
            }
            offset += read;
        }
        return FileActionState.Succeeded;
    }

    /// <summary>
    /// Deletes items in order; the first failure stops the loop and reports Failed, and earlier
    /// deletions stay done. Folders go with their content.
    /// </summary>
    public async Task<FileActionState> DeleteFilesOrFoldersAsync(CancellationToken ct, List<DesktopApp> selectedFiles)
    {
        try
        {
            foreach (var item in selectedFiles.ToArray())
            {
                using var response = await SendAsync(HttpMethod.Delete, ItemUrl(ProcessAndCleanPath(item.PackageName)), null, ct);
                if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.NotFound)
                {
                    return FileActionState.Failed;
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(DeleteFilesOrFoldersAsync)}. Exception: {e}");
            return FileActionState.Failed;
        }
        return FileActionState.Succeeded;
    }

    /// <summary>
    /// Renames in place; on success the OneDrive views reload, on failure a toast tells so.
    /// </summary>
    public async Task RenameFileOrFolderAsync(string packageName, string newFileName)
    {
        try
        {
            var body = new JObject { ["name"] = newFileName };
            using var response = await SendAsync(HttpMethod.Patch, ItemUrl(ProcessAndCleanPath(packageName)), JsonContent(body), CancellationToken.None);
            if (response.IsSuccessStatusCode)
            {
                mainActivity!.FileExplorerService.InvokeConventionalFolderUpdated(StorageMediaType.OneDrive, true);
                return;
            }
            Log.Error(TAG, $"{nameof(RenameFileOrFolderAsync)} answered {(int)response.StatusCode}");
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(RenameFileOrFolderAsync)}. Exception: {e}");
        }
        BaseUtilities.ShowToast(mainActivity!, Resource.String.unknownError_message, ToastLength.Long);
    }

    /// <summary>
    /// Within the drive: Cut moves the item, Copy asks the drive for a copy (which the drive may
    /// finish later). An empty recommended name keeps the item's own name.
    /// </summary>
    public async Task<FileActionState> CopyOrMoveFileOrFolderAsync(CancellationToken ct, string sourcePath, string targetFolderPath, ClipboardExpectedAction expectedAction, string recommendedFileName)
    {
        if (expectedAction == ClipboardExpectedAction.None)
        {
            return FileActionState.NA;
        }

        try
        {
            string source = ProcessAndCleanPath(sourcePath);
            string targetFolder = ProcessAndCleanPath(targetFolderPath);
            string name = string.IsNullOrEmpty(recommendedFileName) ? System.IO.Path.GetFileName(source) : recommendedFileName;
            var body = new JObject
            {
                ["parentReference"] = new JObject { ["path"] = ParentReferencePath(targetFolder) },
                ["name"] = name
            };

            if (expectedAction == ClipboardExpectedAction.Cut)
            {
                // Moving into the folder the item already lives in under the same name changes
                // nothing.
                if (CombinePath(targetFolder, name) == source)
                {
                    return FileActionState.NoOp;
                }
                using var moveResponse = await SendAsync(HttpMethod.Patch, ItemUrl(source), JsonContent(body), ct);
                return moveResponse.IsSuccessStatusCode ? FileActionState.Succeeded
                    : moveResponse.StatusCode == HttpStatusCode.Conflict ? FileActionState.NoOp : FileActionState.Failed;
            }

            using var copyResponse = await SendAsync(HttpMethod.Post, ItemUrl(source, "/copy"), JsonContent(body), ct);
            return copyResponse.IsSuccessStatusCode ? FileActionState.Succeeded
                : copyResponse.StatusCode == HttpStatusCode.Conflict ? FileActionState.NoOp : FileActionState.Failed;
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(CopyOrMoveFileOrFolderAsync)}. Exception: {e}");
            return FileActionState.Failed;
        }
    }

    /// <summary>
    /// Local storage to the drive. As with the FTP drive, copy and move upload alike and the
    /// local source is never removed. An empty file reports EmptyFile and is not sent.
    /// </summary>
    public async Task<FileActionState> UploadFileOrFolderAsync(CancellationToken ct, string sourceFilePath, string targetFolderPath, ClipboardExpectedAction expectedAction, string recommendedFileName, bool isFolder)
    {
        if (expectedAction == ClipboardExpectedAction.None)
        {
            return FileActionState.NA;
        }

        string name = string.IsNullOrEmpty(recommendedFileName) ? System.IO.Path.GetFileName(sourceFilePath.TrimEnd('/')) : recommendedFileName;
        try
        {
            return isFolder
                ? await UploadFolderAsync(sourceFilePath, ProcessAndCleanPath(targetFolderPath), name, ct)
                : await UploadLocalFileAsync(sourceFilePath, ProcessAndCleanPath(targetFolderPath), name, ct);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(UploadFileOrFolderAsync)}. Exception: {e}");
            return FileActionState.Failed;
        }
    }

    private async Task<FileActionState> UploadLocalFileAsync(string localPath, string folderPath, string fileName, CancellationToken ct)
    {
        var info = new FileInfo(localPath);
        if (!info.Exists)
        {
            return FileActionState.Failed;
        }
        if (info.Length == 0)
        {
            return FileActionState.EmptyFile;
        }
        if (info.Length > SimpleUploadLimit)
        {
            return await UploadLargeFileAsync(localPath, folderPath, fileName, ct);
        }
        return await UploadBytesAsync(folderPath, fileName, await System.IO.File.ReadAllBytesAsync(localPath, ct), "replace", ct);
    }

    /// <summary>
    /// Creates the folder (an existing one is reused) and sends its content level by level.
    /// Empty files inside are skipped; any other failure stops the upload.
    /// </summary>
    private async Task<FileActionState> UploadFolderAsync(string localFolder, string parentPath, string folderName, CancellationToken ct)
    {
        var created = await CreateFolderAsync(parentPath, folderName, ct);
        if (created == FileActionState.Failed)
        {
            return FileActionState.Failed;
        }

        string folderPath = CombinePath(parentPath, folderName);
        foreach (var file in Directory.GetFiles(localFolder))
        {
            var state = await UploadLocalFileAsync(file, folderPath, System.IO.Path.GetFileName(file), ct);
            if (state == FileActionState.Failed)
            {
                return FileActionState.Failed;
            }
        }
        foreach (var folder in Directory.GetDirectories(localFolder))
        {
            var state = await UploadFolderAsync(folder, folderPath, System.IO.Path.GetFileName(folder), ct);
            if (state == FileActionState.Failed)
            {
                return FileActionState.Failed;
            }
        }
        return FileActionState.Succeeded;
    }

    /// <summary>
    /// The drive to local storage; the drive's copy is never deleted and an existing local file
    /// is overwritten.
    /// </summary>
    public async Task<FileActionState> DownloadFileOrFolderAsync(string sourceFilePath, string targetFolderPath, ClipboardExpectedAction expectedAction, string recommendedFileName, bool isFolder)
    {
        if (expectedAction == ClipboardExpectedAction.None)
        {
            return FileActionState.NA;
        }

        string source = ProcessAndCleanPath(sourceFilePath);
        string name = string.IsNullOrEmpty(recommendedFileName) ? System.IO.Path.GetFileName(source) : recommendedFileName;
        try
        {
            return isFolder
                ? await DownloadFolderAsync(source, System.IO.Path.Combine(targetFolderPath, name), CancellationToken.None)
                : await DownloadFileAsync(source, System.IO.Path.Combine(targetFolderPath, name), CancellationToken.None);
        }
        catch (Exception e)
        {
            Log.Error(TAG, $"{nameof(DownloadFileOrFolderAsync)}. Exception: {e}");
            return FileActionState.Failed;
        }
    }

    private async Task<FileActionState> DownloadFileAsync(string drivePath, string localPath, CancellationToken ct)
    {
        byte[]? bytes = await DownloadBytesAsync(drivePath, ct);
        if (bytes == null)
        {
            return FileActionState.Failed;
        }
        await System.IO.File.WriteAllBytesAsync(localPath, bytes, ct);
        return FileActionState.Succeeded;
    }

    private async Task<FileActionState> DownloadFolderAsync(string drivePath, string localFolder, CancellationToken ct)
    {
        Directory.CreateDirectory(localFolder);
        foreach (var item in await ListChildrenAsync(drivePath, ct))
        {
            string name = (string?)item["name"] ?? string.Empty;
            var state = IsFolderItem(item)
                ? await DownloadFolderAsync(CombinePath(drivePath, name), System.IO.Path.Combine(localFolder, name), ct)
                : await DownloadFileAsync(CombinePath(drivePath, name), System.IO.Path.Combine(localFolder, name), ct);
            if (state == FileActionState.Failed)
            {
                return FileActionState.Failed;
            }
        }
        return FileActionState.Succeeded;
    }

    /// <summary>
    /// Runs one drag transfer, always as a copy: local storage to the drive, the drive to local
    /// storage, or within the drive. It then refreshes the side that received the item or shows a
    /// toast. The progress bar is hidden even if the transfer throws.
    /// </summary>
    public async Task MoveFileOrFolderBetweenCDriveAndOneDriveAndRefreshFolderViewAsync(IFolderView folderView,
        IFileExplorerAppControl sourceFileAppControl, DataTransferAction action)
    {
        string destinationPackageName = FileExplorerService.GetPackageNameFromWindowIdForDesktopFolder(folderView.NavigationStep.MediaType, folderView.NavigationStep.WindowViewId);
        bool isFolder = sourceFileAppControl.AppType == AppType.SystemFolder;

        var moveResult = FileActionState.NA;
        StorageMediaType storageMediaTypeWithAction = StorageMediaType.OneDrive;
        try
        {
            folderView.ShowProgressBar();
            switch (action)
            {
                case DataTransferAction.DownloadFromRemoteDrive:
                    moveResult = await DownloadFileOrFolderAsync(sourceFileAppControl.PackageName, destinationPackageName,
                        ClipboardExpectedAction.Copy, string.Empty, isFolder);
                    storageMediaTypeWithAction = StorageMediaType.Files;
                    break;
                case DataTransferAction.UploadToRemoteDrive:
                    moveResult = await UploadFileOrFolderAsync(folderView.GetCancellationToken(), sourceFileAppControl.PackageName, destinationPackageName,
                        ClipboardExpectedAction.Copy, string.Empty, isFolder);
                    break;
                case DataTransferAction.CopyRemoteDriveToRemoteDrive:
                    moveResult = await CopyOrMoveFileOrFolderAsync(folderView.GetCancellationToken(), sourceFileAppControl.PackageName, destinationPackageName,
                        ClipboardExpectedAction.Copy, string.Empty);
                    break;
            }

            if (moveResult == FileActionState.Succeeded)
            {
                mainActivity!.FileExplorerService.InvokeConventionalFolderUpdated(storageMediaTypeWithAction, true);
            }
            else if (moveResult == FileActionState.EmptyFile)
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.emptyFileError_message, ToastLength.Long);
            }
            else
            {
                BaseUtilities.ShowToast(mainActivity!, Resource.String.media_viewer_operation_failed, ToastLength.Long);
            }
        }
        finally
        {
            folderView.HideProgressBar();
        }
    }

    #endregion

    /// <summary>
    /// Runs once; later calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                httpClient.Dispose();
                msalClient = null;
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
/// A Microsoft sign-in that keeps one account: the account signed in, if any; its access token,
/// signing in first when interactive (null when that does not complete); and signing out.
/// </summary>
public interface IMicrosoftSignIn
{
    Task<IAccount?> GetAccountAsync();
    Task<string?> GetTokenAsync(bool interactive);
    Task SignOutAsync();
}
