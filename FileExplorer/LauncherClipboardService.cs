/*
 * Holds the file explorer clipboard: a list of DesktopApp items, the expected action and the
 * storage medium they came from, raising OnClipboardDataChanged after each change.
 * ExecuteDesktopAppPasteAsync routes a paste by source and destination medium to AppService,
 * FileExplorerService, OneDriveService or FTPService one item at a time, and stops at the first
 * Failed result. Unless the paste failed, the clipboard is then cleared. Moves into or out of the
 * recycle bin also update RecycleBinMappingData.
 */
using Android.Widget;
using _Microsoft.Android.Resource.Designer;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer;

public class LauncherClipboardService : IDisposable
{
	private MainActivityBase? mainActivity;
	/// <summary>
	/// The list overload replaces this list with a copy, and the single-item overload appends to
	/// it. An Apps wrapper taken earlier keeps showing the list it wrapped.
	/// </summary>
	private List<DesktopApp> apps;
	public event EventHandler? OnClipboardDataChanged;
	public IReadOnlyCollection<DesktopApp> Apps => apps.AsReadOnly();

	public ClipboardExpectedAction ExpectedAction { get; private set; } = ClipboardExpectedAction.None;
	public StorageMediaType StorageMediaType { get; private set; } = StorageMediaType.None;

	public LauncherClipboardService(MainActivityBase mainActivity)
	{
		this.mainActivity = mainActivity;
		apps = new List<DesktopApp>();
	}

	/// <summary>
	/// Copies the caller's list, so later edits to it do not change the clipboard, and replaces any
	/// earlier content.
	/// </summary>
	public void SaveToClipboard(List<DesktopApp> apps, ClipboardExpectedAction expectedAction, StorageMediaType storageMediaType)
	{
		this.apps = apps.ToList();
		this.ExpectedAction = expectedAction;
		this.StorageMediaType = storageMediaType;
		OnClipboardDataChanged?.Invoke(this, new EventArgs());
	}

	/// <summary>
	/// Appends instead of replacing, yet overwrites the action and medium for all held items, so
	/// earlier items take on the new medium.
	/// </summary>
	public void SaveToClipboard(DesktopApp app, ClipboardExpectedAction expectedAction, StorageMediaType storageMediaType)
	{
		apps.Add(app);
		this.ExpectedAction = expectedAction;
		this.StorageMediaType = storageMediaType;
		OnClipboardDataChanged?.Invoke(this, new EventArgs());
	}

	public void ClearClipboard()
	{
		apps.Clear();
		this.ExpectedAction = ClipboardExpectedAction.None;
		this.StorageMediaType = StorageMediaType.None;
		OnClipboardDataChanged?.Invoke(this, new EventArgs());
	}

	/// <summary>
	/// Pastes into the recycle bin path as a local destination and refreshes the Files view on
	/// success. The clipboard's own medium still picks the route, so only a Files source records
	/// recycle-bin mappings.
	/// </summary>
	public async Task PasteToRecycleBinAsync()
	{
		var newFolderPackageName = mainActivity.MemoryService.RecycleBinFolderPath;
		var result = await ExecuteDesktopAppPasteAsync(newFolderPackageName, StorageMediaType.Files, false, true);
		if (result == FileActionState.Succeeded)
		{
			mainActivity.FileExplorerService.InvokeConventionalFolderUpdated(StorageMediaType.Files, true);
		}
	}

	/// <summary>
	/// Returns the result of the last item processed. Example: with three items where the second
	/// fails, the loop breaks, the third is not touched, an unknown-error toast shows, and the
	/// clipboard is kept for another try.
	/// </summary>
	public async Task<FileActionState> ExecuteDesktopAppPasteAsync(string newFolderPackageName, StorageMediaType newFolderMediaType, bool isSourceRecycleBin = false,
		bool isDestinationRecycleBin = false, string? recommendedFileName = null, CancellationToken ct = default)
	{
		if (apps is null || apps.Count == 0)
		{
			return FileActionState.NA;
		}
		var moveResult = FileActionState.NA;
		// Folder app controls move in one call and are reported as Succeeded.
		if (StorageMediaType == StorageMediaType.FolderAppControl)
		{
			mainActivity.AppService.MoveAppsToNewFolder(apps, newFolderPackageName);
			moveResult = FileActionState.Succeeded;
		}
		else if (StorageMediaType == StorageMediaType.Files)
		{
			if (newFolderMediaType == StorageMediaType.Files)
			{
				foreach (var item in apps.ToArray())
				{

					var moveResultData = await mainActivity.FileExplorerService.MoveConventionalFileOrFolderToNewFolderAsync(
					item.PackageName, newFolderPackageName, this.ExpectedAction, recommendedFileName);

					moveResult = moveResultData.FileActionState;
					if (moveResult == FileActionState.Failed)
					{
						break;
					}


					if (isDestinationRecycleBin)
					{
						// Maps the final name, which can differ from the original after a rename,
						// to the original path so the item can be found again later.
						mainActivity.RecycleBinMappingData.SaveRecyclingMap(moveResultData.FinalFileName, item.PackageName);
					}
					// NoOp means nothing moved, so the mapping for an unmoved recycle-bin item is
					// kept.
					if (isSourceRecycleBin && moveResult != FileActionState.NoOp)
					{
						mainActivity.RecycleBinMappingData.RemoveRecyclingMap(item.PackageName);
					}
				}
			}
			else if (newFolderMediaType == StorageMediaType.OneDrive)
			{
				foreach (var item in apps.ToArray())
				{
					moveResult = await mainActivity.OneDriveService.UploadFileOrFolderAsync(ct, item.PackageName,
						newFolderPackageName, this.ExpectedAction, recommendedFileName, item.AppType == AppType.SystemFolder);
					if (moveResult == FileActionState.Failed)
					{
						break;
					}
					else if (moveResult == FileActionState.EmptyFile)
					{
						// An empty file shows a toast and the loop moves on to the next item.
						Utility.BaseUtilities.ShowToast(mainActivity, Resource.String.emptyFileError_message, ToastLength.Long);
					}
				}
			}
			else if (newFolderMediaType == StorageMediaType.Ftp)
			{
				foreach (var item in apps.ToArray())
				{
					moveResult = await mainActivity.FTPService.UploadFileOrFolderAsync(item.PackageName,
						newFolderPackageName, this.ExpectedAction, recommendedFileName, item.AppType == AppType.SystemFolder, ct);
					if (moveResult == FileActionState.Failed)
					{
						break;
					}
					else if (moveResult == FileActionState.EmptyFile)
					{
						Utility.BaseUtilities.ShowToast(mainActivity, Resource.String.emptyFileError_message, ToastLength.Long);
					}
				}
			}
		}
		else if (StorageMediaType == StorageMediaType.OneDrive)
		{
			if (newFolderMediaType == StorageMediaType.OneDrive)
			{
				foreach (var item in apps.ToArray())
				{
					moveResult = await mainActivity.OneDriveService.CopyOrMoveFileOrFolderAsync(ct, item.PackageName,
						newFolderPackageName, this.ExpectedAction, recommendedFileName);
					if (moveResult == FileActionState.Failed)
					{
						break;
					}
				}
			}
			else if (newFolderMediaType == StorageMediaType.Files)
			{
				foreach (var item in apps.ToArray())
				{
					moveResult = await mainActivity.OneDriveService.DownloadFileOrFolderAsync(item.PackageName,
								newFolderPackageName, this.ExpectedAction, recommendedFileName, item.AppType == AppType.SystemFolder);
					if (moveResult == FileActionState.Failed)
					{
						break;
					}
				}
			}
		}
		else if (StorageMediaType == StorageMediaType.Ftp)
		{
			// An FTP source pastes only into local Files; any other destination leaves NA.
			if (newFolderMediaType == StorageMediaType.Files)
			{
				foreach (var item in apps.ToArray())
				{
					moveResult = await mainActivity.FTPService.DownloadFileOrFolderAsync(item.PackageName,
								newFolderPackageName, this.ExpectedAction, recommendedFileName, item.AppType == AppType.SystemFolder, ct);
					if (moveResult == FileActionState.Failed)
					{
						break;
					}
				}
			}
		}

		// Only the last item's result is checked: an earlier NoOp followed by Succeeded shows no
		// toast.
		if (moveResult == FileActionState.Failed)
		{
			Utility.BaseUtilities.ShowToast(mainActivity, Resource.String.unknownError_message, ToastLength.Long);
		}
		else if (moveResult == FileActionState.NoOp)
		{
			Utility.BaseUtilities.ShowToast(mainActivity, Resource.String.folder_view_fileAlreadyExists, ToastLength.Long);
		}

		// NA, NoOp, EmptyFile and Succeeded all clear the clipboard; only Failed keeps it.
		if (moveResult != FileActionState.Failed)
		{
			ClearClipboard();
		}
		return moveResult;
	}

	/// <summary>
	/// Checks only the first item: the result is true when it is a shortcut, app or file, and false
	/// for an empty clipboard.
	/// </summary>
	public bool IsDataWorthyOfPastingInsideDesktopFolder()
	{
		return apps.Count > 0 && ((apps[0].AppType == AppType.Shortcut
			|| apps[0].AppType == AppType.App) || apps[0].AppType == AppType.File);
	}

	#region Dispose
	private bool disposedValue;

	/// <summary>
	/// Disposal only releases the activity reference; event subscribers on OnClipboardDataChanged
	/// are not removed.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (!disposedValue)
		{
			if (disposing)
			{
				mainActivity = null;
			}
			disposedValue = true;
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}
