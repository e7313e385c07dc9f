/*
 * Five fragment types, each pairing MediaViewPageFragmentBase with one concrete page layout:
 * notepad, image, video, audio and a not-supported page. Every type has the same three
 * constructors. The parameterless one is for the fragment manager. The second passes the viewer,
 * file name, URI, media type and index to the base. The third takes IntPtr and JniHandleOwnership
 * and is used by the Android runtime when it wraps an existing Java object. The only behaviour
 * each type adds is InflateMediaViewPageBase, which inflates its own layout without attaching it
 * and casts the root to the matching page type.
 */
namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    using Android.Util;
    using System;
    using AndroidX.Fragment.App;
    using global::Android.Runtime;
    using Android.Views;
    using global::Com.TalmeRex.Launcher.WinX.Views.Controls;
    using global::Com.TalmeRex.Launcher.WinX.Utility;

    public class MediaViewPageNotepadFragment : MediaViewPageFragmentBase
    {
        /// <summary>
        /// Leaves the base fields unset. Android's fragment manager needs a public parameterless
        /// constructor to recreate fragments on its own.
        /// </summary>
        public MediaViewPageNotepadFragment() { }

        public MediaViewPageNotepadFragment(MediaViewer mediaViewer, string fileName, string fileUri, StorageMediaType mediaType, int indexPosition) : base(mediaViewer, fileName, fileUri, mediaType, indexPosition)
        { }

        protected MediaViewPageNotepadFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        /// <summary>
        /// Passing false for attachToRoot makes Inflate return the layout's own root rather than
        /// the container. The cast throws if that root is not a MediaViewNotepadPage.
        /// </summary>
        protected override MediaViewPageBase InflateMediaViewPageBase(LayoutInflater inflater, ViewGroup container)
        {
            return (MediaViewNotepadPage)inflater.Inflate(Resource.Layout.MediaViewNotepadPage, container, false);
        }
    }

    public class MediaViewPageImageFragment : MediaViewPageFragmentBase
    {
        public MediaViewPageImageFragment() { }

        public MediaViewPageImageFragment(MediaViewer mediaViewer, string fileName, string fileUri, StorageMediaType mediaType, int indexPosition) : base(mediaViewer, fileName, fileUri, mediaType, indexPosition)
        { }

        protected MediaViewPageImageFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override MediaViewPageBase InflateMediaViewPageBase(LayoutInflater inflater, ViewGroup container)
        {
            // Same pattern with the image layout. Its root must be a MediaViewImagePage or the
            // cast throws.
            return (MediaViewImagePage)inflater.Inflate(Resource.Layout.MediaViewImagePage, container, false);
        }
    }

    public class MediaViewPageVideoFragment : MediaViewPageFragmentBase
    {
        public MediaViewPageVideoFragment() { }

        public MediaViewPageVideoFragment(MediaViewer mediaViewer, string fileName, string fileUri, StorageMediaType mediaType, int indexPosition) : base(mediaViewer, fileName, fileUri, mediaType, indexPosition)
        { }

        protected MediaViewPageVideoFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override MediaViewPageBase InflateMediaViewPageBase(LayoutInflater inflater, ViewGroup container)
        {
            // Same pattern with the video layout and MediaViewVideoPage.
            return (MediaViewVideoPage)inflater.Inflate(Resource.Layout.MediaViewVideoPage, container, false);
        }
    }

    public class MediaViewPageAudioFragment : MediaViewPageFragmentBase
    {
        public MediaViewPageAudioFragment() { }

        public MediaViewPageAudioFragment(MediaViewer mediaViewer, string fileName, string fileUri, StorageMediaType mediaType, int indexPosition) : base(mediaViewer, fileName, fileUri, mediaType, indexPosition)
        { }

        protected MediaViewPageAudioFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override MediaViewPageBase InflateMediaViewPageBase(LayoutInflater inflater, ViewGroup container)
        {
            // Same pattern with the audio layout and MediaViewAudioPage.
            return (MediaViewAudioPage)inflater.Inflate(Resource.Layout.MediaViewAudioPage, container, false);
        }
    }

    public class MediaViewPageNotSupportedFragment : MediaViewPageFragmentBase
    {
        public MediaViewPageNotSupportedFragment() { }

        public MediaViewPageNotSupportedFragment(MediaViewer mediaViewer, string fileName, string fileUri, StorageMediaType mediaType, int indexPosition) : base(mediaViewer, fileName, fileUri, mediaType, indexPosition)
        { }

        protected MediaViewPageNotSupportedFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override MediaViewPageBase InflateMediaViewPageBase(LayoutInflater inflater, ViewGroup container)
        {
            // The pager adapter chooses this fallback page for files that none of its MIME checks
            // recognise.
            return (MediaViewNotSupportedPage)inflater.Inflate(Resource.Layout.MediaViewNotSupportedPage, container, false);
        }
    }
}
