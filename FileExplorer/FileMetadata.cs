/*
 * Property bag for a file or folder's display: icon as drawable, bitmap or resource id, child
 * count and folder and details flags.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer;

public class FileMetadata
{
    public Drawable BitmapDrawable { get; set; }
    public Bitmap Bitmap { get; set; }
    public int IconResource { get; set; }
    public int ChildCount { get; set; }
    public bool IsFolder { get; set; }
    public bool HideDetails { get; set; }
}
