/*
 * Lets item controls inside a folder window talk back to that folder: its navigation step, shell
 * and recycle-bin status, click, check and drag events, a cancellation token for folder work, a
 * progress bar, per-item answers on which action buttons to show, and the delete, restore,
 * location and clipboard actions.
 */
using System.Threading;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.MediaPlayback;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	public interface IFolderView
	{
		NavigationStep NavigationStep { get; }

		string WindowViewId { get; }

		IWindowView Shell { get; }

		bool IsRecycleBinFolder { get; }

		bool OnDragEvent(DragEvent e);

		void OnFolderClicked( FolderedAppControl appControl );

		void OnFileCheckedStateChanged( FolderedAppControl appControl );

		List<DesktopApp> GetFolderApps();

		CancellationToken GetCancellationToken();

		void ShowProgressBar();

		void HideProgressBar();

		bool IsCutButtonVisible( IAppUniqueInfo appUniqueInfo );

		bool IsCopyButtonVisible( IAppUniqueInfo appUniqueInfo );

		bool IsRenameButtonVisible( IAppUniqueInfo appUniqueInfo );

		bool IsShareButtonVisible( IAppUniqueInfo appUniqueInfo );

		bool IsSignoutButtonVisible( IAppUniqueInfo appUniqueInfo );

		bool IsSetAsWallpaperButtonVisible( IAppUniqueInfo appUniqueInfo );

		/// <summary>
		/// Paste is decided by a package name alone, not by a full item identity.
		/// </summary>
		bool IsPasteButtonVisible( string packageName );

		bool IsDeleteButtonVisible( IAppUniqueInfo appUniqueInfo );

		bool IsRestoreBackButtonVisible( IAppUniqueInfo appUniqueInfo );

		bool IsOriginalLocationButtonVisible( IAppUniqueInfo appUniqueInfo );

		void DeleteSelectedItems( IAppUniqueInfo appUniqueInfo );

		void RestoreSelectedItems( IAppUniqueInfo appUniqueInfo );

		void DisplayOriginalLocation( IAppUniqueInfo appUniqueInfo );

		/// <summary>
		/// Gives three visibilities at once through out parameters, with the item after them.
		/// </summary>
		void UpdateCreateButtonsZipAndUnZipButtonVisibility( out bool createButtonVisible, out bool zipButtonVisible, out bool unzipButtonVisible, IAppUniqueInfo appUniqueInfo );

		/// <summary>
		/// The item defaults to null here and in SaveSelectedItemsToClipboard, so both can be
		/// called without one.
		/// </summary>
		void UpdateDesktopShortcutsButtonVisibility( out bool createShortcutButtonVisibility, out bool findShortcutButtonVisibility, IAppUniqueInfo appUniqueInfo = null );

		void SaveSelectedItemsToClipboard( ClipboardExpectedAction clipboardExpectedAction, IAppUniqueInfo appUniqueInfo = null );
	}
}
