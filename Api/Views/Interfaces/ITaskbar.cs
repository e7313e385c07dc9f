/*
 * Lets a taskbar peg either bring its window view back into sight or minimize it.
 */
using Android.Graphics;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
	public interface ITaskbar
	{
		void MakeCorrespondingWindowViewVisible( WindowPegControl windowPegLayout );

		void MinimizeView( WindowPegControl windowPegLayout );
	}
}
