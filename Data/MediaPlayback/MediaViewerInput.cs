/*
 * Bundles what a media viewer opens with: the URI of the file to show, the folder's files as
 * desktop entries, and that file's storage media type.
 */
#nullable enable

using System.Collections.Generic;
using Android.Content;
using Android.Provider;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data.MediaPlayback
{
    /// <summary>
    /// Input paramters for media viewer
    /// </summary>
    /// 
    public class MediaViewerInput
    {
        public string? FileUri { get; set; }
        public List<DesktopApp>? FolderFiles { get; set; }
        public StorageMediaType StorageMediaType { get; set; }

    }
}
