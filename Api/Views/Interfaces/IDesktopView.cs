/*
 * Lets desktop item controls query and change the grid they sit on: cell and desktop sizes,
 * taskbar thickness, moving between desktops, touch and drag handling, and checks for free cells
 * while an item moves.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.MediaPlayback;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	public interface IDesktopView
	{
		DesktopAppControl MovingAppControl { get; set; }

		int GetCellWidth();

		int GetCellHeight();

		void GoToDesktop( int desktopId, bool forceNavigate = true );

		void OnLongClick( Point currentLocation );

		void UpdateWhereUserTouchedLast( int rawXTouched );

		bool OnDragEvent( DragEvent e );

		int GetDesktopWidth( bool useDesktopAffinity = true );

		int GetTaskbarThickness();

		int GetDesktopHeight();

		int CountOfApps( int desktopId );

		bool TryUpdateAppDesktopId( DesktopAppControl baseDesktopAppView, int oldDesktopId, int newDesktopId, bool persistToStorage, bool incrementDesktopIdIfNeeded );

		void ChangeGridMarksVisibility( bool visible );

		DesktopAffiliation GetDesktopAffiliation( int desktopId );

		bool IsInScrollMode();

		bool ValidateSurrpoundingLocationsForEmptySpaceAndSetIt( DesktopAppControl desktopAppControl, int newGridX, int newGridY, out bool disposeAppControlAfterMove );

		/// <summary>
		/// Tests a block spanX cells wide and spanY tall from cell x, y on one desktop, leaving the
		/// given item out of the check, so an item can test a spot overlapping its own.
		/// </summary>
		bool IsRectangularSpaceAvailable( int x, int y, int spanX, int spanY, int desktopId, IAppUniqueInfo appUniqueInfoToIgnore, out DesktopAppControl appView );
	}
}
