/*
 * Common base for the media viewer's pages: Initialize stores the viewer, file name, URI and media
 * type, looks up the shared progress bar, then lets the subclass build its content, skipping that
 * when the media type is None. Subclasses react to OnSelection and OnUnselection and check
 * isDisposed, set once by Dispose, to skip UI work that finishes after disposal.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public abstract class MediaViewPageBase : LinearLayout
    {
        protected ProgressBar mediaViewerProgressBar;
        protected MediaViewer mediaViewer;
        protected string fileName;
        protected string fileUri;
        protected StorageMediaType mediaType;
        protected bool isDisposed;

        /// <summary>
        /// Read from the static MainActivity instance rather than from the page's context.
        /// </summary>
        protected MainActivity mainActivity { get => MainActivity.MainActivityInstance; }

        public MediaViewPageBase(Context context) : base(context)
        {
        }

        public MediaViewPageBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MediaViewPageBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MediaViewPageBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void Initialize(MediaViewer mediaViewer, string fileName, string fileUri, StorageMediaType mediaType)
        {
            this.mediaViewer = mediaViewer;
            this.fileName = fileName;
            this.fileUri = fileUri;
            this.mediaType = mediaType;

            // Looked up before InitializeChild, since subclasses show this bar as soon as loading
            // starts.
            this.mediaViewerProgressBar = this.FindViewById<ProgressBar>(Resource.Id.mediaviewer_progress_bar);
            if (mediaType != StorageMediaType.None)
            {
                this.InitializeChild();
            }
        }

        /// <summary>
        /// Dispose() reaches the Dispose(bool) overrides with true, so subclass teardown, including
        /// the notepad's save prompt, starts here.
        /// </summary>
        internal virtual void OnDestroyPage()
        {
            this.Dispose();
        }

        public virtual void OnSelection()
        {
            // By default nothing to do
        }

        public virtual void OnUnselection()
        {
            // By default nothing to do
        }

        protected abstract void InitializeChild();

        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            // Set before any release work so repeated calls return at once.
            this.isDisposed = true;

            if (disposing)
            {
                this.mediaViewerProgressBar?.Dispose();
                this.mediaViewerProgressBar = null;
                this.mediaViewer = null;
            }

            base.Dispose(disposing);
        }
    }
}
