/*
 * Bundles an icon change request: an id, resource ids for the header and default icon, the current
 * bitmap, a callback receiving an int and a Bitmap, and a launch flag.
 */
using Android.Graphics;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class IconChangeSettingData
{
    public int Id { get; set; }
    public int HeaderTextResource { get; set; }
    public int DefaultIconResource { get; set; }
    public Bitmap CurrentImage { get; set; }
    public Action<int, Bitmap> CallbackFunction { get; set; }
    public bool StartLauncher { get; set; }
}
