/*
 * Describes how a window is placed: an id, a text icon resource, layout rules, a parent view
 * group, a position, a window location and a background color.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class WindowAlignmentData
{
	public int Id { get; set; }
	public int TextIconResource { get; set; }
	public LayoutRules[] LayoutRules { get; set; }
	public ViewGroup Parent { get; set; }
	public Point Position { get; set; }
    public WindowLocation WindowLocation { get; set; }
    public Color BackGroundColor { get; set; }
}
