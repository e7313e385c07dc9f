using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer
{
    /// <summary>
    /// One location of a folder window: where it is (media type and path) and under which window
    /// id it is shown. The scroll position is the only part that changes, so going back to a step
    /// brings the list back where it was left.
    /// </summary>
    public class NavigationStep
    {
        public NavigationStep(StorageMediaType mediaType, string windowViewId, string breadCrumbPath, string folderName)
        {
            MediaType = mediaType;
            WindowViewId = windowViewId;
            BreadCrumbPath = breadCrumbPath;
            FolderName = folderName;
        }

        public StorageMediaType MediaType { get; }

        public string WindowViewId { get; }

        /// <summary>
        /// The path shown in the bread crumb, e.g. "Internal storage/Download".
        /// </summary>
        public string BreadCrumbPath { get; }

        /// <summary>
        /// The folder listed by the file explorer service; empty for the root of a location.
        /// </summary>
        public string FolderName { get; }

        /// <summary>
        /// Index of the first visible item, saved when the step is left.
        /// </summary>
        public int ScrollPosition { get; set; }
    }
}
