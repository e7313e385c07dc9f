/*
 * Event data pairing a window view with an icon font string and a name, all three read-only once
 * constructed.
 */
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class WindowViewMetadataEventArgs : EventArgs
	{
		public WindowViewMetadataEventArgs(IWindowView windowView, string iconFont, string name ) 
		{ 
			WindowView = windowView;
			IconFont = iconFont;
			Name = name;
		}

		public IWindowView WindowView { get; }
		public string IconFont { get; }
		public string Name { get; }
	}
}
