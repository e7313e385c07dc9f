/*
 * Placeholder page for files the viewer cannot show: it starts hidden, becomes visible only after
 * a delay once selected, and hides again shortly after being left.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class MediaViewNotSupportedPage : MediaViewPageBase
    {
        public MediaViewNotSupportedPage(Context context) : base(context)
        {
        }

        public MediaViewNotSupportedPage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MediaViewNotSupportedPage(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MediaViewNotSupportedPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Only runs when the media type is not None, as the base Initialize checks.
        /// </summary>
        protected override void InitializeChild()
        {
            this.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Waits for the viewer's delayed page change and a further configured delay before showing
        /// the page.
        /// </summary>
        private async Task OnSelectionAsync()
        {
            await this.mediaViewer.ChangeCurrentPageDelayedAsync();
            await Task.Delay(Utility.BaseConstants.MediaViewerDelayInMsInMakingUnsupportedPageVisible);
            this.Visibility = ViewStates.Visible;
        }

        private async Task OnUnselectionAsync()
        {
            await Task.Delay(60);
            this.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The task is discarded, so selection returns at once and exceptions inside it are not
        /// observed here.
        /// </summary>
        public override void OnSelection()
        {
            _ = this.OnSelectionAsync();
        }

        public override void OnUnselection()
        {
            _ = this.OnUnselectionAsync();
        }
    }
}
