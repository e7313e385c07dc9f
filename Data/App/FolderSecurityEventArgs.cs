/*
 * Event data pairing a package name with its secure flag, both fixed at construction.
 */
namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class FolderSecurityEventArgs : EventArgs
	{
		public FolderSecurityEventArgs( string packageName, bool isSecure )
		{
			PackageName = packageName;
			IsSecure = isSecure;
		}

		public string PackageName { get; private set; }

		public bool IsSecure { get; private set; }
	}
}
