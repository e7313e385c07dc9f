/*
 * Event data carrying one window view, set only through the constructor.
 */
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class WindowViewEventArgs : EventArgs
	{
		public WindowViewEventArgs( IWindowView windowView ) => WindowView = windowView;

		public IWindowView WindowView { get; private set; }
	}
}
