/*
 * Plain holder for an icon pack's drawable icon, label and package name.
 */
using Android.Graphics.Drawables;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class IconPackApp
	{
		public Drawable Icon { get; set; }

		public string Label { get; set; }

		public string PackageName { get; set; }
	}
}
