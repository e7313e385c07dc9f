using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	/// <summary>
	/// Base for the desktop, tiled and file-explorer controls, so every member added here must be
	/// implemented by all of them.
	/// </summary>
	public interface IAppControlBase : IAppUniqueInfo
	{
		/// <summary>
		/// Get Type of App (Used for drag drop)
		/// </summary>
		AppType AppType { get; }

		/// <summary>
		/// Set the number of notifications / unread mail that can be shown with the app icon 
		/// </summary>
		int BadgeCount { get; set; }

		/// <summary>
		/// Is app was registered in security
		/// </summary>
		bool IsSecure { get; set; }

		/// <summary>
		/// Initial scale (or initial size)
		/// </summary>
		void SetAppSize( int size );

		/// <summary>
		/// Set Label size
		/// </summary>
		void SetAppLabelSize( int labelSize );

		/// <summary>
		/// Sets default resource to display, in the absence of actual icon
		/// </summary>
		void SetIconResource( int resource );

		/// <summary>
		/// Removes the app view to be shown
		/// </summary>
		void RemoveView( View view );

		/// <summary>
		/// Used only for searching quickly
		/// </summary>
		void InitializeLight( Data.App.App app, bool loadImage = true );
	}
}
