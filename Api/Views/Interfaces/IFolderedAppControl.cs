using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	/// <summary>
	/// An item shown inside a folder window. It carries the full app info, so a desktop shortcut
	/// can be made from it.
	/// </summary>
	public interface IFolderedAppControl : IDesktopAppControlBase, IAppInfo
	{
		/// <summary>
		/// Declared again so that the type reads as one member through both base contracts.
		/// </summary>
		new AppType AppType { get; }
	}
}
