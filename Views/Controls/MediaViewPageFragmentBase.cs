/*
 * One page of a media viewer, hosted as a fragment. A subclass supplies the page view through
 * InflateMediaViewPageBase. OnCreateView initializes that page with the stored file details and
 * reports the page index to the MediaViewer. OnDestroyView tears the page down, tells the viewer
 * this index is gone and disposes the fragment. The disposed flag keeps that teardown from running
 * twice.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public abstract class MediaViewPageFragmentBase : Fragment
    {
        #region Private Field
        private MediaViewer mediaViewer;
        protected readonly string fileName;
        protected readonly string fileUri;
        protected readonly StorageMediaType mediaType;
        bool disposed = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves every field at its default, so mediaViewer is null and the page is initialized
        /// with null file values.
        /// </summary>
        public MediaViewPageFragmentBase()
        {

        }

        public MediaViewPageFragmentBase(MediaViewer mediaViewer, string fileName, string fileUri, StorageMediaType mediaType, int indexPosition)
        {
            this.mediaViewer = mediaViewer;
            this.fileName = fileName;
            this.fileUri = fileUri;
            this.mediaType = mediaType;
            this.IndexPosition = indexPosition;
        }

        protected MediaViewPageFragmentBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion
     
        #region Properties
        public Views.Controls.MediaViewPageBase MediaViewPageBase { get; private set; }
        public int IndexPosition { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Any failure is swallowed and returns null, so the fragment then has no view rather than
        /// crashing the host.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                this.MediaViewPageBase = InflateMediaViewPageBase(inflater, container);
                this.MediaViewPageBase.Initialize(this.mediaViewer, this.fileName, this.fileUri, this.mediaType);
                // Creating the view counts as selecting this page, and the viewer is told its
                // index.
                this.mediaViewer?.OnMediaPageSelected(this.IndexPosition);
                return this.MediaViewPageBase;
            }
            catch { return null;  }
        }

        protected abstract Views.Controls.MediaViewPageBase InflateMediaViewPageBase(LayoutInflater inflater, ViewGroup container);

        /// <summary>
        /// Each step is wrapped on its own so that one failure does not stop the rest. The page is
        /// cleaned up before the viewer is told, and the viewer reference is dropped before the
        /// fragment disposes itself.
        /// </summary>
        public override void OnDestroyView()
        {
            if (!this.disposed)
            {
                try
                {
                    this.MediaViewPageBase?.OnDestroyPage();
                    this.MediaViewPageBase?.Dispose();
                    this.MediaViewPageBase = null;
                }
                catch { }

                try
                {
                    this.mediaViewer?.OnDestroyFragment(this.IndexPosition);
                }
                catch { }
                this.mediaViewer = null;
                try
                {
                    base.OnDestroyView();
                }
                catch { }
                // Disposes this fragment after its view teardown. The disposed flag set next stops
                // a second call from repeating any of this.
                this.Dispose();

                this.disposed = true;
            }
        }
        #endregion
    }
}
