/*
 * A pinned app control shown as a desktop tile, with a recently-used flag.
 */
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	public interface ITiledAppControl : IPinnedAppControl, IDesktopAppControlBase
	{
		bool IsRecentlyUsedApp { get; set; }
	}
}
