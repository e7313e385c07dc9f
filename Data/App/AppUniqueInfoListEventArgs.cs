/*
 * Event data carrying a sequence of app identities, stored exactly as the constructor receives it.
 */
namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class AppUniqueInfoListEventArgs : EventArgs
	{
		public AppUniqueInfoListEventArgs( IEnumerable<IAppUniqueInfo> AppUniqueInfo ) => AppUniqueInfoList = AppUniqueInfo;

		public IEnumerable<IAppUniqueInfo> AppUniqueInfoList { get; private set; }
	}
}
