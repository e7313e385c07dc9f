/*
 * Event data carrying one app identity, set only through the constructor.
 */
namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class AppUniqueInfoEventArgs : EventArgs
	{
		public AppUniqueInfoEventArgs( IAppUniqueInfo appUniqueInfo ) => AppUniqueInfo = appUniqueInfo;

		public IAppUniqueInfo AppUniqueInfo { get; private set; }
	}
}
