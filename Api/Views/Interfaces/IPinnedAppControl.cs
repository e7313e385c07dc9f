namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	/// <summary>
	/// An app pinned to the taskbar or tiled on the start panel; it takes part in pin reordering by
	/// drag and drop.
	/// </summary>
	public interface IPinnedAppControl : IDesktopAppControlBase
	{
	}
}
