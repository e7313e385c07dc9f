/*
 * Shows the device's contacts in a resizable launcher widget. They sit in an expandable list
 * grouped by letter, with a search filter, a narrow letter index strip to drag along, and a full
 * letter grid that opens when a group label is pressed. Initialize wires the views, the adapter
 * and the event handlers. UpdateExpandableListViewDataAsync loads contacts only while
 * contactListInitialized is false, so refresh, the favorites toggle and contact-change events
 * clear that flag to force a reload. Resizing goes through a ResizeControl dialog that calls back
 * into the arrow and reset methods. Each change is written to LauncherSettings, which
 * WinXSettingsChanged reads back. Dispose detaches every handler and global event subscription
 * that Initialize attached.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Java.Security;

namespace Com.TalmeRex.Launcher.WinX.Widgets
{
    /// <summary>
    /// Also acts as the query listener for the search box, the touch listener for the letter index
    /// strip, and the resize target handed to ResizeControl.
    /// </summary>
    public class ContactsViewLayout : DynamicViewLayoutBase, SearchView.IOnQueryTextListener, View.IOnTouchListener, IResizableControl
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(ContactsViewLayout).Name;

        private SearchView searchContacts;
        private AppExpandableListAdapter expandableListViewAdapter;
        private ContactsDisplayFlag currentContactsDisplayFlag;
        /// <summary>
        /// Lower bound for both height and width in every arrow-key resize; it is read once from
        /// device constants during Initialize.
        /// </summary>
        private int minContactsViewSize;
        /// <summary>
        /// Pixel amount added or removed from the stored height or width on each arrow press.
        /// </summary>
        private int sizeChangeStep;
        private ExpandableListView expandableListView;
        private ScrollView alphabetGridScrollView;
        private ScrollView alphabetRowScrollView;
        private GridLayout alphabetGridLayout;
        private GridLayout alphabetRowLayout;
        private LinearLayout contactsListViewContainer;
        /// <summary>
        /// Height of one letter in the index strip. OnTouch also divides by it to turn a touch's y
        /// position into a group index.
        /// </summary>
        private int indexLetterHeight;
        private int indexLetterWidth;
        /// <summary>
        /// Group index last jumped to during a drag on the index strip, so a Move within the same
        /// letter does not reselect the group. It starts at 0 and is set to -1 on each Up.
        /// </summary>
        private int earlierGroupIndex;
        private LinearLayout contactsSerachViewLayout;
        /// <summary>
        /// Guards the contact load in UpdateExpandableListViewDataAsync. While it is true, calls to
        /// that method do nothing but reapply the visibility in its finally block.
        /// </summary>
        private bool contactListInitialized;
        private RibbonButtonControl favoriteContactsButton;
        private ProgressBar contactsLoadingProgress;
        private TextView emptyContactsMessageTextView;
        /// <summary>
        /// Set during each load and read in the finally block to choose between the empty-list
        /// message and the search bar.
        /// </summary>
        private bool noApps;
        private ResizeControl resizeControl;
        private TransparentDialogFragment dialogFrag;
        private CustomFontTextView addNewContactButton;
        private CustomFontTextView refreshContactButton;
        private CustomFontTextView resizeButton;

        #region Constructor and Initializer

        public ContactsViewLayout(Context context) : base(context)
        {
        }

        public ContactsViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ContactsViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ContactsViewLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// InitializeExpandableListView must run before InitializeAdapter, because the adapter is
        /// built on expandableListView. The two global event subscriptions at the end are removed
        /// again in Dispose.
        /// </summary>
        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");

            InitializeExpandableListView();

            base.Initialize();

            favoriteContactsButton = FindViewById<RibbonButtonControl>(Resource.Id.FavoriteContactsButton);
            favoriteContactsButton.ConfigureAsyncButtonHandlers(OnFavoriteContactsButtonClicked);

            minContactsViewSize = MainActivityBase.DeviceConstants.MinContactsViewSize;
            sizeChangeStep = MainActivityBase.DeviceConstants.ResizeStep;

            searchContacts = FindViewById<SearchView>(Resource.Id.SearchContactsView);
            searchContacts.SetOnQueryTextListener(this);
            resizeButton = FindViewById<CustomFontTextView>(Resource.Id.ContactsViewResizeButton);

            contactsLoadingProgress = FindViewById<ProgressBar>(Resource.Id.ContactsLoadingProgress);
            emptyContactsMessageTextView = FindViewById<TextView>(Resource.Id.ContactListEmptyMessage);

            resizeButton.ConfigureAsyncButtonHandlers(OnResizeButtonClicked);
            addNewContactButton = FindViewById<CustomFontTextView>(Resource.Id.ContactsViewAddNewContactButton);
            addNewContactButton.ConfigureAsyncButtonHandlers(OnAddNewContactButtonClicked);
            refreshContactButton = FindViewById<CustomFontTextView>(Resource.Id.ContactsViewRefreshButton);
            refreshContactButton.ConfigureAsyncButtonHandlers(OnRefreshContactButtonClicked);

            InitializeAdapter();
            InitializeIndexLetterHeight();
            indexLetterWidth = MainActivityBase.DeviceConstants.XXWideMargin;
            MainActivityBase.LauncherSettings.MakeAppIndexFontSmallSettingChanged += LauncherSettings_MakeAppIndexFontSmallSettingChanged;
            MainActivityBase.ContactsService.ContactChangedAsync += ContactsService_ContactChangedAsync;
        }

        /// <summary>
        /// Only the index strip gets this view as its touch listener. Letters in the full grid are
        /// handled by click handlers in PopulateAlphabetLayout.
        /// </summary>
        private void InitializeExpandableListView()
        {
            contactsSerachViewLayout = FindViewById<LinearLayout>(Resource.Id.ContactsSerachViewLayout);
            expandableListView = FindViewById<ExpandableListView>(Resource.Id.AppExpandableListView);
            alphabetGridScrollView = FindViewById<ScrollView>(Resource.Id.AlphabetGridScrollView);
            alphabetRowScrollView = FindViewById<ScrollView>(Resource.Id.AlphabetRowScrollView);
            alphabetGridLayout = FindViewById<GridLayout>(Resource.Id.AlphabetGridLayout);
            alphabetRowLayout = FindViewById<GridLayout>(Resource.Id.AlphabetRowLayout);
            contactsListViewContainer = FindViewById<LinearLayout>(Resource.Id.ContactsListViewContainer);
            alphabetRowLayout.SetOnTouchListener(this);
        }

        /// <summary>
        /// A failure here is reported through SendEmailForBenignException and not rethrown, so
        /// Initialize goes on to set up the remaining controls.
        /// </summary>
        private void InitializeAdapter()
        {
            try
            {
                expandableListViewAdapter = new AppExpandableListAdapter(expandableListView, false);

                // The adapter serves as the group click listener as well as the data source. Its
                // DataSetChanged event keeps the index strip in step with the current groups, and
                // its label event opens the letter grid.
                expandableListView.SetOnGroupClickListener(expandableListViewAdapter);
                expandableListView.SetAdapter(expandableListViewAdapter);
                expandableListViewAdapter.DataSetChanged += ExpandableListViewAdapter_DataSetChanged;
                expandableListViewAdapter.OnLabelButtonPressed += ExpandableListViewAdapter_OnLabelButtonPressed;
            }
            catch (Exception ex)
            {
                MainActivityBase.SendEmailForBenignException(ex, $"{nameof(ContactsViewLayout)}.{nameof(InitializeAdapter)}. Investigate");
            }
        }

        private void InitializeIndexLetterHeight()
        {
            // With the small-index-font setting on, each letter row uses WideMargin as its height;
            // otherwise it uses IndexLetterHeight.
            indexLetterHeight = MainActivityBase.LauncherSettings.MakeAppIndexFontSmall ? MainActivityBase.DeviceConstants.WideMargin : MainActivityBase.DeviceConstants.IndexLetterHeight;
        }
        /// <summary>
        /// Letter heights and text sizes depend on the small-font setting, so the strip is rebuilt
        /// whenever that setting changes.
        /// </summary>
        private void LauncherSettings_MakeAppIndexFontSmallSettingChanged(object sender, EventArgs e)
        {
            InitializeIndexLetterHeight();
            PopulateAlphabetLayout(alphabetRowLayout, false);
        }

        /// <summary>
        /// Reuses the refresh button handler with a null sender to reload the contacts. That
        /// handler is async void, so the next line runs as soon as the handler first yields, not
        /// after loading ends.
        /// </summary>
        private async Task ContactsService_ContactChangedAsync(object sender, EventArgs e)
        {
            await Task.Delay(0);
            var currentScrollPosition = expandableListView.VerticalScrollbarPosition;
            OnRefreshContactButtonClicked(null, null);
            expandableListView.VerticalScrollbarPosition = currentScrollPosition;
        }
        /// <summary>
        /// Filtering and reloads both change the adapter's groups, so the strip is rebuilt to list
        /// only the letters now present.
        /// </summary>
        private void ExpandableListViewAdapter_DataSetChanged(object sender, EventArgs e)
        {
            PopulateAlphabetLayout(alphabetRowLayout, false);
        }

        #endregion

        #region HomecomputerScreenToggling

        /// <summary>
        /// organizeColumns true builds the full letter grid: square ButtonSize buttons with click
        /// handlers, arranged into columns. False builds the narrow index strip without click
        /// handlers, because touches there go through OnTouch. Either way, each button's Tag is the
        /// adapter group index it came from.
        /// </summary>
        private void PopulateAlphabetLayout(GridLayout gridLayout, bool organizeColumns)
        {
            try
            {
                var deviceConstants = MainActivityBase.DeviceConstants;
                // Existing buttons lose their handlers and are disposed before RemoveAllViews
                // detaches them, so rebuilding does not leave old handlers attached.
                DisposeExistingAlphabetRowButtons(gridLayout);
                gridLayout.RemoveAllViews();

                var alphabets = expandableListViewAdapter.FilteredGroupNames;
                var itemCount = alphabets.Count;
                var margin = MainActivityBase.DeviceConstants.TinyMargin;

                var buttonWidth = organizeColumns ? deviceConstants.ButtonSize : indexLetterWidth;
                var buttonHeight = organizeColumns ? deviceConstants.ButtonSize : indexLetterHeight;
                // The grid always uses MediumTextSize. The strip uses TinyTextSize or
                // SmallTextSize, following the same small-font setting as indexLetterHeight.
                var textSize = organizeColumns ? deviceConstants.MediumTextSize : MainActivityBase.LauncherSettings.MakeAppIndexFontSmall ? deviceConstants.TinyTextSize : deviceConstants.SmallTextSize;

                var noAppsString = MainActivityBase.GetString(Resource.String.NoApps);
                var untitledString = MainActivityBase.GetString(Resource.String.Untitled);
                for (var i = 0; i < itemCount; i++)
                {
                    var appName = alphabets[i];
                    // Single-character group names are used as they are. Of the longer names, only
                    // the NoApps and Untitled strings are kept, shown as the Hash and NumberSign
                    // strings; every other longer name gets no button. For example, groups ["A",
                    // "B", "Untitled"] give buttons A (tag 0), B (tag 1) and NumberSign (tag 2).
                    if (appName.Length > 1)
                    {
                        if (appName == noAppsString)
                        {
                            appName = MainActivityBase.GetString(Resource.String.Hash);
                        }
                        else if (appName == untitledString)
                        {
                            appName = MainActivityBase.GetString(Resource.String.NumberSign);
                        }
                        else
                        {
                            continue;
                        }
                    }

                    var alphaButton = new CustomFontTextView2(MainActivityBase)
                    {
                        Text = appName,
                        TextSize = textSize,
                        Tag = i
                    };

                    // The button is added first so that the GridLayout gives it default layout
                    // params, which are then resized and assigned back.
                    gridLayout.AddView(alphaButton);
                    var layoutparams = alphaButton.LayoutParameters;
                    layoutparams.Width = buttonWidth;
                    layoutparams.Height = buttonHeight;

                    alphaButton.Gravity = GravityFlags.Center;
                    alphaButton.LayoutParameters = layoutparams;
                    alphaButton.Tag = i;

                    if (organizeColumns)
                    {
                        alphaButton.ConfigureAsyncButtonHandlers(OnLetterButtonClickAsync);
                    }
                }

                if (organizeColumns)
                {
                    // OrganizeGridLayoutColumns receives the stored contacts width plus one button
                    // width as the width to fill, together with the button width.
                    var expandedWidth = MainActivityBase.LauncherSettings.ContactsViewWidth + buttonWidth;
                    gridLayout.OrganizeGridLayoutColumns(expandedWidth, buttonWidth);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"{nameof(PopulateAlphabetLayout)}. Exception: {ex}");
            }
        }

        /// <summary>
        /// Click handler for the letter grid buttons. After the press effect, it jumps to the group
        /// index stored in the button's Tag.
        /// </summary>
        public async void OnLetterButtonClickAsync(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync(); // provides visual notification of the button push

            OnLetterButtonClickAsync((int)button.Tag);
        }

        /// <summary>
        /// Switches from the grid back to the list, search bar and index strip, then selects the
        /// group. OnTouch calls it directly too, without the press effect.
        /// </summary>
        public void OnLetterButtonClickAsync(int groupIndex)
        {
            alphabetGridScrollView.Visibility = ViewStates.Gone;
            contactsListViewContainer.Visibility = ViewStates.Visible;
            contactsSerachViewLayout.Visibility = ViewStates.Visible;
            SetAlphabetRowScrollViewVisibility(true);
            expandableListView.SetSelectedGroup(groupIndex);
        }

        private void SetAlphabetRowScrollViewVisibility(bool visible)
        {
            SetAlphabetRowScrollViewVisibility(alphabetRowScrollView, visible);
        }

        /// <summary>
        /// Pressing a group label swaps the list, search bar and strip for the letter grid. The
        /// grid takes the stored contacts height and the stored width plus the strip width, so it
        /// fills the space the list and strip used.
        /// </summary>
        private void ExpandableListViewAdapter_OnLabelButtonPressed(object sender, EventArgs e)
        {
            contactsSerachViewLayout.Visibility = ViewStates.Gone;
            contactsListViewContainer.Visibility = ViewStates.Gone;
            SetAlphabetRowScrollViewVisibility(false);
            alphabetGridScrollView.Visibility = ViewStates.Visible;

            var layoutparams = alphabetGridScrollView.LayoutParameters;
            layoutparams.Height = MainActivityBase.LauncherSettings.ContactsViewHeight;
            layoutparams.Width = MainActivityBase.LauncherSettings.ContactsViewWidth + indexLetterWidth;
            alphabetGridScrollView.LayoutParameters = layoutparams;

            PopulateAlphabetLayout(alphabetGridLayout, true);
        }

        private static void SetAlphabetRowScrollViewVisibility(ScrollView scrollView, bool visible)
        {
            scrollView.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }
        #endregion

        #region MethodsAndProperties

        /// <summary>
        /// A zero interval goes with RecurringPopulationWorkAsync below, which does nothing and
        /// returns false.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => 0; // Disabled for now

        bool IResizableControl.SupportSmoothResize => true;

        bool IResizableControl.IsWidthChangeable => true;

        bool IResizableControl.SupportsResettingSize => true;
        /// <summary>
        /// Clears any leftover query and returns to the list view. The load is started without
        /// being awaited, so this method finishes before the contacts arrive.
        /// </summary>
        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");
            await Task.Delay(0);
            searchContacts.SetQuery(string.Empty, false);
            HideAlphabetGrid();
            UpdateExpandableListViewDataAsync();
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            return false;
        }

        bool SearchView.IOnQueryTextListener.OnQueryTextChange(string newText)
        {
            return ExecuteSearch(newText);
        }

        bool SearchView.IOnQueryTextListener.OnQueryTextSubmit(string query)
        {
            return ExecuteSearch(query);
        }

        /// <summary>
        /// Text changes and submits both filter the adapter. Filter exceptions are swallowed.
        /// Returning false tells the SearchView the event was not handled, so its own default
        /// handling still runs.
        /// </summary>
        private bool ExecuteSearch(string query)
        {
            try
            {
                expandableListViewAdapter.Filter.InvokeFilter(query);
            }
            catch { }

            return false;
        }

        protected override void WinXSettingsChanged(object sender, EventArgs e)
        {
            AdjustLayoutAlignmentRules(DynamicViewAlignment.Top);
            base.WinXSettingsChanged(sender, e);

            var settings = MainActivityBase.LauncherSettings;

            // Applies the persisted height and width, which the resize methods update, to the
            // list.
            var expandableListViewLayoutparams = expandableListView.LayoutParameters;
            expandableListViewLayoutparams.Height = settings.ContactsViewHeight;
            expandableListViewLayoutparams.Width = settings.ContactsViewWidth;
            expandableListView.LayoutParameters = expandableListViewLayoutparams;

            // Legacy Windows 10 mode draws square corners, with radius 0, for both the window and
            // the search bar.
            var searchBarRadius = settings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.NarrowRadius;
            var windowRadius = settings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.WideRadius;

            this.SetRoundedViewColorAndRadius(ThemeUtilities.WindowColor, windowRadius, ThemeUtilities.OutlineColor1);
            // The search bar outline is drawn in super dark mode or in light mode; in ordinary
            // dark mode the stroke color is null.
            Color? childStrokeColor = settings.IsSuperDarkModeActive || !settings.IsDarkMode ? ThemeUtilities.OutlineColor1 : null;
            contactsSerachViewLayout.SetRoundedViewColorAndRadius(ThemeUtilities.WindowContentColor, searchBarRadius, childStrokeColor);
        }

        #endregion

        #region ResizeUtilities

        /// <summary>
        /// Loads contacts only while contactListInitialized is false. The finally block runs on
        /// every exit, including the early permission return and a swallowed exception. When the
        /// widget is not disposed, it sets the search bar, empty message and progress bar from
        /// noApps. For example, if the first call returns for lack of permission, noApps is still
        /// false, so the search bar shows and the message stays hidden.
        /// </summary>
        private async Task UpdateExpandableListViewDataAsync()
        {
            try
            {
                if (!contactListInitialized)
                {
                    // Without contacts write permission, nothing is loaded and the flag stays
                    // false, so a later call tries again.
                    if (!MainActivityBase.PermissionsManager.CheckContactsWritePermission()) return;

                    contactsSerachViewLayout.Visibility = ViewStates.Gone;
                    emptyContactsMessageTextView.Visibility = ViewStates.Gone;
                    contactsLoadingProgress.Visibility = ViewStates.Visible;
                    var allApps = await MainActivityBase.ContactsService.GetAllContactsAsync(currentContactsDisplayFlag);
                    // A null or empty result counts as no contacts. The null list is still passed
                    // to the adapter as it is.
                    noApps = allApps == null || allApps.Count <= 0;
                    expandableListViewAdapter.UpdateAllLists(allApps, null, null);
                    contactListInitialized = true;
                    // Submitting the current query again applies the existing search text to the
                    // freshly loaded data, through OnQueryTextSubmit and then ExecuteSearch.
                    searchContacts.SetQuery(searchContacts.Query, true);
                }
                return;
            }
            catch { return; }
            finally
            {
                if (!IsDisposed)
                {
                    contactsSerachViewLayout.Visibility = noApps ? ViewStates.Gone : ViewStates.Visible;
                    emptyContactsMessageTextView.Visibility = noApps ? ViewStates.Visible : ViewStates.Gone;
                    contactsLoadingProgress.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Clearing the flag is what makes the following update actually reload, rather than just
        /// reapply visibility.
        /// </summary>
        public async void OnRefreshContactButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync(); // provides visual notification of the button push

            HideAlphabetGrid();
            contactListInitialized = false;
            await UpdateExpandableListViewDataAsync();
        }

        public async void OnAddNewContactButtonClicked(object sender, EventArgs e)
        {
            try
            {
                var button = (View)sender;
                await button.ShowPressEffectAsync(); // provides visual notification of the button push
                MainActivityBase.ContactsService.AddContact();
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"{nameof(OnAddNewContactButtonClicked)}. Exception: {ex}");
            }
        }

        /// <summary>
        /// Toggles between All and Favorite, and the latched button shows which is active. Any
        /// other flag value is left unchanged. The reload then uses the new flag in
        /// GetAllContactsAsync.
        /// </summary>
        public async void OnFavoriteContactsButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync(); // provides visual notification of the button push

            switch (currentContactsDisplayFlag)
            {
                case ContactsDisplayFlag.All:
                    currentContactsDisplayFlag = ContactsDisplayFlag.Favorite;
                    favoriteContactsButton.Latched = true;
                    break;
                case ContactsDisplayFlag.Favorite:
                    currentContactsDisplayFlag = ContactsDisplayFlag.All;
                    favoriteContactsButton.Latched = false;
                    break;
            }

            HideAlphabetGrid();
            contactListInitialized = false;
            await UpdateExpandableListViewDataAsync();
        }

        /// <summary>
        /// Each press disposes the previous ResizeControl before building a new one and its dialog.
        /// The control is initialized with this widget, which answers the resize callbacks.
        /// Failures show a toast and are reported without being rethrown.
        /// </summary>
        public async void OnResizeButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await button.ShowPressEffectAsync(); // provides visual notification of the button push

            try
            {
                HideAlphabetGrid();

                const string dialogFragmentTag = "ContactsViewViewResize_fragment";
                resizeControl?.Dispose();
                resizeControl = new ResizeControl(MainActivityBase);
                dialogFrag = new TransparentDialogFragment(resizeControl);
                resizeControl.Initialize(this);
                dialogFrag.Show(MainActivityBase.FragmentManager, dialogFragmentTag);
            }
            catch (Exception ex)
            {
                BaseUtilities.ShowToast(MainActivityBase, Resource.String.CouldNotExecuteCommand, ToastLength.Long);
                MainActivityBase.SendEmailForBenignException(ex, "Error during ContactsViewResizeButtonClick");
            }
        }
        /// <summary>
        /// Restores the normal view, with search bar, list and index strip visible and the letter
        /// grid gone. Refresh, favorites, resize and first population all start from this state.
        /// </summary>
        private void HideAlphabetGrid()
        {
            contactsSerachViewLayout.Visibility = ViewStates.Visible;
            contactsListViewContainer.Visibility = ViewStates.Visible;
            SetAlphabetRowScrollViewVisibility(true);
            alphabetGridScrollView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Maps the finger's y position on the strip to a group index by whole-number division by
        /// indexLetterHeight. For example, with a height of 40 and y = 130 the index is 3. The
        /// group is selected only when that index differs from the last one. Up resets the index to
        /// -1, so the next touch on the same letter selects it again. Returning true consumes every
        /// event, which keeps Move and Up events coming after Down.
        /// </summary>
        bool View.IOnTouchListener.OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:


                    var y = (int)e.GetY();
                    var groupIndex = y / indexLetterHeight;

                    if (groupIndex != earlierGroupIndex)
                    {
                        OnLetterButtonClickAsync(groupIndex);
                    }

                    earlierGroupIndex = groupIndex;

                    break;
                case MotionEventActions.Up:
                    earlierGroupIndex = -1;
                    break;
            }

            return true;
        }

        void IResizableControl.OnDialogLaunch()
        {
        }

        /// <summary>
        /// Closes the resize dialog and disposes the control that OnResizeButtonClicked created.
        /// </summary>
        void IResizableControl.OnDialogDismiss()
        {
            dialogFrag.Dismiss();
            resizeControl?.Dispose();
        }

        /// <summary>
        /// Shrinks the stored height by one step but not below the minimum. For example, height
        /// 600, step 50 and minimum 400 give 550, while 420 gives 400. The layout and the saved
        /// setting are both updated.
        /// </summary>
        public void OnPressDownArrow()
        {
            try
            {
                var expandableListViewlayoutParams = expandableListView.LayoutParameters;
                var desiredSize = Math.Max(minContactsViewSize, MainActivityBase.LauncherSettings.ContactsViewHeight - sizeChangeStep);
                expandableListViewlayoutParams.Height = desiredSize;

                expandableListView.LayoutParameters = expandableListViewlayoutParams;
                MainActivityBase.LauncherSettings.UpdateContactsViewHeight(desiredSize);
            }
            catch { }
        }

        /// <summary>
        /// The left arrow widens the view by one step and the right arrow narrows it. Only the
        /// minimum applies as a limit, so the width has no upper cap here.
        /// </summary>
        public void OnPressLeftArrow()
        {
            try
            {
                var expandableListViewlayoutParams = expandableListView.LayoutParameters;
                var desiredSize = Math.Max(minContactsViewSize, MainActivityBase.LauncherSettings.ContactsViewWidth + sizeChangeStep);
                expandableListViewlayoutParams.Width = desiredSize;

                expandableListView.LayoutParameters = expandableListViewlayoutParams;
                MainActivityBase.LauncherSettings.UpdateContactsViewWidth(desiredSize);
            }
            catch { }
        }

        /// <summary>
        /// Narrows the width by one step, floored at minContactsViewSize. For example, width 430,
        /// step 50 and minimum 400 give 400, not 380.
        /// </summary>
        public void OnPressRightArrow()
        {
            try
            {
                var expandableListViewlayoutParams = expandableListView.LayoutParameters;
                var desiredSize = Math.Max(minContactsViewSize, MainActivityBase.LauncherSettings.ContactsViewWidth - sizeChangeStep);
                expandableListViewlayoutParams.Width = desiredSize;

                expandableListView.LayoutParameters = expandableListViewlayoutParams;
                MainActivityBase.LauncherSettings.UpdateContactsViewWidth(desiredSize);
            }
            catch { }
        }

        /// <summary>
        /// Grows the stored height by one step. Only the minimum limits it, so there is no upper
        /// bound.
        /// </summary>
        public void OnPressUpArrow()
        {
            try
            {
                var expandableListViewlayoutParams = expandableListView.LayoutParameters;
                var desiredSize = Math.Max(minContactsViewSize, MainActivityBase.LauncherSettings.ContactsViewHeight + sizeChangeStep);
                expandableListViewlayoutParams.Height = desiredSize;

                expandableListView.LayoutParameters = expandableListViewlayoutParams;
                MainActivityBase.LauncherSettings.UpdateContactsViewHeight(desiredSize);
            }
            catch { }
        }

        /// <summary>
        /// Puts both dimensions back to the device defaults, in the layout and in the saved
        /// settings.
        /// </summary>
        public void OnResetSize()
        {
            try
            {
                var desiredHeight = MainActivityBase.DeviceConstants.DefaultContactsViewHeight;
                var desiredWidth = MainActivityBase.DeviceConstants.DefaultContactsViewWidth;

                var expandableListViewlayoutParams = expandableListView.LayoutParameters;
                expandableListViewlayoutParams.Height = desiredHeight;

                expandableListViewlayoutParams.Width = desiredWidth;
                expandableListView.LayoutParameters = expandableListViewlayoutParams;

                MainActivityBase.LauncherSettings.UpdateContactsViewHeight(desiredHeight);
                MainActivityBase.LauncherSettings.UpdateContactsViewWidth(desiredWidth);
            }
            catch { }
        }

        #endregion

        #region DisposeAndRemoveHandlers
        /// <summary>
        /// Handlers are removed from the buttons before they are disposed. The settings and
        /// contacts-service events are unsubscribed only when those objects still exist, so they
        /// stop calling into this disposed view. The adapter is detached from the list before it is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed) return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                resizeControl?.Dispose();

                favoriteContactsButton.RemoveButtonHandlers(OnFavoriteContactsButtonClicked);
                resizeButton.RemoveButtonHandlers(OnResizeButtonClicked);
                addNewContactButton.RemoveButtonHandlers(OnAddNewContactButtonClicked);
                refreshContactButton.RemoveButtonHandlers(OnRefreshContactButtonClicked);

                addNewContactButton?.Dispose();
                refreshContactButton?.Dispose();
                resizeButton?.Dispose();
                searchContacts?.SetOnQueryTextListener(null);
                searchContacts?.Dispose();

                DisposeExistingAlphabetRowButtons(alphabetRowLayout);
                DisposeExistingAlphabetRowButtons(alphabetGridLayout);

                if (MainActivityBase != null && MainActivityBase.LauncherSettings != null)
                {
                    MainActivityBase.LauncherSettings.MakeAppIndexFontSmallSettingChanged -= LauncherSettings_MakeAppIndexFontSmallSettingChanged;
                }
                if (MainActivityBase != null && MainActivityBase.ContactsService != null)
                {
                    MainActivityBase.ContactsService.ContactChangedAsync -= ContactsService_ContactChangedAsync;
                }

                if (expandableListView != null)
                {
                    expandableListView.DisposeAndRemoveChildren(false);
                    expandableListView.SetAdapter(null);
                    expandableListView.OnItemClickListener = null;
                    expandableListViewAdapter?.Dispose();
                    expandableListViewAdapter = null;
                    expandableListView?.Dispose();
                }

                favoriteContactsButton?.Dispose();

                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches the letter click handler from each child and disposes it, but does not remove
        /// it from the layout. PopulateAlphabetLayout calls RemoveAllViews right after this.
        /// </summary>
        private void DisposeExistingAlphabetRowButtons(GridLayout gridLayout)
        {
            if (gridLayout == null) return;

            var childCount = gridLayout.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                var btn = gridLayout.GetChildAt(i);
                btn.RemoveButtonHandlers(OnLetterButtonClickAsync);
                btn.Dispose();
            }
        }

        #endregion
    }
}
