/*
 * One clickable breadcrumb entry. It inflates its own layout, shows a segment name, and keeps the
 * index and parent control it was given so a tap can be forwarded to
 * BreadCrumbControl.SegmentClickedAsync. An isDisposed flag stops both late clicks and repeated
 * disposal.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using static _Microsoft.Android.Resource.Designer.Resource;
using IO = Java.IO;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class BreadCrumbSegment : LinearLayout
    {
        private static readonly string TAG = $"TalmeRexWinX_{nameof(BreadCrumbSegment)}";
        private BreadCrumbControl parentControl;
        private TextView textView;
        private bool isDisposed;
        public string SegmentName { get; set; }
        public int SegmentIndex { get; private set; }
        public BreadCrumbSegment(Context context) : base(context)
        {
            DrawViews(context);
        }

        public BreadCrumbSegment(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public BreadCrumbSegment(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        protected BreadCrumbSegment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.BreadCrumbSegment, this);
            Focusable = true;
        }

        internal void Initialize(BreadCrumbControl parentControl, string segmentName, int segmentIndex)
        {
            // Width wraps the name while height fills the container row.
            this.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
            this.parentControl = parentControl;
            this.SegmentName = segmentName;
            this.SegmentIndex = segmentIndex;
            this.textView = FindViewById<TextView>(Resource.Id.textView);
            this.textView.Text = segmentName;
            this.textView.ConfigureAsyncButtonHandlers(OnSegmentClickedAsync);
        }

        private async void OnSegmentClickedAsync(object sender, EventArgs e)
        {
            // A click delivered after Dispose is ignored once the flag is set.
            if (isDisposed) return;
            var button = (Android.Views.View)sender;
            await button.ShowPressEffectAsync();
            // If Dispose ran while the press effect was being awaited, parentControl is already
            // null and the tap is dropped.
            if (this.parentControl != null) await this.parentControl.SegmentClickedAsync(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Returning early makes a second Dispose a no-op; the flag is set for both values of
            // disposing.
            if (isDisposed) return;
            if (disposing)
            {
                this.parentControl = null;
                // The handler is removed before the text view is released so no click reaches a
                // disposed segment; the arrow icon is fetched by id because no field holds it.
                this.textView.RemoveButtonHandlers(OnSegmentClickedAsync);                
                FindViewById<CustomFontTextView>(Resource.Id.arrowIcon)?.Dispose();
                this.textView?.Dispose();
                
            }
            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
