/*
 * Shows a folder path as a row of tappable segments after a root icon. Initialize splits the path,
 * picks CurrentFolderName, and rebuilds one BreadCrumbSegment per non-empty segment inside a
 * horizontal scroll view, which is then scrolled to its end. Segment taps arrive through
 * SegmentClickedAsync and icon taps through OnRootFolderButtonClicked. Both raise
 * BreadcrumbClickedAsync, carrying a segment index for a segment or null for the root.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;

using static _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class BreadCrumbControl : LinearLayout
    {
        public delegate Task BreadcrumClickedEventHandlerAsync(object sender, BreadcrumbClickedEventArgs e);
        private static readonly string TAG = $"TalmeRexWinX_{nameof(BreadCrumbControl)}";
        private LinearLayout breadCrumbContainer;
        private ImageView myPcIcon;
        public event BreadcrumClickedEventHandlerAsync BreadcrumbClickedAsync;
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;
        public string[] Segments { get; private set; }
        public string CurrentFolderName { get; private set; }
        public BreadCrumbControl(Context context) : base(context)
        {
            DrawViews(context);
        }
        public BreadCrumbControl(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            DrawViews(context);
        }
        public BreadCrumbControl(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }
        /// <summary>
        /// Used when wrapping an existing Java object, so no layout is inflated here.
        /// </summary>
        protected BreadCrumbControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        private void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.BreadCrumbControl, this);            
        }

        public void Initialize(string path)
        {
            // Example: "/sdcard/Download/" trims to "sdcard/Download" and splits into ["sdcard",
            // "Download"], making "Download" the current folder; "/" or "" trims to empty, giving
            // no segments, a visible root label and ThisPCFolderName as the current folder.
            path = path.Trim('/');
            if (!string.IsNullOrEmpty(path))
            {
                Segments = path.Split("/");
            }
            else
            {
                Segments = System.Array.Empty<string>();
            }
            this.breadCrumbContainer = FindViewById<LinearLayout>(Resource.Id.breadCrumbContainer);
            var myPcTextView = FindViewById<TextView>(Resource.Id.myPC_text);
            if (Segments.Length == 0)
            {
                myPcTextView.Visibility = ViewStates.Visible;
                this.CurrentFolderName = MainActivity.FileExplorerService.ThisPCFolderName;
            }
            else
            {
                myPcTextView.Visibility = ViewStates.Gone;
                this.CurrentFolderName = this.Segments[Segments.Length-1];
            }
            myPcIcon = FindViewById<ImageView>(Resource.Id.myPCImageView);
            myPcIcon.ConfigureAsyncButtonHandlers(OnRootFolderButtonClicked);
            InflateBreadCrums(Segments);
        }
        private async void OnRootFolderButtonClicked(object sender, EventArgs e)
        {
            var button = (Android.Views.View)sender;
            await button.ShowPressEffectAsync();
            // A null index in the event args stands for the root, as opposed to a segment's own
            // index.
            if (this.BreadcrumbClickedAsync != null) await this.BreadcrumbClickedAsync(this, new BreadcrumbClickedEventArgs(null));
        }
        private void InflateBreadCrums(string[] segments)
        {
            DisposeExistingBreadcrumbSegments();
            breadCrumbContainer.RemoveAllViews();
            if (segments != null)
            {
                // Index i is the position in Segments, not among the shown views: "a//b" splits to
                // ["a", "", "b"], the empty entry gets no view, and "b" keeps index 2 so it still
                // lines up with Segments.
                for (int i = 0; i < segments.Length; i++)
                {
                    if (!string.IsNullOrEmpty(segments[i]))
                    {
                        var segment = new BreadCrumbSegment(MainActivity);
                        segment.Initialize(this, segments[i], i);
                        breadCrumbContainer.AddView(segment);
                    }
                }
                AlignBreadCrumsToRight();
            }
        }
        public void AlignBreadCrumsToRight()
        {
            var scrollView = FindViewById<HorizontalScrollView>(Resource.Id.scrollView);
            // Scrolls to the trailing side (left under RTL) so the deepest segment stays visible;
            // posting with a 10 ms delay lets the new children be laid out before the scroll
            // extent is used.
            Action delayedAction = () => {
                scrollView.FullScroll(MainActivity.DeviceConstants.IsRtl ? FocusSearchDirection.Left : FocusSearchDirection.Right);
            };
            scrollView.PostDelayed(delayedAction, 10);
        }


        /// <summary>
        /// Called by each segment when tapped; a null segment reports a null index, the same as the
        /// root icon.
        /// </summary>
        internal async Task SegmentClickedAsync(BreadCrumbSegment? breadCrumbSegment)
        {
            int? segmentIndex = breadCrumbSegment?.SegmentIndex;
            if (this.BreadcrumbClickedAsync != null) await this.BreadcrumbClickedAsync(this, new BreadcrumbClickedEventArgs(segmentIndex));
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the icon's handler and all subscribers, then the segment views, before the
            // base releases the Java peer.
            if (disposing)
            {
                myPcIcon.RemoveButtonHandlers(OnRootFolderButtonClicked);
                BreadcrumbClickedAsync = null;
                DisposeExistingBreadcrumbSegments();
                myPcIcon?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void DisposeExistingBreadcrumbSegments()
        {
            this.breadCrumbContainer.DisposeAndRemoveChildren();
        }
    }
}
