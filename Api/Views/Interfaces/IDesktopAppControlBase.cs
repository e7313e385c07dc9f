using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using EventArgs = System.EventArgs;

namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	/// <summary>
	/// Base for every control placed on the desktop grid, including file-explorer and tiled
	/// controls, so any member added here must suit each of them.
	/// </summary>
	public interface IDesktopAppControlBase : IAppControlBase, IAppUniqueInfo
	{
		string ParentId { get; }

		/// <summary>
		/// Show or hide label
		/// 
		/// This is used only when the app is being moved. 
		/// 
		/// Hides the label so that label does not hinder plotting on desktop grid
		/// </summary>
		void UpdateLabelVisibility( bool visible );

		/// <summary>
		/// Change label color to represent wallpaper by explicitly calling this
		/// </summary>
		void ChangeLabelColor( bool darkColor );
	}
}
