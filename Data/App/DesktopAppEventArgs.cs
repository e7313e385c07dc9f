/*
 * Event data wrapping one desktop app, set through the constructor.
 */
namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class DesktopAppEventArgs : EventArgs
	{
		public DesktopAppEventArgs( DesktopApp app ) => App = app;

		public DesktopApp App { get; private set; }
	}
}
