/*
 * Forwards ViewPager2 page-selection events to the owning MediaViewer and otherwise keeps the base
 * callback behaviour. Disposing drops the viewer reference.
 */
using Android.Util;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Widget;
using global::Android.Runtime;
using global::Com.TalmeRex.Launcher.WinX.Data;
using global::Com.TalmeRex.Launcher.WinX.FileExplorer;
using global::Com.TalmeRex.Launcher.WinX.Views;
using global::Com.TalmeRex.Launcher.WinX.Views.Controls;
using global::Java.Interop;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    public class MediaViewPagerOnPageChangeCallback : ViewPager2.OnPageChangeCallback
    {
        private MediaViewer mediaViewer;

        public MediaViewPagerOnPageChangeCallback(MediaViewer mediaViewer) => this.mediaViewer = mediaViewer;

        public override void OnPageSelected(int position)
        {
            // The viewer is told about the selection before the base handler runs. After Dispose
            // the field is null, so a later event would throw here.
            this.mediaViewer.OnPageSelected(position);
            base.OnPageSelected(position);
        }

        public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            // Scroll events pass straight to the base with no extra handling.
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mediaViewer = null;
            }

            base.Dispose(disposing);
        }

        private static readonly string TAG = "TalmeRexWinX_" + typeof(MediaViewPagerOnPageChangeCallback).Name;
    }
}
