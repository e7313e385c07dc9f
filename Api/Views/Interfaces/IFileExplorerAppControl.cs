/*
 * A foldered desktop item that also reports which kind of storage media it represents.
 */
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	public interface IFileExplorerAppControl :	IFolderedAppControl, 
												IDesktopAppControlBase
	{
		StorageMediaType StorageMediaType { get; }
	}
}
