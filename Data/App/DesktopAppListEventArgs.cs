/*
 * Event data wrapping a list of desktop apps, set through the constructor.
 */
namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class DesktopAppListEventArgs : EventArgs
	{
		public DesktopAppListEventArgs( IList<DesktopApp> apps ) => Apps = apps;

		public IList<DesktopApp> Apps { get; private set; }
	}
}
