/*
 * ViewPager2 adapter that turns each entry of MediaViewerInput.FolderFiles into a fragment,
 * choosing the fragment type from the file name. It keeps a set of the fragments it creates so the
 * viewer can reach the page shown at a given index. ItemCount is fixed at construction from the
 * size of the folder list. Entries in the set are matched by IndexPosition: creating a fragment
 * first drops any earlier one at the same index, OnDestroyFragment removes entries, and
 * GetSelectedMediaViewPage looks one up. Dispose calls OnDestroyView on each tracked fragment and
 * then clears all references.
 */
namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    using System;
    using AndroidX.Fragment.App;
    using AndroidX.Lifecycle;
    using AndroidX.ViewPager2.Adapter;
    using Android.Util;
    using global::Android.Runtime;
    using System.Collections.Generic;
    using System.Linq;
    using global::Com.TalmeRex.Launcher.WinX.Data.MediaPlayback;
    using global::Com.TalmeRex.Launcher.WinX.FileExplorer;
    using global::Com.TalmeRex.Launcher.WinX.Views.Controls;

    public class MediaViewPagerAdapter : FragmentStateAdapter
    {
        private MediaViewer mediaViewer;
        private MediaViewerInput mediaViewerInput;
        private int itemCount;
        public override int ItemCount => this.itemCount;
        private HashSet<MediaViewPageFragmentBase> mediaViewPageFragmentHash = new HashSet<MediaViewPageFragmentBase>();

        public MediaViewPagerAdapter(MediaViewer mediaViewer, MediaViewerInput mediaViewerInput, FragmentManager fragmentManager, Lifecycle lifecycle) : base(fragmentManager, lifecycle)
        {
            this.mediaViewer = mediaViewer;
            this.mediaViewerInput = mediaViewerInput;
            // A null FolderFiles gives zero pages instead of failing here.
            this.itemCount = mediaViewerInput.FolderFiles == null ? 0 : mediaViewerInput.FolderFiles.Count;
        }

        protected MediaViewPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        /// <summary>
        /// The checks run in the order image, text, video, audio, so a name matching more than one
        /// gets the first match. A name matching none gets the not-supported page. The entry's
        /// PackageName serves as the file URI and its Label as the file name.
        /// </summary>
        public override Fragment CreateFragment(int currentIndex)
        {
            var currentPage = this.mediaViewerInput.FolderFiles[currentIndex];
            var fileUri = currentPage.PackageName;
            var fileName = currentPage.Label;
            var mediaType = this.mediaViewerInput.StorageMediaType;
            MediaViewPageFragmentBase mediaViewFragmentBase;

            if (MimeHelper.IsImageFile(fileName))
            {
                mediaViewFragmentBase = new MediaViewPageImageFragment(this.mediaViewer, fileName, fileUri, mediaType, currentIndex);
            }
            else if (MimeHelper.IsTextFile(fileName))
            {
                mediaViewFragmentBase = new MediaViewPageNotepadFragment(this.mediaViewer, fileName, fileUri, mediaType, currentIndex);
            }
            else if (MimeHelper.IsVideoFile(fileName))
            {
                mediaViewFragmentBase = new MediaViewPageVideoFragment(this.mediaViewer, fileName, fileUri, mediaType, currentIndex);
            }
            else if (MimeHelper.IsAudioFile(fileName))
            {
                mediaViewFragmentBase = new MediaViewPageAudioFragment(this.mediaViewer, fileName, fileUri, mediaType, currentIndex);
            }
            else
            {
                mediaViewFragmentBase = new MediaViewPageNotSupportedFragment(this.mediaViewer, fileName, fileUri, mediaType, currentIndex);
            }

            // Registration replaces any fragment already stored for this index. Through this path
            // the set therefore holds at most one fragment per position.
            AddToMediaViewPageFragmentHash(mediaViewFragmentBase);
            return mediaViewFragmentBase;
        }

        private void AddToMediaViewPageFragmentHash(MediaViewPageFragmentBase fragment)
        {
            if (fragment == null)
                return;

            // Without this removal, a recreated fragment for the same index would sit in the set
            // alongside the old one, and the lookup by index could return either of them.
            OnDestroyFragment(fragment.IndexPosition);
            this.mediaViewPageFragmentHash.Add(fragment);
        }

        /// <summary>
        /// Removes every tracked fragment with this index. An index that is not present leaves the
        /// set unchanged.
        /// </summary>
        internal void OnDestroyFragment(int indexPosition)
        {
            this.mediaViewPageFragmentHash.RemoveWhere(t => t.IndexPosition == indexPosition);
        }

        /// <summary>
        /// Returns null when no fragment is tracked for the index, or when the tracked fragment's
        /// MediaViewPageBase is null.
        /// </summary>
        internal MediaViewPageBase GetSelectedMediaViewPage(int indexPosition)
        {
            var selectedFragment = this.mediaViewPageFragmentHash.FirstOrDefault(t => t.IndexPosition == indexPosition);
            return selectedFragment?.MediaViewPageBase;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                this.mediaViewer = null;
                this.mediaViewerInput = null;
                // The loop runs over a copied list, so it is not affected if OnDestroyView changes
                // the set.
                this.mediaViewPageFragmentHash.ToList().ForEach(t => t.OnDestroyView());
                this.mediaViewPageFragmentHash.Clear();
                // Once the set is null, the other members that use it would throw. The adapter
                // must not be used after disposal.
                this.mediaViewPageFragmentHash = null;
                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        private static readonly string TAG = "TalmeRexWinX_" + typeof(MediaViewPagerAdapter).Name;
    }
}
