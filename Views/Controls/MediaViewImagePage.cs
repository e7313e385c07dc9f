/*
 * Image page of the media viewer: it loads the file either as a GIF stream or as a bitmap and
 * shows it in a ZoomableImageView created at runtime inside a container layout. The image view's
 * enable and disable swipe events are forwarded to the viewer's pager, so gestures on the image
 * can turn page swiping off and on. Rotation, zoom reset and zoom queries pass through to the
 * image view and do nothing, or report not zoomed, until one exists.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.IO;
using System.Threading.Tasks;


namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class MediaViewImagePage : MediaViewPageBase
    {
        private LinearLayout imageViewLinearLayout;
        private ZoomableImageView imageView;

        public MediaViewImagePage(Context context) : base(context)
        {
        }

        public MediaViewImagePage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MediaViewImagePage(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MediaViewImagePage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Called from the base Initialize; loading starts without being awaited.
        /// </summary>
        protected override void InitializeChild()
        {
            this.imageViewLinearLayout = this.FindViewById<LinearLayout>(Resource.Id.mediaviewer_image_view);
            this.TryPopulatingMediaViewAsync(this.fileName, this.fileUri, this.mediaType);
        }

        /// <summary>
        /// Returns false for a null or empty GIF stream, a null bitmap or any exception; an image
        /// view is only created when content was loaded.
        /// </summary>
        private async Task<bool> TryPopulatingMediaViewAsync(string fileName, string fileUri, StorageMediaType storageMediaType)
        {
            try
            {
                this.mediaViewerProgressBar.Visibility = ViewStates.Visible;
                
                // GIF detection goes by the file name alone.
                if (MimeHelper.IsGifImageFile(fileName))
                {
                    var uri = Android.Net.Uri.Parse(fileUri);

                    using var fileStream = await FileExplorerService.LoadStreamAsync(this.mainActivity, fileUri, storageMediaType);
                    if (fileStream != null && fileStream.Length > 0)
                    {
                        await SetGifImageViewInsideContainerAsync(fileStream);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Bitmap? bitmap;
                    // Files of the Images media type are decoded through the media path; every
                    // other type is read as a plain file.
                    if(storageMediaType == StorageMediaType.Images)
                        bitmap = await FileExplorerService.GetBitmapFromMediaAsync(this.mainActivity, storageMediaType, fileUri);
                    else
                        bitmap = await FileExplorerService.GetBitmapFromFilesAsync(this.mainActivity, fileUri, false);

                    // A using block accepts a null bitmap and simply skips disposal in that case.
                    using (bitmap)
                    {
                        if (bitmap != null)
                        {
                            SetImageViewInsideContainer(bitmap);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (!this.isDisposed)
                {
                    this.mediaViewerProgressBar.Visibility = ViewStates.Gone;
                }
            }
        }

        private void SetImageViewInsideContainer(Bitmap bitmap)
        {
            CreateAndConfigureZoomableImageView();

            this.imageView?.SetImageBitmap(bitmap);
        }

        /// <summary>
        /// Each call adds a fresh view to the container; removing the handlers before adding them
        /// keeps exactly one subscription per event.
        /// </summary>
        private void CreateAndConfigureZoomableImageView()
        {
            this.imageView = new ZoomableImageView(this.mainActivity);
            this.imageViewLinearLayout.AddView(this.imageView);
            this.mediaViewer?.SetLayoutParamsForDynamicView(this.imageView);

            this.imageView.OnEnableSwipe -= ImageView_OnEnableSwipe;
            this.imageView.OnDisableSwipe -= ImageView_OnDisableSwipe;

            this.imageView.OnEnableSwipe += ImageView_OnEnableSwipe;
            this.imageView.OnDisableSwipe += ImageView_OnDisableSwipe;
        }

        /// <summary>
        /// Forwards the image view's request so the pager stops reacting to swipes.
        /// </summary>
        private void ImageView_OnDisableSwipe(object sender, EventArgs e)
        {
            this.mediaViewer?.EnableViewPagerSwiping(false);
        }

        private void ImageView_OnEnableSwipe(object sender, EventArgs e)
        {
            this.mediaViewer?.EnableViewPagerSwiping(true);
        }


        private async Task SetGifImageViewInsideContainerAsync(Stream stream)
        {
            CreateAndConfigureZoomableImageView();

            if (this.imageView != null)
            {
                await this.imageView.SetGIFImageStreamAsync(stream);
            }
        }

        public void RotateMedia()
        {
            try
            {
                this.imageView?.RotateView();
            }
            catch
            {

            }
        }

        internal void ResetZoom()
        {
            this.imageView?.ResetZoom();
        }

        /// <summary>
        /// False while no image view exists, such as during loading or after a failed load.
        /// </summary>
        internal bool IsZoomedIn()
        {
            if (this.imageView != null)
            {
                return this.imageView.IsZoomedIn();
            }

            return false;
        }

        /// <summary>
        /// Restores the image view's own swiping flag when the page is left.
        /// </summary>
        public override void OnUnselection()
        {
            if(this.imageView != null)
            {
                this.imageView.SwipingEnabled = true;
            }
        }

        /// <summary>
        /// Unsubscribes from the image view before removing and disposing it; base.Dispose then
        /// sets isDisposed, which the loading finally block checks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.imageView != null)
                {
                    this.imageView.OnEnableSwipe -= ImageView_OnEnableSwipe;
                    this.imageView.OnDisableSwipe -= ImageView_OnDisableSwipe;
                }

                this.imageViewLinearLayout?.RemoveAllViews();
                this.mediaViewerProgressBar?.Dispose();
                this.imageView?.Dispose();
                this.imageView = null;
            }

            base.Dispose(disposing);
        }
    }
}
