using System;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer
{
    /// <summary>
    /// Arguments for the <see cref="BreadcrumbLayout.BreadcrumbClicked"/> event.
    /// </summary>
    public class BreadcrumbClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="BreadcrumbClickedEventArgs"/> class.
        /// </summary>
        /// <param name="breadCrumbSegmentIndex">The index of the breadcrumb that was clicked.</param>
        public BreadcrumbClickedEventArgs(int? breadCrumbSegmentIndex)
        {
            this.BreadCrumbSegmentIndex = breadCrumbSegmentIndex;
        }

        /// <summary>
        /// The index of the breadcrumb that was clicked.
        /// </summary>
        public int? BreadCrumbSegmentIndex { get; }
    }
}
