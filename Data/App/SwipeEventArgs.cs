/*
 * Event data carrying one gesture motion, set only through the constructor.
 */
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class SwipeEventArgs : EventArgs
	{
		public SwipeEventArgs( Utility.GestureMotion gestureMotion ) => GestureMotion = gestureMotion;

		public GestureMotion GestureMotion { get; private set; }
	}
}
