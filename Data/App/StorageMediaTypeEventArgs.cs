/*
 * Event data carrying one storage media type, set only through the constructor.
 */
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class StorageMediaTypeEventArgs : EventArgs
	{
		public StorageMediaTypeEventArgs( Utility.StorageMediaType storageMediaType ) => StorageMediaType = storageMediaType;

		public StorageMediaType StorageMediaType { get; private set; }
	}
}
