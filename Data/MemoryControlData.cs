/*
 * Describes one storage entry for display: an id, a title, drive and root folder paths, an image
 * resource, whether it can be clicked, and its storage media type.
 */
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class MemoryControlData
{
    public int Id { get; set; }
    public string MemoryControlTitle { get; set; }
    public string DrivePath { get; set; }
    public string RootFolderPath { get; set; }
    public int ImageResource { get; set; }
    public bool Clickable { get; set; }
    public StorageMediaType StorageMediaType { get; set; }
}
