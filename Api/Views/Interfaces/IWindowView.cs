using System.Threading.Tasks;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	/// <summary>
	/// A window shell hosting one child IWindow. BringBack is the standard way to restore it, as
	/// noted below.
	/// </summary>
	public interface IWindowView
	{
		ViewStates Visibility { get; set; }

		string WindowType { get; }

		IWindow ChildWindow { get; }

		int Width { get; }

		int Height { get; }

		string Icon { get; }

		string Name { get; }

		DesktopAffiliation MyDesktopAffiliation { get; }

		void Initialize( MainActivityBase mainActivity, string windowType, DesktopAffiliation desktopAffiliation );

		void ReOrientWindow();

		void CloseView();

		/// <summary>
		/// This is should be the standard method to use, when bringing back the app, than calling BringToFront or Visibility = ViewStates.Visible;
		/// </summary>
		void BringBack();

		void BringToFront();

		/// <summary>
		/// saveLocation chooses whether the new location is also persisted.
		/// </summary>
		void SetLocation( WindowViewLocation value, bool saveLocation );

		/// <summary>
		/// Adds a child view by type name, with its own window id and input.
		/// </summary>
		Task AddScenarioViewAsync( string childViewType, string windowId, object input );

		void SetWindowLogo( string icon, string name );

		/// <summary>
		/// Makes the width, the same as the parent width
		/// </summary>
		bool MaximizeView();

		void CompressView();

		void HideHeaderBar();

		void ShowHeaderBar();
	}
}
