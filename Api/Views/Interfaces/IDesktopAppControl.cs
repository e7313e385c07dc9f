/*
 * Describes a desktop item filling a block of grid cells on one desktop: its cell origin, span,
 * desktop number, widget host view and orientation hook.
 */
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	public interface IDesktopAppControl : IDesktopAppControlBase, IAppControlBase, IAppUniqueInfo
	{
		int SpanX { get; }

		int SpanY { get; }

		int GridX { get; }

		int GridY { get; }

		int DesktopId { get; set; }

		Android.Views.View WidgetHostView { get; }

		void ChangeOrientation( Android.Content.Res.Orientation orientation );
	}
}
