/*
 * Lets the user browse and search the installed app widget providers, and resize the picker panel.
 * Initialize finds the search box, list and buttons. OneTimePopulationWorkAsync clears the query
 * and builds a sorted provider list into a filterable adapter that also handles item clicks, and
 * query text changes and submissions then drive that adapter's filter. WinXSettingsChanged applies
 * the width and height stored in the launcher settings, while the arrow and reset methods change
 * the layout and write the new size back to settings. The resize button opens a transparent dialog
 * hosting a ResizeControl bound to this layout.
 */
using Android.Appwidget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using static Com.TalmeRex.Launcher.WinX.Utility.ThemeUtilities;
using static Com.TalmeRex.Launcher.WinX.Utility.BaseUtilities;

namespace Com.TalmeRex.Launcher.WinX.Widgets
{
    public class WidgetsPickerLayout : DynamicViewLayoutBase, SearchView.IOnQueryTextListener, IResizableControl
    {
        private readonly static string TAG = "TalmeRexWinX_" + nameof(WidgetsPickerLayout);
        private SearchView searchTextView;
        private ListView resultListView;
        /// <summary>
        /// Full sorted provider list handed to the adapter; OnQueryTextSubmit searches this list
        /// directly, not the filtered rows.
        /// </summary>
        private IList<LauncherAppWidgetInfo> widgetInfoList;
        private WidgetsFilterableAdapter filteredAdapter;
        /// <summary>
        /// Lower bound that the arrow methods apply to both width and height; sizeChangeStep is the
        /// amount each arrow press adds or removes.
        /// </summary>
        private int minWidgetsPickerViewSize;
        private int sizeChangeStep;
        /// <summary>
        /// Recreated on every resize click and disposed on dialog dismissal or view disposal;
        /// dialogFrag is the fragment that shows it.
        /// </summary>
        private ResizeControl resizeControl;
        private TransparentDialogFragment dialogFrag;
        private CustomFontTextView closeButton;
        private CustomFontTextView resizeButton;

        public WidgetsPickerLayout(Android.Content.Context context) : base(context)
        {
        }

        public WidgetsPickerLayout(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WidgetsPickerLayout(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected WidgetsPickerLayout(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void Initialize()
        {
            Log.Info(TAG, "Initialize");
            base.Initialize();
            // Size limits are read from the device constants once, after base initialization.
            minWidgetsPickerViewSize = MainActivityBase.DeviceConstants.MinSearchViewSize;
            sizeChangeStep = MainActivityBase.DeviceConstants.ResizeStep;

            searchTextView = FindViewById<SearchView>(Resource.Id.searchView);
            // This view is the query listener; Dispose clears the listener before disposing the
            // search view.
            searchTextView.SetOnQueryTextListener(this);

            resultListView = FindViewById<ListView>(Resource.Id.allWidgetsListView);
            closeButton = FindViewById<CustomFontTextView>(Resource.Id.closeButton);
            resizeButton = FindViewById<CustomFontTextView>(Resource.Id.resizeButton);
            ConfigureAsyncButtonHandlers(resizeButton, OnResizeButtonClicked);
            ConfigureAsyncButtonHandlers(closeButton, CloseButton_Click);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            // Calls UpdateDynamicViewsVisibility with null and discards the out value; this is the
            // close button's whole action.
            MainActivityBase.UpdateDynamicViewsVisibility(null, out _);
        }

        /// <summary>
        /// Rebuilds the list from scratch on each call: the wrappers are filled from
        /// GetInstalledProviders and ordered by Label, so labels Weather, Clock and Battery show as
        /// Battery, Clock, Weather.
        /// </summary>
        private void InitializeAdapter()
        {
            Log.Info(TAG, "Initialize");
            try
            {
                widgetInfoList = new List<LauncherAppWidgetInfo>();
                IList<AppWidgetProviderInfo> returnedWidgetInfo = MainActivityBase.AppWidgetHost.GetInstalledProviders();
                foreach (AppWidgetProviderInfo item in returnedWidgetInfo)
                {
                    widgetInfoList.Add(new LauncherAppWidgetInfo(MainActivityBase, item));
                }
                widgetInfoList = widgetInfoList.OrderBy(t => t.Label).ToList();
                // The old adapter is disposed only after the list points at the new one, so the
                // list never holds a disposed adapter; existing row views are disposed before the
                // swap.
                var oldAdapter = filteredAdapter;
                DisposeExistingWidgetListChildren();
                filteredAdapter = new WidgetsFilterableAdapter(MainActivityBase, Resource.Layout.widget_search_item, widgetInfoList);
                // The same adapter object serves as both data source and item click listener.
                resultListView.OnItemClickListener = filteredAdapter;
                resultListView.Adapter = filteredAdapter;
                oldAdapter?.Dispose();
            }
            catch (Exception ex)
            {
                // Failures are logged and reported instead of thrown; an exception before the new
                // adapter is assigned leaves the previous adapter on the list.
                Log.Error(TAG, $"{nameof(Initialize)}: Exception: {ex}");
                MainActivityBase.SendEmailForBenignException(ex, $"WidgetPickerLayout.{nameof(InitializeAdapter)}. Investigate");
            }
        }

        protected override int RecurringIntervalInMilliSeconds => 0;//No need to schedule recurring work.

        /// <summary>
        /// These flags tell the resize dialog that the picker supports smooth resizing, width
        /// changes and resetting its size.
        /// </summary>
        bool IResizableControl.SupportSmoothResize => true;

        bool IResizableControl.IsWidthChangeable => true;

        bool IResizableControl.SupportsResettingSize => true;

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, $"Inside {nameof(OneTimePopulationWorkAsync)}");
            // Clears the query without submitting it, so no stale filter text remains when the
            // adapter is rebuilt.
            searchTextView.SetQuery(string.Empty, false);
            InitializeAdapter();
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            return false;
        }

        /// <summary>
        /// Filters on every keystroke; the null-conditional skips filtering until an adapter
        /// exists. Returning false leaves SearchView's default handling in place.
        /// </summary>
        public bool OnQueryTextChange(string newText)
        {
            try
            {
                filteredAdapter?.Filter.InvokeFilter(newText);
            }
            catch
            {
                //Intentional. Occasional array out of bounds exception.
            }
            return false;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // Filters only when some label contains the query, ignoring case, so "clock" matches
            // "Digital Clock"; a query with no match leaves the list as text-change filtering left
            // it.
            bool hasAtLeastOneMatch = widgetInfoList.Any(widgetInfo => widgetInfo.Label.Contains(query, StringComparison.OrdinalIgnoreCase));
            if (hasAtLeastOneMatch)
            {
                filteredAdapter.Filter.InvokeFilter(query);
            }
            return false;
        }

        /// <summary>
        /// Alignment and base styling run first. The stored size is then copied into the layout
        /// params, and LayoutParameters is reassigned so the view applies the new size.
        /// </summary>
        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.Center);
            base.WinXSettingsChanged(sender, e);

            //Resize widget picker views properly.
            var layoutParameters = LayoutParameters;
            var settings = MainActivityBase.LauncherSettings;
            var wPickerViewHeight = settings.WidgetViewHeight;
            var wPickerViewWidth = settings.WidgetViewWidth;
            layoutParameters.Height = wPickerViewHeight;
            layoutParameters.Width = wPickerViewWidth;
            LayoutParameters = layoutParameters;

            LinearLayout centerContent = FindViewById<LinearLayout>(Resource.Id.mainContainer);

            // Legacy Windows 10 mode uses square corners; otherwise the inner container gets
            // NarrowRadius and the outer panel WideRadius.
            var rootRadius = settings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.NarrowRadius;
            var outlierRadius = settings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.WideRadius;

            SetRoundedViewColorAndRadius(this, WindowColor, outlierRadius, OutlineColor1);

            // The inner outline is dropped only in plain dark mode: IsDarkMode true with
            // super-dark off gives null, while super-dark or light mode keeps OutlineColor1.
            SetRoundedViewColorAndRadius(centerContent, WindowContentColor, rootRadius, !settings.IsSuperDarkModeActive && settings.IsDarkMode ? null : OutlineColor1);
        }

        private async void OnResizeButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync();
            try
            {
                var dialogFragmentTag = "WidgetsPickerViewResize_fragment";

                // Any previous ResizeControl is disposed before a new one is created, so repeated
                // clicks don't leave old controls alive. The new control is bound through
                // Initialize(this) and shown under a fixed fragment tag.
                resizeControl?.Dispose();
                resizeControl = new ResizeControl(MainActivityBase);
                dialogFrag = new TransparentDialogFragment(resizeControl);
                resizeControl.Initialize(this);
                dialogFrag.Show(MainActivityBase.FragmentManager, dialogFragmentTag);
            }
            catch (Exception ex)
            {
                // A failure shows a toast and is reported instead of escaping the async void
                // handler.
                MainActivityBase.ShowToast(Resource.String.Benign_error_occurred, ToastLength.Long);
                MainActivityBase.SendEmailForBenignException(ex, "Error during WidgetViewResizeButtonClick");
            }
        }

        void IResizableControl.OnDialogLaunch() { }

        void IResizableControl.OnDialogDismiss()
        {
            // Dismisses the dialog first, then disposes its control.
            dialogFrag.Dismiss();
            resizeControl?.Dispose();
        }

        /// <summary>
        /// Each arrow method reads the size stored in settings, not the current layout, moves it by
        /// one step, clamps it with Math.Max, applies it and saves it. Down shrinks the height:
        /// with height 320, step 40 and minimum 300, the result is max(300, 280) = 300. Any
        /// exception is swallowed.
        /// </summary>
        public void OnPressDownArrow()
        {
            try
            {
                var layoutParameters = LayoutParameters;
                var newWidgetsPickerViewHeight = Math.Max(minWidgetsPickerViewSize, MainActivityBase.LauncherSettings.WidgetViewHeight - sizeChangeStep);
                layoutParameters.Height = newWidgetsPickerViewHeight;
                LayoutParameters = layoutParameters;
                MainActivityBase.LauncherSettings.UpdateWidgetViewHeight(newWidgetsPickerViewHeight);
            }
            catch
            { }
        }

        /// <summary>
        /// Left widens the panel by one step, so width 600 with step 40 becomes 640; the clamp only
        /// matters when shrinking.
        /// </summary>
        public void OnPressLeftArrow()
        {
            try
            {
                var layoutParameters = LayoutParameters;
                var newWidgetsPickerViewWidth = Math.Max(minWidgetsPickerViewSize, MainActivityBase.LauncherSettings.WidgetViewWidth + sizeChangeStep);
                layoutParameters.Width = newWidgetsPickerViewWidth;
                LayoutParameters = layoutParameters;
                MainActivityBase.LauncherSettings.UpdateWidgetViewWidth(newWidgetsPickerViewWidth);
            }
            catch
            { }
        }

        /// <summary>
        /// Right narrows the panel, so width 600 becomes 560, and a width already at the minimum
        /// stays there.
        /// </summary>
        public void OnPressRightArrow()
        {
            try
            {
                var layoutParameters = LayoutParameters;
                var newWidgetsPickerViewWidth = Math.Max(minWidgetsPickerViewSize, MainActivityBase.LauncherSettings.WidgetViewWidth - sizeChangeStep);
                layoutParameters.Width = newWidgetsPickerViewWidth;
                LayoutParameters = layoutParameters;
                MainActivityBase.LauncherSettings.UpdateWidgetViewWidth(newWidgetsPickerViewWidth);
            }
            catch
            { }
        }

        /// <summary>
        /// Up grows the height by one step; no upper bound is applied here.
        /// </summary>
        public void OnPressUpArrow()
        {
            try
            {
                var layoutParameters = LayoutParameters;
                var newWidgetsPickerViewHeight = Math.Max(minWidgetsPickerViewSize, MainActivityBase.LauncherSettings.WidgetViewHeight + sizeChangeStep);
                layoutParameters.Height = newWidgetsPickerViewHeight;
                LayoutParameters = layoutParameters;
                MainActivityBase.LauncherSettings.UpdateWidgetViewHeight(newWidgetsPickerViewHeight);
            }
            catch
            { }
        }

        /// <summary>
        /// Takes the default width and height from the device constants, applies both in one layout
        /// update, then saves both to settings.
        /// </summary>
        public void OnResetSize()
        {
            try
            {
                var layoutParameters = LayoutParameters;

                var newWidgetsPickerViewHeight = MainActivityBase.DeviceConstants.DefaultWidgetViewHeight;
                layoutParameters.Height = newWidgetsPickerViewHeight;

                var newWidgetsPickerViewWidth = MainActivityBase.DeviceConstants.DefaultWidgetViewWidth;
                layoutParameters.Width = newWidgetsPickerViewWidth;

                LayoutParameters = layoutParameters;

                MainActivityBase.LauncherSettings.UpdateWidgetViewHeight(newWidgetsPickerViewHeight);
                MainActivityBase.LauncherSettings.UpdateWidgetViewWidth(newWidgetsPickerViewWidth);
            }
            catch
            { }
        }

        #region IDisposableMembers

        /// <summary>
        /// The IsDisposed guard makes a second call a no-op. The query listener is cleared before
        /// the search view is disposed, and the adapter is detached from the list before both are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed) return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                resizeControl?.Dispose();
                searchTextView?.SetOnQueryTextListener(null);
                searchTextView?.Dispose();
                RemoveButtonHandlers(resizeButton, OnResizeButtonClicked);
                RemoveButtonHandlers(closeButton, CloseButton_Click);
                closeButton?.Dispose();
                resizeButton?.Dispose();
                DisposeExistingWidgetListChildren();
                resultListView.Adapter = null;
                filteredAdapter?.Dispose();
                resultListView?.Dispose();
                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes and removes the list's current row views; called before an adapter swap and
        /// during Dispose.
        /// </summary>
        private void DisposeExistingWidgetListChildren()
        {
            resultListView.DisposeAndRemoveChildren();
        }

        #endregion
    }
}
