/*
 * Shows one storage location at a time as a file-explorer window: a desktop folder, a local
 * folder, the recycle bin, a media collection, OneDrive or FTP storage, or the root drive list.
 * The view has back, forward and up navigation, a breadcrumb, sortable column headers, checkbox
 * selection and a ribbon of action buttons. InitializeWindowAsync wires the inflated layout and
 * subscribes to app-wide service events. Every move then goes through NavigateToNewLocationAsync,
 * which sets the current NavigationStep, loads the listing through FileExplorerService under a
 * fresh cancellation token and rebuilds the RecyclerView adapter. The selection in selectedFiles,
 * the step's media type and the clipboard contents together decide which ribbon buttons show. File
 * actions are passed to the clipboard, file-explorer, cloud and FTP services, and their update
 * events reload the view; OnViewClosed disposes it.
 */
using Android.Content;
using Android.Content.Res;
using Orientation = Android.Widget.Orientation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Hosted by a shell window (IWindowView) and driven through IWindow and IFolderView, so the
    /// shell and the list adapter can call back into selection, clipboard and ribbon logic.
    /// </summary>
    public class FolderView : RelativeLayout, IWindow, IFolderView
    {
        /// <summary>
        /// Log tag used by the Info call at the start of InitializeWindowAsync.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + nameof(FolderView);
        private TextView emptyFolderMessageTextView;
        private ProgressBar progressBar;
        private RecyclerView appsRecyclerView;
        private BreadCrumbControl breadCrumbControl;
        private LinearLayout navigationButtonsContainer;
        /// <summary>
        /// Holds the back and forward history of NavigationStep objects; it is created in
        /// InitializeWindowAsync, so navigation before that call would fail.
        /// </summary>
        private NavigationManager navigationManager;

        // buttons Id
        private const int NavigationButtonId_Back = 0;
        /// <summary>
        /// These ids equal the child positions of the buttons built in InitializeNavigationButtons,
        /// because each button's Tag is the container's child count at creation. The icon order in
        /// DeviceConstants.FolderNavigationButtonIcons must therefore be back, forward, up, or
        /// clicks and enabled-state colouring hit the wrong action.
        /// </summary>
        private const int NavigationButtonId_Forward = 1;
        private const int NavigationButtonId_Up = 2;

        /// <summary>
        /// Reads the static activity instance, so the view works only while that instance is set.
        /// </summary>
        public new MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;
        public IWindowView Shell { get; private set; }
        /// <summary>
        /// An empty id before the first navigation step is set; AppService_DesktopFoldersDeleted
        /// compares deleted package names against this value.
        /// </summary>
        public string WindowViewId => NavigationStep == null ? string.Empty : NavigationStep.WindowViewId;
        /// <summary>
        /// A location counts as the recycle bin when its breadcrumb path starts with the service's
        /// recycle bin folder name, so every subfolder inside the bin counts too. It reads
        /// NavigationStep directly and throws if no step is set yet.
        /// </summary>
        public bool IsRecycleBinFolder => this.NavigationStep.BreadCrumbPath.StartsWith(this.MainActivity.FileExplorerService.RecycleBinFolderName);

        // ribbon buttons Id
        private const int RibbonDivider = -1;
        /// <summary>
        /// Keys for both ribbon dictionaries and the TagId each ribbon button hands back to
        /// OnRibbonButtonClick. They must stay distinct from one another and from RibbonDivider
        /// (-1), which only marks a separator slot in the layout order list.
        /// </summary>
        private const int RibbonButtonId_Settings = 1;
        private const int RibbonButtonId_Refresh = 2;
        private const int RibbonButtonId_New = 3;
        private const int RibbonButtonId_Rename = 4;
        private const int RibbonButtonId_Delete = 5;
        private const int RibbonButtonId_Cut = 6;
        private const int RibbonButtonId_Copy = 7;
        private const int RibbonButtonId_Paste = 8;
        private const int RibbonButtonId_Pin = 9;
        private const int RibbonButtonId_UnPin = 10;
        private const int RibbonButtonId_Uninstall = 11;
        private const int RibbonButtonId_folderAppsViewStyle = 12;
        private const int RibbonButtonId_CreateDesktopShortcut = 13;
        private const int RibbonButtonId_FindDesktopShortcut = 14;
        private const int RibbonButtonId_Zip = 15;
        private const int RibbonButtonId_Unzip = 16;
        private const int RibbonButtonId_Restore = 17;
        private const int RibbonButtonId_EmptyRecycleBin = 18;
        private const int RibbonButtonId_OriginalLocation = 19;
        private const int RibbonButtonId_Share = 20;
        private const int RibbonButtonId_Signout = 21;

        /// <summary>
        /// The step currently shown. The same object is kept in the navigation history, so scroll
        /// positions written to it come back when the user returns with Back or Forward.
        /// </summary>
        public NavigationStep NavigationStep { get; private set; }
        /// <summary>
        /// The live selection. GetSelectedOrGivenApps returns this very list when no single item is
        /// given, so callers share it rather than getting a copy.
        /// </summary>
        private readonly List<DesktopApp> selectedFiles = new List<DesktopApp>();
        private ExpandableControl expandableMemoryContainer;
        private LinearLayout nameHeaderLayout;
        private FrameLayout sizeHeaderLayout;
        private FrameLayout dateHeaderLayout;
        private CustomFontTextView nameHeaderSortButton;
        private CustomFontTextView sizeHeaderSortButton;
        private CustomFontTextView dateHeaderSortButton;
        private CustomFontTextView selectAllButton, unselectAllButton;
        private TextView bottomBarStatusTextBox;
        /// <summary>
        /// Item count of the last listing; OnFileCheckedStateChanged compares the selection size
        /// with it to decide when the header checkbox becomes checked.
        /// </summary>
        private int totalItemsCount;
        /// <summary>
        /// Static name and icon resources for each ribbon id, built once in
        /// InitializeRibbonButtons.
        /// </summary>
        private Dictionary<int, ButtonData> ribbonButtonsDataDictionary;
        private LinearLayout ribbonContainer;
        /// <summary>
        /// Ribbon button views by id; every visibility update and popup anchor looks buttons up
        /// here, so each non-divider id in the layout list must have an entry.
        /// </summary>
        private Dictionary<int, RibbonButtonControl> ribbonButtonViewDictionary;
        private List<LinearLayout> dividersView;
        /// <summary>
        /// The current listing, kept in sort order. InitializeAdapter replaces it when a new
        /// listing arrives and re-sorts it in place when only the sort option changes.
        /// </summary>
        private List<DesktopApp> folderApps;
        private LinearLayout bottomBarContainer;
        private Color mediumGrayColor;
        private LinearLayout navigationStrip;
        private LinearLayout folderViewListHeader;
        /// <summary>
        /// Single item targeted by a context delete; DeleteSelectedItems stores it because the
        /// confirmation callback takes no arguments, and null means the whole selection.
        /// </summary>
        private IAppUniqueInfo appUniqueInfoToDelete;
        /// <summary>
        /// Same role as appUniqueInfoToDelete, for the restore confirmation.
        /// </summary>
        private IAppUniqueInfo appUniqueInfoToRestore;
        /// <summary>
        /// Current sort order; the header click handlers toggle it, and loads pass it to the
        /// service so new listings arrive already sorted.
        /// </summary>
        private FilesSortOption sortOption;
        private CheckBox headerCheckBox;
        /// <summary>
        /// Remembers whether rows show checkboxes, so sort-header clicks rebuild the adapter in the
        /// same mode.
        /// </summary>
        private bool showCheckBoxes = false;
        private FolderRecyclerViewAdapter folderedApplistAdapter;
        private bool isDisposed;
        private GridLayoutManager gridLayoutManager;
        /// <summary>
        /// Cancellation source for deletes, pastes and file creation, replaced by
        /// GetCancellationToken.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Separate cancellation source for listing loads, so a new load cancels an older load
        /// without touching a running paste or delete.
        /// </summary>
        private CancellationTokenSource loadCts;

        /// <summary>
        /// Each public constructor only inflates the layout; wiring and the first load wait for
        /// InitializeWindowAsync.
        /// </summary>
        public FolderView(Context context) : base(context)
        {
            DrawViews(context);
        }

        public FolderView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public FolderView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// Runtime constructor for wrapping an existing Java object; it inflates nothing, so the
        /// FindViewById calls elsewhere depend on a managed constructor having run.
        /// </summary>
        protected FolderView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflates view_folder directly into this layout so the later FindViewById calls resolve,
        /// fills the parent in both directions, and leaves the root unfocusable so focus goes to
        /// the child controls.
        /// </summary>
        private void DrawViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.view_folder, this);
            this.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Focusable = false;
        }

        /// <summary>
        /// Returns true if the specified app is currently selected.
        /// </summary>
        internal bool IsAppControlSelected(FolderedAppControl appControl)
        {
            // Matches the control through AppServiceBase.FindUniqueItem, the same lookup
            // OnFileCheckedStateChanged uses to avoid duplicates, so both agree on what counts as
            // selected.
            return AppServiceBase.FindUniqueItem(selectedFiles, appControl) != null;
        }

        /// <summary>
        /// Opens the specified desktop app folder in this view.
        /// </summary>
        public async Task InitializeWindowAsync(IWindowView shell, string windowId, object input)
        {
            Android.Util.Log.Info(TAG, "Inside InitializeWindowAsync");
            // The shell must be set first, because later steps such as SetWindowLogo and
            // BringThisWindowToFront call into it.
            this.Shell = shell;
            mediumGrayColor = BaseUtilities.ConvertColorResourceToColor(this.MainActivity, Resource.Color.mediumGrayColor);
            // History starts empty; the initial navigation below adds the first step.
            navigationManager = new();
            bottomBarContainer = FindViewById<LinearLayout>(Resource.Id.bottom_bar_container);
            bottomBarStatusTextBox = FindViewById<TextView>(Resource.Id.bottom_bar_status_text_box);
            appsRecyclerView = FindViewById<RecyclerView>(Resource.Id.files_recycleview);
            // Runs before NavigationStep is assigned, so the InitializeAdapter call made by the
            // initial sort-header click returns early without loading anything.
            InitializeHeaderAndFooter();

            // The input must be a NavigationStep; any other type throws an InvalidCastException
            // here.
            NavigationStep = (NavigationStep)input;
            emptyFolderMessageTextView = FindViewById<TextView>(Resource.Id.empty_folder_textview);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressbar);
            // Subscribes to app-wide service events; Dispose reverses this through the same method
            // with false.
            RegisterOrUnRegisterEvents(true);
            Click += FolderRootLayout_Click;
            // Navigation buttons and the ribbon must exist before OnThemeColorChanged, which
            // paints the navigation strip, ribbon container and ribbon dividers.
            InitializeNavigationButtons();
            InitializeRibbonButtons();
            breadCrumbControl = FindViewById<BreadCrumbControl>(Resource.Id.breadcrumb_control);
            breadCrumbControl.BreadcrumbClickedAsync += BreadCrumbControl_BreadcrumbClickedAsync;
            selectAllButton = FindViewById<CustomFontTextView>(Resource.Id.selectalllink);
            BaseUtilities.ConfigureAsyncButtonHandlers(selectAllButton, OnSelectAllButtonClick);
            unselectAllButton = FindViewById<CustomFontTextView>(Resource.Id.unselectalllink);
            BaseUtilities.ConfigureAsyncButtonHandlers(unselectAllButton, OnUnselectAllButtonClick);
            // Applies the current theme once at startup; later theme and transparency changes
            // arrive through the subscribed events.
            OnThemeColorChanged(null, null);
            // registerNavigation is true so the starting location becomes the first history entry,
            // giving Back a place to return to.
            await NavigateToNewLocationAsync(this.NavigationStep, true, true);
        }

        /// <summary>
        /// Updates the input of this view. It should result in updated visual layout.
        /// </summary>
        public async Task UpdateWindowInputAsync(object input)
        {
            // The new input is ignored; the view keeps showing its current location.
            await Task.Delay(0);
        }

        private void InitializeHeaderAndFooter()
        {
            LayoutInflater inflater = (LayoutInflater)this.MainActivity.GetSystemService(Context.LayoutInflaterService);
            folderViewListHeader = FindViewById<LinearLayout>(Resource.Id.filesTab_field);
            // Applies the hide-header setting at startup; afterwards the settings event keeps it
            // in step.
            LauncherSettings_HideFileListHeaderSettingChanged(null, null);
            expandableMemoryContainer = FindViewById<ExpandableControl>(Resource.Id.files_memory_container);
            nameHeaderLayout = folderViewListHeader.FindViewById<LinearLayout>(Resource.Id.filesTabname);
            BaseUtilities.ConfigureAsyncButtonHandlers(nameHeaderLayout, OnNameHeaderLayoutClick);
            sizeHeaderLayout = folderViewListHeader.FindViewById<FrameLayout>(Resource.Id.filesTabsize);
            BaseUtilities.ConfigureAsyncButtonHandlers(sizeHeaderLayout, OnSizeHeaderLayoutClick);
            dateHeaderLayout = folderViewListHeader.FindViewById<FrameLayout>(Resource.Id.filesTabdateModified);
            BaseUtilities.ConfigureAsyncButtonHandlers(dateHeaderLayout, OnDateHeaderLayoutClick);
            nameHeaderSortButton = folderViewListHeader.FindViewById<CustomFontTextView>(Resource.Id.filesheaderAsc);
            sizeHeaderSortButton = folderViewListHeader.FindViewById<CustomFontTextView>(Resource.Id.filesheaderDesc);
            dateHeaderSortButton = folderViewListHeader.FindViewById<CustomFontTextView>(Resource.Id.filesheaderAscdateModified);
            // Simulates a name-header click with a null sender to set an initial name sort and
            // arrow. Any exception from the press effect on a null view is swallowed by the
            // handler's catch.
            OnNameHeaderLayoutClick(null, null);
            headerCheckBox = folderViewListHeader.FindViewById<CheckBox>(Resource.Id.headercheckbox);
            headerCheckBox.ButtonTintList = ColorStateList.ValueOf(ThemeUtilities.MyTextColor);
            headerCheckBox.CheckedChange += HeaderCheckBox_CheckedChange;
            // Fills the drive list container through the file-explorer service, with
            // OnMemoryControlClick wired to each entry.
            PopulateMemoryControls();
        }

        private void HeaderCheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Passes updateHeaderCheckbox false because the checkbox already holds the new state;
            // writing it again would be redundant.
            SelectOrUnselectAll(e.IsChecked, updateHeaderCheckbox: false);
        }

        /// <summary>
        /// Each date-header click flips between date ascending and descending. Clicking here while
        /// another column is active first gives DateAscending, because the current value does not
        /// equal DateAscending. Only the date arrow stays visible, then the list is re-sorted in
        /// memory without reloading.
        /// </summary>
        private async void OnDateHeaderLayoutClick(object sender, EventArgs e)
        {
            try
            {
                View button = (View)sender;
                await BaseUtilities.ShowPressEffectAsync(button);
                // Example: NameDescending becomes DateAscending; a second click gives
                // DateDescending; a third gives DateAscending again.
                sortOption = sortOption == FilesSortOption.DateAscending ? FilesSortOption.DateDescending : FilesSortOption.DateAscending;
                nameHeaderSortButton.Visibility = ViewStates.Gone;
                sizeHeaderSortButton.Visibility = ViewStates.Gone;
                dateHeaderSortButton.Visibility = ViewStates.Visible;
                dateHeaderSortButton.Text = GetSortTextIcon(this.MainActivity, sortOption);
                // A null list makes InitializeAdapter re-sort the existing folderApps instead of
                // fetching again.
                InitializeAdapter(null, showCheckBoxes);
            }
            catch { }
        }

        /// <summary>
        /// Same toggle as the date header, for size; only the size arrow stays visible.
        /// </summary>
        private async void OnSizeHeaderLayoutClick(object sender, EventArgs e)
        {
            try
            {
                View button = (View)sender;
                await BaseUtilities.ShowPressEffectAsync(button);
                sortOption = sortOption == FilesSortOption.SizeAscending ? FilesSortOption.SizeDescending : FilesSortOption.SizeAscending;
                nameHeaderSortButton.Visibility = ViewStates.Gone;
                sizeHeaderSortButton.Visibility = ViewStates.Visible;
                dateHeaderSortButton.Visibility = ViewStates.Gone;
                sizeHeaderSortButton.Text = GetSortTextIcon(this.MainActivity, sortOption);
                InitializeAdapter(null, showCheckBoxes);
            }
            catch { }
        }

        /// <summary>
        /// Same toggle for name. This handler also runs once during setup with a null sender.
        /// </summary>
        private async void OnNameHeaderLayoutClick(object sender, EventArgs e)
        {
            try
            {
                View button = (View)sender;
                await BaseUtilities.ShowPressEffectAsync(button);
                sortOption = this.sortOption == FilesSortOption.NameAscending ? FilesSortOption.NameDescending : FilesSortOption.NameAscending;
                nameHeaderSortButton.Visibility = ViewStates.Visible;
                sizeHeaderSortButton.Visibility = ViewStates.Gone;
                dateHeaderSortButton.Visibility = ViewStates.Gone;
                nameHeaderSortButton.Text = GetSortTextIcon(this.MainActivity, sortOption);
                InitializeAdapter(null, showCheckBoxes);
            }
            catch { }
        }

        /// <summary>
        /// Every ascending option maps to the ascending arrow string and every other value to the
        /// descending one, so the three columns share one pair of strings.
        /// </summary>
        private static string GetSortTextIcon(MainActivityBase mainActivity, FilesSortOption sortOption)
        {
            bool isAscending = sortOption == FilesSortOption.NameAscending || sortOption == FilesSortOption.SizeAscending || sortOption == FilesSortOption.DateAscending;
            return mainActivity.GetString(isAscending ? Resource.String.fileExplorer_sortAscending : Resource.String.fileExplorer_sortDescending);
        }

        private void PopulateMemoryControls()
        {
            LinearLayout memoryContainer = FindViewById<LinearLayout>(Resource.Id.files_memory_control_container);
            // The service builds one control per storage root into this container;
            // RemoveDrivesClickHandlers later walks its children to detach OnMemoryControlClick.
            this.MainActivity.FileExplorerService.InitializeMemoryControls(memoryContainer, OnMemoryControlClick);
        }

        private void InitializeNavigationButtons()
        {
            navigationStrip = FindViewById<LinearLayout>(Resource.Id.navigationStrip);
            // Buttons are square, with ButtonSize used for both width and height.
            int buttonDp = MainActivity.DeviceConstants.ButtonSize;
            navigationButtonsContainer = FindViewById<LinearLayout>(Resource.Id.navigationButtons);
            // Tooltip texts are indexed by the same position as the icons.
            string[] descriptions = this.MainActivity.Resources.GetTextArray(Resource.Array.folderView_buttonDescription);
            CustomFontTextView previousFocusableView = null;
            // Each entry is a string resource id for an icon glyph, shown as text in a custom-font
            // view.
            foreach (int i in this.MainActivity.DeviceConstants.FolderNavigationButtonIcons)
            {
                var button = new CustomFontTextView(this.MainActivity)
                {
                    Id = View.GenerateViewId(),
                    LayoutParameters = new LayoutParams(buttonDp, buttonDp),
                    Gravity = GravityFlags.Center,
                    TextSize = MainActivity.DeviceConstants.LargeTextSize,
                    Text = this.MainActivity.GetString(i),
                    Focusable = true,
                    Tag = navigationButtonsContainer.ChildCount
                };
                // Chains forward focus from each button to the next, so keyboard or D-pad focus
                // moves through them in creation order.
                if (previousFocusableView != null)
                {
                    previousFocusableView.NextFocusForwardId = button.Id;
                }
                previousFocusableView = button; 
                // A description array shorter than the icon list throws IndexOutOfRange here; the
                // catch leaves that button without a tooltip.
                try 
                { 
                    button.TooltipText = descriptions[navigationButtonsContainer.ChildCount];
                }
                catch { }
                // The click handler reads the button's Tag back as a navigation id.
                BaseUtilities.ConfigureAsyncButtonHandlers(button, OnNavigationButtonClick);
                navigationButtonsContainer.AddView(button);
            }
        }

        private void InitializeRibbonButtons()
        {
            // Sets on-screen order, left to right. RibbonDivider (-1) inserts a thin separator
            // after New. Every other id here must have an entry in ribbonButtonsDataDictionary, or
            // the lookup below throws KeyNotFoundException.
            int[] buttonIds = [
                RibbonButtonId_folderAppsViewStyle, RibbonButtonId_Settings, RibbonButtonId_Refresh, RibbonButtonId_New, RibbonDivider,
                RibbonButtonId_Rename, RibbonButtonId_Cut, RibbonButtonId_Copy, RibbonButtonId_Paste,
                RibbonButtonId_Zip, RibbonButtonId_Unzip, RibbonButtonId_Pin, RibbonButtonId_UnPin, RibbonButtonId_EmptyRecycleBin,
                RibbonButtonId_Delete, RibbonButtonId_OriginalLocation, RibbonButtonId_Restore, RibbonButtonId_Uninstall,
                RibbonButtonId_CreateDesktopShortcut, RibbonButtonId_FindDesktopShortcut, RibbonButtonId_Share, RibbonButtonId_Signout  ];
            // Maps each ribbon id to its label and icon string resources; the label becomes the
            // button tooltip.
            ribbonButtonsDataDictionary = new Dictionary<int, ButtonData>() {
                {RibbonButtonId_Settings, new(){Id = RibbonButtonId_Settings, NameResource=Resource.String.folderView_desktopSettings, IconResource = Resource.String.folderView_desktopSettingsIcon}},
                {RibbonButtonId_Refresh, new(){Id = RibbonButtonId_Refresh, NameResource=Resource.String.fileExplorer_refresh, IconResource = Resource.String.fileExplorer_refreshIcon}},
                {RibbonButtonId_New, new(){Id = RibbonButtonId_New, NameResource=Resource.String.fileExplorer_new, IconResource = Resource.String.fileExplorer_newIcon}},
                {RibbonButtonId_folderAppsViewStyle, new(){Id = RibbonButtonId_folderAppsViewStyle, NameResource=Resource.String.folderView_viewType, IconResource=Resource.String.folderView_viewTypeIcon}},
                {RibbonButtonId_Rename, new(){Id = RibbonButtonId_Rename, NameResource=Resource.String.folderView_rename, IconResource=Resource.String.folderView_renameIcon}},
                {RibbonButtonId_Cut, new(){Id = RibbonButtonId_Cut, NameResource=Resource.String.fileExplorer_cut, IconResource=Resource.String.fileExplorer_cutIcon}},
                {RibbonButtonId_Copy, new(){Id = RibbonButtonId_Copy, NameResource=Resource.String.fileExplorer_copy, IconResource=Resource.String.fileExplorer_copyIcon}},
                {RibbonButtonId_Paste, new(){Id = RibbonButtonId_Paste, NameResource=Resource.String.folderView_paste, IconResource=Resource.String.folderView_pasteIcon}},
                {RibbonButtonId_Zip, new(){Id = RibbonButtonId_Zip, NameResource=Resource.String.folderView_zip, IconResource=Resource.String.folderView_zipIcon}},
                {RibbonButtonId_Unzip, new(){Id = RibbonButtonId_Unzip, NameResource=Resource.String.folderView_unzip, IconResource=Resource.String.folderView_unzipIcon}},
                {RibbonButtonId_Pin, new(){Id = RibbonButtonId_Pin, NameResource=Resource.String.folderView_pin, IconResource=Resource.String.folderView_pinIcon}},
                {RibbonButtonId_UnPin, new(){Id = RibbonButtonId_UnPin, NameResource=Resource.String.folderView_unpin, IconResource=Resource.String.folderView_unpinIcon}},
                {RibbonButtonId_Delete, new(){Id = RibbonButtonId_Delete, NameResource=Resource.String.fileExplorer_delete, IconResource=Resource.String.fileExplorer_deleteIcon}},
                {RibbonButtonId_Uninstall, new(){Id = RibbonButtonId_Uninstall, NameResource=Resource.String.folderView_uninstall, IconResource=Resource.String.folderView_uninstallIcon}},
                {RibbonButtonId_CreateDesktopShortcut, new(){Id = RibbonButtonId_CreateDesktopShortcut, NameResource=Resource.String.folderView_createShortcut, IconResource=Resource.String.folderView_createShortcutIcon}},
                {RibbonButtonId_FindDesktopShortcut, new(){Id = RibbonButtonId_FindDesktopShortcut, NameResource=Resource.String.folderView_findShortcut, IconResource=Resource.String.folderView_findShortcutIcon}},
                {RibbonButtonId_Restore, new(){Id = RibbonButtonId_Restore, NameResource=Resource.String.folderView_restore, IconResource=Resource.String.folderView_restoreIcon}},
                {RibbonButtonId_OriginalLocation, new(){Id = RibbonButtonId_OriginalLocation, NameResource=Resource.String.folderView_originalLocation, IconResource=Resource.String.folderView_originalLocationIcon}},
                {RibbonButtonId_EmptyRecycleBin, new(){Id = RibbonButtonId_EmptyRecycleBin, NameResource=Resource.String.folderView_clearRecycleBin, IconResource=Resource.String.folderView_clearRecycleBinIcon}},
                {RibbonButtonId_Share, new(){Id = RibbonButtonId_Share, NameResource=Resource.String.folderView_share, IconResource=Resource.String.folderView_shareIcon}},
                {RibbonButtonId_Signout, new(){Id = RibbonButtonId_Signout, NameResource=Resource.String.folderView_signout, IconResource=Resource.String.folderView_signoutIcon}},
            };
            ribbonContainer = FindViewById<LinearLayout>(Resource.Id.groupcontrolheader);
            ribbonButtonViewDictionary = new();
            dividersView = new();
            Color themeColorWithTransparency = ThemeUtilities.ThemeColorWithTransparency;
            foreach (int buttonId in buttonIds)
            {
                // Dividers are 1 pixel wide and full height, with ControlMargin above and below.
                // They are kept in dividersView so theme changes can recolour them.
                if(buttonId == RibbonDivider)
                {
                    var divider = new LinearLayout(this.MainActivity);
                    var dividerLayoutParams = new LinearLayout.LayoutParams(1, LinearLayout.LayoutParams.MatchParent);
                    int margin = MainActivity.DeviceConstants.ControlMargin;
                    dividerLayoutParams.SetMargins(0, margin, 0, margin);
                    divider.SetBackgroundColor(themeColorWithTransparency);
                    ribbonContainer.AddView(divider, dividerLayoutParams);
                    dividersView.Add(divider);
                }
                else
                {
                    // Buttons start Gone; UpdateRibbonButtonsVisibility later shows only those
                    // that fit the current location and selection.
                    ButtonData buttonData = ribbonButtonsDataDictionary[buttonId];
                    // TagId carries the ribbon id back to OnRibbonButtonClick, which switches on
                    // it.
                    var button = new RibbonButtonControl(this.MainActivity) { Orientation = Orientation.Vertical, ButtonIcon = this.MainActivity.GetString(buttonData.IconResource), Visibility = ViewStates.Gone, Tooltip = this.MainActivity.GetString(buttonData.NameResource), TagId = buttonData.Id };
                    BaseUtilities.ConfigureAsyncButtonHandlers(button, OnRibbonButtonClick);
                    ribbonContainer.AddView(button);
                    ribbonButtonViewDictionary.Add(buttonId, button);
                }
            }
            // Applies the hide-ribbon setting now that the container and buttons exist, and runs
            // the first visibility pass.
            LauncherSettings_HideFileExplorerRibbonSettingChanged(null, null);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            try
            {
                // Re-aligns the breadcrumb on every draw so a long path keeps its last segments in
                // view. Errors are swallowed so drawing continues.
                this.breadCrumbControl?.AlignBreadCrumsToRight();
            }
            catch { }
        }

        private async void OnMemoryControlClick(object sender, EventArgs e)
        {
            // The sender must be a MemoryControl; its data gives the root path, media type and
            // title for the new step.
            MemoryControl button = (MemoryControl)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            MemoryControlData memoryControlData = button.MemoryControlData;
            string folderName = memoryControlData.RootFolderPath;
            StorageMediaType mediaType = memoryControlData.StorageMediaType;
            string breadCrumbPath = memoryControlData.MemoryControlTitle;
            // The window id is derived from the root path and media type; BaseUtilities decides
            // its format.
            var windowViewId = BaseUtilities.GetWindowViewId(folderName, mediaType.ToString());
            // The drive title becomes the breadcrumb path and the root path the folder name, and
            // the step is added to history.
            await NavigateToNewLocationAsync(new(mediaType, windowViewId, breadCrumbPath, folderName), registerNavigation: true);
        }

        private async void OnUnselectAllButtonClick(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            // Clears the selection and also unchecks the header checkbox without raising its
            // event.
            SelectOrUnselectAll(false, updateHeaderCheckbox: true);
        }

        private async void OnSelectAllButtonClick(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            // Selects every listed item and checks the header checkbox without raising its event.
            SelectOrUnselectAll(true, updateHeaderCheckbox: true);
        }

        private void SelectOrUnselectAll(bool selected, bool updateHeaderCheckbox)
        {
            try
            {
                // Starts from an empty selection in both cases, so select-all never leaves
                // duplicates.
                selectedFiles.Clear();
                if (selected)
                {
                    // Adds the same DesktopApp objects held by folderApps; a null folderApps
                    // throws here, and the catch below swallows it.
                    folderApps.ForEach(file => selectedFiles.Add(file));
                }
                // Saves the scroll position before rebuilding the adapter, and InitializeAdapter
                // restores it, so the list does not jump to the top.
                StoreCurrentScrollPosition();
                // Forces checkboxes on so the new selection is visible even when the setting hides
                // them.
                InitializeAdapter(null, showCheckBoxes: true);
                UpdateRibbonButtonsVisibility();
                // Callers that came from the header checkbox pass false, because the box already
                // has the new state.
                if (updateHeaderCheckbox)
                {
                    ProgrammaticallyUpdateCheckStateOfHeaderCheckbox(selected);
                }
            }
            catch { }
        }

        /// <summary>
        /// Detaches the CheckedChange handler around the write, so setting the box from code does
        /// not call SelectOrUnselectAll and rebuild the selection. It does nothing when the box
        /// already has the requested state.
        /// </summary>
        private void ProgrammaticallyUpdateCheckStateOfHeaderCheckbox(bool selected)
        {
            if (headerCheckBox.Checked != selected)
            {
                headerCheckBox.CheckedChange -= HeaderCheckBox_CheckedChange;
                headerCheckBox.Checked = selected;
                headerCheckBox.CheckedChange += HeaderCheckBox_CheckedChange;
            }
        }

        private async void OnNavigationButtonClick(object sender, EventArgs e)
        {
            try
            {
                View button = (View)sender;
                await BaseUtilities.ShowPressEffectAsync(button);
                // The Tag is the button's child position, set in InitializeNavigationButtons.
                int currentButtonId = (int)button.Tag;
                await OnNavigationButtonClick(currentButtonId);
            }
            catch { }
        }

        /// <summary>
        /// Handles a navigation id both from button clicks and from code, such as the
        /// permission-failure path in NavigateToNewLocationAsync.
        /// </summary>
        private async Task OnNavigationButtonClick(int currentButtonId)
        {
            // A disabled button, for example Back with no history, does nothing, and neither does
            // a disposed view.
            if (!IsNavigationButtonEnabled(currentButtonId) || isDisposed)
            {
                return;
            }
            // Saves the outgoing location's scroll position before switching steps.
            StoreCurrentScrollPosition();
            switch (currentButtonId)
            {
                case NavigationButtonId_Back:
                    // History moves do not register a new step, or forward history would be
                    // overwritten.
                    NavigationStep navigationStep = navigationManager.MoveBack();
                    await NavigateToNewLocationAsync(navigationStep, registerNavigation: false);
                    break;
                case NavigationButtonId_Forward:
                    navigationStep = navigationManager.MoveForward();
                    await NavigateToNewLocationAsync(navigationStep, registerNavigation: false);
                    break;
                case NavigationButtonId_Up:
                    // Up targets the parent segment. Example: with 3 segments the index is 1, the
                    // second segment. With 1 segment the index is null, which leads to the root
                    // drive list.
                    var newSegmentIndex = this.breadCrumbControl.Segments.Length <= 1 ? (int?)null : (this.breadCrumbControl.Segments.Length - 2);
                    await OnBredcrumbSegmentChange(newSegmentIndex);
                    break;
            }
        }

        private void UpdateNavigationButtonsVisibility()
        {
            int count = navigationButtonsContainer.ChildCount;
            for (int i = 0; i < count; i++)
            {
                View child = navigationButtonsContainer.GetChildAt(i);
                if (child != null)
                {
                    Color normalColor = ThemeUtilities.MyTextColor;
                    // Disabled buttons are greyed with mediumGrayColor instead of being hidden.
                    // The loop index is the navigation id, matching the Tag scheme.
                    Color newColor = IsNavigationButtonEnabled(i) ? normalColor : mediumGrayColor;
                    ((TextView)child).SetTextColor(newColor);
                }
            }
        }

        private bool IsNavigationButtonEnabled(int buttenId)
        {
            switch (buttenId)
            {
                case NavigationButtonId_Back:
                    return navigationManager.CanMoveBack;
                case NavigationButtonId_Forward:
                    return navigationManager.CanMoveForward;
                case NavigationButtonId_Up:
                    var segments = breadCrumbControl.Segments;
                    // Up counts as enabled whenever any breadcrumb segment exists, so it stays
                    // available up to the root.
                    return segments != null && segments.Length > 0;
                default:
                    return false;
            }
        }

        private async Task BreadCrumbControl_BreadcrumbClickedAsync(object sender, BreadcrumbClickedEventArgs e)
        {
            // A breadcrumb click and the Up button share one path.
            await OnBredcrumbSegmentChange(e.BreadCrumbSegmentIndex);
        }

        private async Task OnBredcrumbSegmentChange(int? breadCrumbSegmentIndex)
        {
            // Starts from the current media type, so moving within the breadcrumb stays on the
            // same storage.
            StorageMediaType mediaType = NavigationStep.MediaType;
            string breadCrumbPath;
            // A null index means the root: an empty path with None, which
            // UpdateVisualElementsOnNavigationChange uses to show the drive list.
            if (breadCrumbSegmentIndex == null)
            {
                breadCrumbPath = string.Empty;
                mediaType = StorageMediaType.None;
            }
            else
            {
                int segmentIndex = breadCrumbSegmentIndex.Value;
                // Clicking the segment already shown, which is the last one, changes nothing.
                if (breadCrumbControl.Segments.Length == segmentIndex + 1)
                {
                    return;
                }
                // Rebuilds the path from the first segment through the clicked one.
                breadCrumbPath = GetNewBreadCrumbPath(breadCrumbControl.Segments, segmentIndex);
            }
            string folderName = breadCrumbPath;
            // For quick-access media, the first segment gets an empty folder name; the breadcrumb
            // path itself stays unchanged.
            if (FileExplorerService.AreQuickAccessFilesOrFolders(mediaType) && breadCrumbSegmentIndex == 0)
            {
                folderName = string.Empty;
            }

            // This overload also passes the folder name, unlike the two-argument call in
            // OnMemoryControlClick.
            string newWindowViewId = BaseUtilities.GetWindowViewId(breadCrumbPath, mediaType.ToString(), folderName);
            NavigationStep navigationStep = new NavigationStep(mediaType, newWindowViewId, breadCrumbPath, folderName);
            await NavigateToNewLocationAsync(navigationStep, registerNavigation: true);
        }

        /// <summary>
        /// Joins segments 0 through segmentIndex with "/". Example: segments A, B, C and index 1
        /// give count = min(1, 2) = 1 and the result "A/B". An index past the end is clamped to the
        /// last segment. A negative index returns an empty string.
        /// </summary>
        private static string GetNewBreadCrumbPath(string[] fullPath, int segmentIndex)
        {
            int count = Math.Min(segmentIndex, fullPath.Length - 1);
            if (count >= 0)
            {
                string path = fullPath[0];
                for (int i = 1; i <= count; i++)
                {
                    path += "/" + fullPath[i];
                }
                return path;
            }
            else
            {
                return string.Empty;
            }
        }

        private async Task NotificationDataList_NotificationDataChangedAsync(object sender, AppPackageListEventArgs e)
        {
            if (isDisposed)
            {
                return;
            }
            await Task.Delay(0);
            try
            {
                // Badges only matter for desktop-folder listings, whose items are apps identified
                // by package name.
                if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
                {
                    e.PackageNames.ForEach((string packageName) =>
                    {
                        // Only controls attached to the RecyclerView can be found, so items
                        // scrolled off screen get their badge when the adapter binds them again.
                        DesktopAppControlBase controlView = FindViewFromApp(new AppUniqueInfo(packageName, null, null));
                        if (controlView != null)
                        {
                            // The event may arrive off the UI thread, so the badge update is
                            // posted to it.
                            MainActivity.RunOnUiThread(() =>
                            {
                                try
                                {
                                    controlView.BadgeCount = MainActivity.NotificationDataList.GetBadgeCount(packageName, default);
                                }
                                catch { }
                            });
                        }
                    });
                }
            }
            catch { }
        }

        private void FolderRootLayout_Click(object sender, EventArgs e)
        {
            BringThisWindowToFront();
        }

        private void BringThisWindowToFront()
        {
            try
            {
                // Does nothing after disposal. Errors are swallowed because this runs from clicks,
                // navigation and ribbon actions alike.
                if (isDisposed) return;
                if (MainActivity.WindowManager != null)
                {
                    this.MainActivity.WindowsManagerBase.BringWindowToFront(Shell);
                }
            }
            catch { }
        }

        private void AppService_DesktopFoldersDeleted(object sender, DesktopAppListEventArgs e)
        {
            // Closes the whole window when a deleted desktop folder or shortcut has this view's
            // window id as its package name.
            if (e.Apps.Any(t => t.PackageName == WindowViewId))
            {
                Shell.CloseView();
            }
        }

        /// <summary>
        /// Example: 12 items with 3 selected gives the item-count text for 12, then " | ", then the
        /// selected-count text for 3. With nothing selected, only the item-count part appears.
        /// </summary>
        private void UpdateBottomStatusBarText()
        {
            int selectedFileCount = selectedFiles.Count;
            string itemCount = string.Format(MainActivity.GetString(Resource.String.fileExplorer_itemCount), totalItemsCount);
            string separator = selectedFileCount > 0 ? " | " : string.Empty;
            string selectedItemCountFormat = MainActivity.GetString(Resource.String.fileExplorer_selectedItemCount);
            string selectedItemCount = selectedFileCount > 0 ? string.Format(selectedItemCountFormat, selectedFileCount) : string.Empty;
            string statusText = itemCount + separator + selectedItemCount;
            bottomBarStatusTextBox.Text = statusText;
        }

        /// <summary>
        /// App list changes reload the view only while it shows a desktop folder; the three
        /// handlers below follow the same rule.
        /// </summary>
        private async Task AppService_AppsRemovedOrAddedAsync(object sender, EventArgs e)
        {
            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                await InitializeFolderViewAsync();
            }
        }

        private async Task AppService_DesktopAppAddedAsync(object sender, AppListEventArgs e)
        {
            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                await InitializeFolderViewAsync();
            }
        }

        private async Task AppService_DesktopAppsRemovedAsync(object sender, AppUniqueInfoListEventArgs e)
        {
            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                await InitializeFolderViewAsync();
            }
        }

        private async Task AppService_DesktopAppChangedAsync(object sender, AppUniqueInfoEventArgs e)
        {
            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                await InitializeFolderViewAsync();
            }
        }

        private async Task InitializeFolderViewAsync()
        {
            // Shows the spinner and hides both the list and the empty-folder message while
            // loading; InitializeAdapter reverses this when the data arrives.
            progressBar.Visibility = ViewStates.Visible;
            emptyFolderMessageTextView.Visibility = ViewStates.Gone;
            appsRecyclerView.Visibility = ViewStates.Gone;
            // Selection is cleared on every load, so selections never carry over to a new or
            // refreshed listing.
            selectedFiles.Clear();
            // A fresh load token cancels any load still running, so fast navigation keeps only the
            // latest request.
            List<DesktopApp> files = await this.MainActivity.FileExplorerService.GetListOfFoldersOrFilesAsync(NavigationStep.MediaType, NavigationStep.FolderName, WindowViewId, sortOption, GetLoadCancellationToken());
            InitializeAdapter(files);
        }

        public CancellationToken GetCancellationToken()
        {
            // A single token source is shared by deletes, pastes and creates. Starting any of
            // them cancels the one in flight. Loads use their own source.
            cts?.Cancel();
            cts?.Dispose();
            // The new source also cancels itself after 600 seconds (ten minutes), bounding a stuck
            // operation.
            cts = new(TimeSpan.FromSeconds(600));
            return cts.Token;
        }

        /// <summary>
        /// Works like GetCancellationToken with its own source, so starting a load never cancels a
        /// paste or delete.
        /// </summary>
        private CancellationToken GetLoadCancellationToken()
        {
            loadCts?.Cancel();
            loadCts?.Dispose();
            loadCts = new(TimeSpan.FromSeconds(600));
            return loadCts.Token;
        }

        private void InitializeAdapter(List<DesktopApp> folderApps = null, bool showCheckBoxes = false)
        {
            if (isDisposed)
            {
                return;
            }
            // The checkbox setting forces checkboxes on even when the caller passes false.
            showCheckBoxes = showCheckBoxes || MainActivity.LauncherSettings.ShowFileExploreCheckBoxes;
            this.showCheckBoxes = showCheckBoxes;

            // Returns before touching data while no location is set, which is the case for the
            // sort click made during setup.
            if (NavigationStep == null)
            {
                return;
            }
            // A new list replaces the old one as received. A null list re-sorts the existing one
            // with the current sortOption, which is how header clicks and select-all reorder
            // without a reload.
            if (folderApps != null)
            {
                this.folderApps = folderApps;
            }
            else
            {
                folderApps = FileExplorerService.Sort(this.folderApps, sortOption);
                this.folderApps = folderApps;
            }
            // The count shown in the status bar; a null list counts as zero.
            totalItemsCount = folderApps == null ? 0 : folderApps.Count;
            UpdateBottomStatusBarText();
            SetWindowLogo();
            // The old adapter is kept until the new one is attached, so the RecyclerView never
            // holds a disposed adapter.
            FolderRecyclerViewAdapter previousFolderedApplistAdapter = folderedApplistAdapter;
            if (folderApps != null)
            {
                UpdateEmptyFolderMessageTextView();
                appsRecyclerView.Visibility = folderApps.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                // Grid styles use the configured column count and the other styles use one column.
                // Example: a grid style with 4 columns gives spanCount 4; Details gives 1.
                int spanCount = MainActivity.LauncherSettings.IsFolderViewStyleGridBased ? MainActivity.LauncherSettings.FileExplorerGridViewColumnCount : 1;
                // A new layout manager is built each time so a changed column count takes effect;
                // the previous one is disposed first.
                gridLayoutManager?.Dispose();
                gridLayoutManager = new(MainActivity, spanCount);
                appsRecyclerView.SetLayoutManager(gridLayoutManager);
                folderedApplistAdapter = new(folderApps, this, showCheckBoxes);
                appsRecyclerView.SetAdapter(folderedApplistAdapter);
                appsRecyclerView.Visibility = ViewStates.Visible;
                progressBar.Visibility = ViewStates.Gone;
                // Scrolls back to the first visible position saved on the current step, so Back,
                // refresh and select-all keep the user's place.
                RestoreCurrentScrollPosition();
            }
            // Disposed only after the new adapter replaced it.
            previousFolderedApplistAdapter?.Dispose();
        }

        public void ShowProgressBar()
        {
            progressBar.Visibility = ViewStates.Visible;
        }

        public void HideProgressBar()
        {
            progressBar.Visibility = ViewStates.Gone;
        }

        private void SetWindowLogo()
        {
            try
            {
                string iconName = this.MainActivity.LauncherSettings.FolderOpenIcon;
                // The window title is the breadcrumb's current folder name, which must already be
                // set for the new location; NavigateToNewLocationAsync initializes the breadcrumb
                // before loading.
                Shell.SetWindowLogo(iconName, breadCrumbControl.CurrentFolderName);
            }
            catch { }
        }

        private void UpdateEmptyFolderMessageTextView()
        {
            // The message shows only for an empty listing, with a different text inside the
            // recycle bin.
            emptyFolderMessageTextView.Visibility = folderApps.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            var emptyMessageResource = IsRecycleBinFolder ? Resource.String.fileExplorer_emptyRecycleBin : Resource.String.fileExplorer_emptyFolder;
            emptyFolderMessageTextView.Text = this.MainActivity.GetString(emptyMessageResource);
        }

        private void EmptyRecycleBinHandler()
        {
            if (IsRecycleBinFolder)
            {
                try
                {
                    // Deletes the whole listing, not just the selection, which is why emptying
                    // works with nothing selected.
                    FileActionState result = this.MainActivity.FileExplorerService.DeleteFilesOrFolders(folderApps, NavigationStep.MediaType, false);
                    if (result == FileActionState.Failed)
                    {
                        this.MainActivity.ShowToast(Resource.String.fileExplorer_opOnFileFailed, ToastLength.Long);
                    }
                    else
                    {
                        // Mappings to original paths are cleared only when the delete was not
                        // refused. A Failed result keeps them, so a retry can still restore
                        // the items.
                        this.MainActivity.RecycleBinMappingData.ClearRecycleBinEntryData();
                    }
                }
                catch
                {
                    this.MainActivity.ShowToast(Resource.String.fileExplorer_opOnFileFailed, ToastLength.Long);
                }
            }
        }

        private void RestoreSelectedItemsHandler()
        {
            // Parameterless wrapper so the method fits the confirmation dialog's callback; it
            // returns without waiting for the restore.
            RestoreSelectedItemsHandlerAsync();
        }

        private async Task RestoreSelectedItemsHandlerAsync()
        {
            StoreCurrentScrollPosition();
            // Restore runs only for local files inside the recycle bin; elsewhere the method does
            // nothing but save the scroll position.
            if (NavigationStep.MediaType == StorageMediaType.Files && IsRecycleBinFolder)
            {
                try
                {
                    progressBar.Visibility = ViewStates.Visible;
                    // Copied to an array because the loop's pastes can raise events that change
                    // the live selection.
                    DesktopApp[] selectedFiles = GetSelectedOrGivenApps(appUniqueInfoToRestore).ToArray();
                    foreach (var selectedFile in selectedFiles)
                    {
                        // Each item goes on the clipboard alone as a Cut, so every item can be
                        // pasted to its own original folder.
                        this.MainActivity.LauncherClipboardService.SaveToClipboard(new List<DesktopApp>(1) { selectedFile }, ClipboardExpectedAction.Cut, NavigationStep.MediaType);
                        // The mapping is looked up by package name. An item without a recorded
                        // path is put on the clipboard, but no paste runs for it.
                        string originalPath = this.MainActivity.RecycleBinMappingData.GetOriginalFilePath(selectedFile.PackageName);
                        if (!string.IsNullOrEmpty(originalPath))
                        {
                            var file = new Java.IO.File(originalPath);
                            // Pastes into the original parent folder under the original name, with
                            // the source marked as the recycle bin. Example: an original path of
                            // /x/Docs/a.txt pastes into /x/Docs as a.txt.
                            await this.MainActivity.LauncherClipboardService.ExecuteDesktopAppPasteAsync(file.Parent, NavigationStep.MediaType, true, false, file.Name);
                        }
                    }
                    // One update event after all items makes every view showing local files
                    // refresh once.
                    this.MainActivity.FileExplorerService.InvokeConventionalFolderUpdated(StorageMediaType.Files, true);
                }
                catch
                {
                    this.MainActivity.ShowToast(Resource.String.fileExplorer_opOnFileFailed, ToastLength.Long);
                }
                finally
                {
                    // The view may have been disposed during the awaits, so the spinner is touched
                    // only while it is alive.
                    if (!isDisposed)
                    {
                        progressBar.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        public override bool OnDragEvent(DragEvent e)
        {
            switch (e.Action)
            {
                case DragAction.Drop:
                    // Drops go to the app service, which decides where the item lands in this
                    // folder.
                    return MainActivity.AppService.HandleViewDropForFolderView(e, this);
            }
            // Returning true for every other drag action keeps this view receiving the drag, which
            // Android requires before it delivers a drop.
            return true;
        }

        private void DeleteSelectedItemsHandler()
        {
            // Parameterless wrapper for the confirmation dialog's callback; the delete runs
            // without being awaited.
            DeleteSelectedItemsHandlerAsync();
        }

        private async Task DeleteSelectedItemsHandlerAsync()
        {
            StoreCurrentScrollPosition();
            // Desktop-folder items are removed from the desktop view rather than deleted as files.
            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                // If any targeted item is secure, the removal waits for the security dialog to
                // call DeleteDesktopItemsCallBack.
                if (GetSelectedOrGivenApps(appUniqueInfoToDelete).Any(t => t.IsSecure))
                {
                    this.MainActivity.FingerPrintService.ShowSecurityDialog(DeleteDesktopItemsCallBack);
                }
                else
                {
                    DeleteDesktopItemsCallBack();
                }
            }
            else if (NavigationStep.MediaType == StorageMediaType.Files && !IsRecycleBinFolder)
            {
                //If deleting from a normal folder, then put the file/folder in recycle bin(clipboard copy operation and then move to recycle bin folder)
                try
                {
                    progressBar.Visibility = ViewStates.Visible;
                    // A delete in a normal local folder is a cut followed by a paste into the
                    // recycle bin, so the items can be restored later.
                    SaveSelectedItemsToClipboard(ClipboardExpectedAction.Cut, appUniqueInfoToDelete);
                    await this.MainActivity.LauncherClipboardService.PasteToRecycleBinAsync();
                }
                catch
                {
                    this.MainActivity.ShowToast(Resource.String.fileExplorer_opOnFileFailed, ToastLength.Long);
                }
                finally
                {
                    if (!isDisposed)
                    {
                        progressBar.Visibility = ViewStates.Gone;
                    }
                }
            }
            else
            {
                // Everything else deletes permanently: items already in the recycle bin, OneDrive,
                // FTP and the media collections.
                FileActionState result = FileActionState.Failed;
                List<DesktopApp> selectedFiles = GetSelectedOrGivenApps(appUniqueInfoToDelete);
                progressBar.Visibility = ViewStates.Visible;
                // Cloud and FTP deletes refresh this view themselves on success; a local delete
                // makes no refresh call here.
                if (NavigationStep.MediaType == StorageMediaType.OneDrive)
                {
                    result = await this.MainActivity.OneDriveService.DeleteFilesOrFoldersAsync(GetCancellationToken(), selectedFiles);
                    if (result == FileActionState.Succeeded)
                    {
                        await RefreshCurrentViewAsync(bringToFocus: true);
                    }
                }
                else if (NavigationStep.MediaType == StorageMediaType.Ftp)
                {
                    result = await this.MainActivity.FTPService.DeleteFilesOrFoldersAsync(selectedFiles, GetCancellationToken());
                    if (result == FileActionState.Succeeded)
                    {
                        await RefreshCurrentViewAsync(bringToFocus: true);
                    }
                }
                else
                {
                    // The recycle-bin flag goes to the service, whose handling of that case is its
                    // own.
                    result = this.MainActivity.FileExplorerService.DeleteFilesOrFolders(selectedFiles, NavigationStep.MediaType, IsRecycleBinFolder);
                }
                if (result == FileActionState.Failed)
                {
                    this.MainActivity.ShowToast(Resource.String.fileExplorer_opOnFileFailed, ToastLength.Long);
                }
                // The spinner is hidden without a disposal check, unlike the local-folder branch
                // above.
                progressBar.Visibility = ViewStates.Gone;
            }
        }

        private void DeleteDesktopItemsCallBack()
        {
            // This uses appUniqueInfoToDelete, or the full selection when it is null. It is also
            // the callback after the security dialog.
            this.MainActivity.AppService.RemoveAppsFromDesktopView(GetSelectedOrGivenApps(appUniqueInfoToDelete));
            UpdateRibbonButtonsVisibility();
        }

        /// <summary>
        /// Detaches the click handlers before disposing each button, then drops the container; it
        /// runs only from Dispose.
        /// </summary>
        private void RemoveNavigationButtonsHandlers()
        {
            int count = navigationButtonsContainer.ChildCount;
            for (int i = 0; i < count; i++)
            {
                View child = navigationButtonsContainer.GetChildAt(i);
                BaseUtilities.RemoveButtonHandlers(child, OnNavigationButtonClick);
                child.Dispose();
                child = null;
            }
            navigationButtonsContainer?.Dispose();
            navigationButtonsContainer = null;
        }

        /// <summary>
        /// Dividers are disposed here too; detaching handlers they never had is passed to
        /// RemoveButtonHandlers.
        /// </summary>
        private void RemoveRibbonButtonHandlers()
        {
            int count = ribbonContainer.ChildCount;
            for (int i = 0; i < count; i++)
            {
                View child = ribbonContainer.GetChildAt(i);
                BaseUtilities.RemoveButtonHandlers(child, OnRibbonButtonClick);
                child?.Dispose();
            }
            ribbonContainer?.Dispose();
            ribbonContainer = null;
        }

        /// <summary>
        /// Mirrors PopulateMemoryControls by detaching OnMemoryControlClick from each drive control
        /// before disposing it.
        /// </summary>
        private void RemoveDrivesClickHandlers()
        {
            LinearLayout memoryContainer = FindViewById<LinearLayout>(Resource.Id.files_memory_control_container);
            int count = memoryContainer.ChildCount;
            for (int i = 0; i < count; i++)
            {
                View child = memoryContainer.GetChildAt(i);
                BaseUtilities.RemoveButtonHandlers(child, OnMemoryControlClick);
                child?.Dispose();
            }
            memoryContainer?.Dispose();
        }

        /// <summary>
        /// Returns the live listing, not a copy, so callers see later re-sorts and reloads.
        /// </summary>
        public List<DesktopApp> GetFolderApps()
        {
            return folderApps;
        }

        private void StoreCurrentScrollPosition()
        {
            if (NavigationStep != null && !isDisposed && gridLayoutManager != null)
            {
                // Stores the first visible item index on the current step; history keeps the same
                // step object, so the position comes back later.
                NavigationStep.ScrollPosition = gridLayoutManager.FindFirstVisibleItemPosition();
            }
        }

        private void RestoreCurrentScrollPosition()
        {
            if (NavigationStep != null && !isDisposed && gridLayoutManager != null)
            {
                // Uses the position saved on the step now current, which after a history move is
                // that step's old position.
                gridLayoutManager.ScrollToPosition(NavigationStep.ScrollPosition);
            }
        }

        private async Task NavigateToNewLocationAsync(NavigationStep navigationStep, bool registerNavigation, bool bringToFocus = true)
        {
            // A null step, such as a history move with nothing left, is ignored.
            if (isDisposed || navigationStep == null)
            {
                return;
            }
            // Unchecks the header checkbox quietly, because the load below clears the selection.
            ProgrammaticallyUpdateCheckStateOfHeaderCheckbox(false);
            // Must run before NavigationStep is replaced, so the scroll position is saved on the
            // step being left.
            StoreCurrentScrollPosition();
            NavigationStep = navigationStep;
            try
            {
                // Updates the breadcrumb before loading, so the window title and the Up button
                // reflect the new location.
                breadCrumbControl.Initialize(navigationStep.BreadCrumbPath);
                // Only fresh navigation is recorded; Back, Forward and refresh pass false so the
                // history is not rewritten.
                if (registerNavigation)
                {
                    navigationManager.AddNavigationStep(navigationStep);
                }
                await InitializeFolderViewAsync();
                // Disposal may happen during the load, and the visual update below would then
                // touch disposed views.
                if (isDisposed)
                {
                    return;
                }
                UpdateVisualElementsOnNavigationChange(bringToFocus: bringToFocus);
            }
            catch (Microsoft.Maui.ApplicationModel.PermissionException)
            {
                try
                {
                    // A location the app lacks permission for shows a toast naming the breadcrumb
                    // path.
                    var message = string.Format(MainActivity.GetString(Resource.String.fileExplorer_missingPermissionToOpen), navigationStep.BreadCrumbPath);
                    MainActivity.ShowToast(message, ToastLength.Long);
                    await Task.Delay(1000);
                    // After a short pause so the toast can be read, the view moves Up one level,
                    // away from the unreadable location.
                    await OnNavigationButtonClick(NavigationButtonId_Up);
                }
                catch { }
            }
        }

        private void UpdateVisualElementsOnNavigationChange(bool bringToFocus)
        {
            // An empty breadcrumb path means the root, where the drive list shows instead of a
            // folder path.
            if (string.IsNullOrEmpty(this.NavigationStep.BreadCrumbPath))
            {
                this.expandableMemoryContainer.Visibility = ViewStates.Visible;
            }
            else
            {
                this.expandableMemoryContainer.Visibility = ViewStates.Gone;
            }
            UpdateNavigationButtonsVisibility();
            UpdateBottomCheckBoxButtonsVisibility();
            UpdateRibbonButtonsVisibility();

            if (bringToFocus)
            {
                BringThisWindowToFront();
            }
            // The footer setting is applied again because the list's bottom padding depends on
            // whether the drive list is visible.
            LauncherSettings_HideFilesFooterSettingChanged(null, null);
        }

        private void UpdateRibbonButtonsVisibility()
        {
            // Settings and clipboard events can arrive after disposal, when the button views are
            // gone.
            if (isDisposed) return;

            // With the ribbon hidden nothing is updated, and the list header columns are refreshed
            // only through this path while the ribbon shows.
            if (!this.MainActivity.LauncherSettings.HideFileExplorerRibbon)
            {
                // Settings and Refresh are always offered; every other button depends on the
                // location and selection.
                this.ribbonButtonViewDictionary[RibbonButtonId_Settings].Visibility = ViewStates.Visible;
                this.ribbonButtonViewDictionary[RibbonButtonId_Refresh].Visibility = ViewStates.Visible;
                RibbonButtonControl button = this.ribbonButtonViewDictionary[RibbonButtonId_Cut];
                button.Visibility = IsCutButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Copy];
                button.Visibility = IsCopyButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Delete];
                button.Visibility = IsDeleteButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Restore];
                button.Visibility = IsRestoreBackButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_OriginalLocation];
                button.Visibility = IsOriginalLocationButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_EmptyRecycleBin];
                button.Visibility = IsEmptyRecyclebinButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Paste];
                button.Visibility = IsPasteButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Rename];
                button.Visibility = IsRenameButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                // One pass decides New, Zip and Unzip together, since they share the
                // writable-folder check.
                UpdateCreateButtonsZipAndUnZipButtonVisibility(out var createButtonVisible, out var zipButtonVisible, out var unzipButtonVisible);
                button = this.ribbonButtonViewDictionary[RibbonButtonId_New];
                button.Visibility = createButtonVisible ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Zip];
                button.Visibility = zipButtonVisible ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Unzip];
                button.Visibility = unzipButtonVisible ? ViewStates.Visible : ViewStates.Gone;
                UpdatePinButtonVisibility();
                UpdateUnPinButtonVisibility();
                UpdateUninstallButtonVisibility();
                UpdateFolderAppsViewStyleButtonView();
                UpdateDesktopShortcutsButtonVisibility(out var createShortcutButtonVisibility, out var findShortcutButtonVisibility);
                button = this.ribbonButtonViewDictionary[RibbonButtonId_CreateDesktopShortcut];
                button.Visibility = createShortcutButtonVisibility ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_FindDesktopShortcut];
                button.Visibility = findShortcutButtonVisibility ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Share];
                button.Visibility = IsShareButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                button = this.ribbonButtonViewDictionary[RibbonButtonId_Signout];
                button.Visibility = IsSignoutButtonVisible() ? ViewStates.Visible : ViewStates.Gone;
                // The Size and Date columns appear only in the Details style.
                UpdateFilesListHeaderColumnsVisibility();
            }
        }

        /// <summary>
        /// Public with an optional single item, so menus for one item can apply the same rules as
        /// the ribbon; by default it uses the current selection.
        /// </summary>
        public void UpdateDesktopShortcutsButtonVisibility(out bool createShortcutButtonVisibility, out bool findShortcutButtonVisibility, IAppUniqueInfo appUniqueInfo = null)
        {
            createShortcutButtonVisibility = false;
            findShortcutButtonVisibility = false;

            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            // Both shortcut buttons need exactly one target outside the recycle bin.
            if (IsRecycleBinFolder || selectedApps.Count != 1)
            {
                return;
            }
            // An item already on the desktop offers Find, and any other item offers Create; never
            // both.
            if (this.MainActivity.AppService.IsAppOnDesktop(selectedApps[0]))
            {
                findShortcutButtonVisibility = true;
            }
            else
            {
                createShortcutButtonVisibility = true;
            }
            // On FTP, only folders (SystemFolder) may get a desktop shortcut; Find stays
            // available.
            if (NavigationStep.MediaType == StorageMediaType.Ftp && selectedApps[0].AppType != AppType.SystemFolder)
            {
                createShortcutButtonVisibility = false;
            }
        }

        private void UpdateFilesListHeaderColumnsVisibility()
        {
            switch (this.MainActivity.LauncherSettings.SelectedFolderAppsViewStyle)
            {
                case FolderAppsViewStyle.Details:
                    sizeHeaderLayout.Visibility = ViewStates.Visible;
                    dateHeaderLayout.Visibility = ViewStates.Visible;
                    break;
                default:
                    sizeHeaderLayout.Visibility = ViewStates.Gone;
                    dateHeaderLayout.Visibility = ViewStates.Gone;
                    break;
            }
        }

        /// <summary>
        /// All three stay false in the recycle bin and for media types not handled below.
        /// </summary>
        public void UpdateCreateButtonsZipAndUnZipButtonVisibility(out bool createButtonVisible, out bool zipButtonVisible, out bool unzipButtonVisible, IAppUniqueInfo appUniqueInfo = null)
        {
            createButtonVisible = false;
            zipButtonVisible = false;
            unzipButtonVisible = false;
            if (IsRecycleBinFolder)
            {
                return;
            }

            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                var folderString = FileExplorerService.GetPackageNameFromWindowIdForDesktopFolder(StorageMediaType.FolderAppControl, NavigationStep.WindowViewId);
                // For desktop folders, New is offered only when the package name taken from the
                // window id does not parse as a Guid.
                if (!Guid.TryParse(folderString, out _))
                {
                    createButtonVisible = true;
                }
            }
            else if (NavigationStep.MediaType == StorageMediaType.Files)
            {
                // For local files, every button here needs a writable folder.
                bool allowWriteToDirectory = MainActivity.FileExplorerService.CanWriteToConventionFolder(NavigationStep.BreadCrumbPath);
                if (allowWriteToDirectory)
                {
                    createButtonVisible = true;
                    List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
                    // With exactly one selected item, a folder offers Zip, and an item whose label
                    // contains ".zip" offers Unzip; for example backup.zip offers Unzip.
                    if (selectedApps.Count == 1)
                    {
                        if (selectedApps[0].AppType == AppType.SystemFolder)
                        {
                            zipButtonVisible = true;
                        }
                        else if (selectedApps[0].Label.Contains(".zip"))
                        {
                            unzipButtonVisible = true;
                        }
                    }
                }
            }
            else if (NavigationStep.MediaType == StorageMediaType.OneDrive || NavigationStep.MediaType == StorageMediaType.Ftp)
            {
                // OneDrive offers New while FTP offers none of the three.
                createButtonVisible = NavigationStep.MediaType == StorageMediaType.OneDrive;
                zipButtonVisible = false;
                unzipButtonVisible = false;
            }
        }

        /// <summary>
        /// Showing an original location only works for exactly one item inside the recycle bin.
        /// </summary>
        public bool IsOriginalLocationButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            return selectedApps.Count == 1 && IsRecycleBinFolder;
        }

        /// <summary>
        /// Restore accepts one or more items and is limited to the recycle bin.
        /// </summary>
        public bool IsRestoreBackButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            return selectedApps.Count > 0 && IsRecycleBinFolder;
        }

        /// <summary>
        /// Emptying needs a non-empty listing inside the recycle bin, whether or not anything is
        /// selected.
        /// </summary>
        public bool IsEmptyRecyclebinButtonVisible()
        {
            return folderApps != null && folderApps.Count > 0 && IsRecycleBinFolder;
        }

        /// <summary>
        /// Needs at least one target. For media collections only the first target is checked: it
        /// must be a SystemFile.
        /// </summary>
        public bool IsDeleteButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            if (selectedApps.Count == 0)
            {
                return false;
            }
            else if (NavigationStep.MediaType == StorageMediaType.FolderAppControl || NavigationStep.MediaType == StorageMediaType.OneDrive || NavigationStep.MediaType == StorageMediaType.Ftp)
            {
                return true;
            }
            else if (NavigationStep.MediaType == StorageMediaType.Files)
            {
                // Local files can be deleted only from a writable folder.
                return this.MainActivity.FileExplorerService.CanWriteToConventionFolder(NavigationStep.BreadCrumbPath);
            }
            else if (FileExplorerService.IsMediaRelatedFoldersOrFiles(NavigationStep.MediaType))
            {
                var selectedApp = selectedApps[0];
                return selectedApp.AppType == AppType.SystemFile;
            }
            return false;
        }

        /// <summary>
        /// Offered for exactly one item whose label the image mime check accepts, in Images, Files
        /// or OneDrive locations.
        /// </summary>
        public bool IsSetAsWallpaperButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            if (selectedApps.Count != 1)
            {
                return false;
            }
            if (NavigationStep.MediaType == StorageMediaType.Images || NavigationStep.MediaType == StorageMediaType.Files || NavigationStep.MediaType == StorageMediaType.OneDrive)
            {
                if (MimeHelper.IsImageFile(selectedApps[0].Label))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Depends only on the location, OneDrive or FTP; the item argument is not read.
        /// </summary>
        public bool IsSignoutButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            return NavigationStep.MediaType == StorageMediaType.OneDrive || NavigationStep.MediaType == StorageMediaType.Ftp;
        }

        /// <summary>
        /// FTP items cannot be shared, and recycle bin items never can.
        /// </summary>
        public bool IsShareButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            if (IsRecycleBinFolder) return false;

            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            if (selectedApps.Count == 0)
            {
                return false;
            }
            else if (NavigationStep.MediaType == StorageMediaType.FolderAppControl || NavigationStep.MediaType == StorageMediaType.Files || NavigationStep.MediaType == StorageMediaType.OneDrive)
            {
                return true;
            }
            else if (FileExplorerService.IsMediaRelatedFoldersOrFiles(NavigationStep.MediaType))
            {
                var selectedApp = selectedApps[0];
                return selectedApp.AppType == AppType.SystemFile;
            }
            return false;
        }

        public bool IsRenameButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            if (IsRecycleBinFolder) return false;

            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            if (selectedApps.Count != 1)
            {
                return false;
            }
            else if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                var selectedApp = selectedApps[0];
                // Desktop-folder items can be renamed when they are apps, system folders, folders
                // or shortcuts.
                return selectedApp.AppType == AppType.App || selectedApp.AppType == AppType.SystemFolder || selectedApp.AppType == AppType.Folder || selectedApp.AppType == AppType.Shortcut;
            }
            else if (NavigationStep.MediaType == StorageMediaType.Files)
            {
                // Local files can be renamed only in a writable folder; FTP and media items cannot
                // be renamed.
                return this.MainActivity.FileExplorerService.CanWriteToConventionFolder(NavigationStep.BreadCrumbPath);
            }
            else if (NavigationStep.MediaType == StorageMediaType.OneDrive)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copy is limited to local, OneDrive and FTP items; desktop-folder items cannot be copied.
        /// </summary>
        public bool IsCopyButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            if (IsRecycleBinFolder) return false;

            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            if(NavigationStep.MediaType == StorageMediaType.Files || NavigationStep.MediaType == StorageMediaType.OneDrive || NavigationStep.MediaType == StorageMediaType.Ftp)
            {
                return selectedApps.Count > 0;
            }
            return false;
        }

        public bool IsCutButtonVisible(IAppUniqueInfo appUniqueInfo = null)
        {
            if (IsRecycleBinFolder) return false;

            List<DesktopApp> selectedApps = GetSelectedOrGivenApps(appUniqueInfo);
            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                // A selection that includes a folder cannot be cut.
                return selectedApps.Count > 0 && !selectedApps.Any(t => t.AppType == AppType.Folder);
            }
            else if (NavigationStep.MediaType == StorageMediaType.Files)
            {
                // Local files need a writable source folder, because a cut removes them there.
                return selectedApps.Count > 0 && this.MainActivity.FileExplorerService.CanWriteToConventionFolder(NavigationStep.BreadCrumbPath);
            }
            else if (NavigationStep.MediaType == StorageMediaType.OneDrive)
            {
                return selectedApps.Count > 0;
            }
            return false;
        }

        public bool IsPasteButtonVisible(string breadCrumbPath = null)
        {
            // A destination path can be passed in to test a different folder, but the recycle-bin
            // test below still uses the current step.
            if(breadCrumbPath == null) breadCrumbPath = NavigationStep.BreadCrumbPath;
            if (IsRecycleBinFolder) return false;

            // Paste is decided by clipboard source and current destination. Example: OneDrive
            // items on the clipboard while this view shows FTP give false, since no branch pairs
            // them.
            var clipboardItems = this.MainActivity.LauncherClipboardService.Apps;
            if (clipboardItems.Count == 0)
            {
                return false;
            }
            else if (this.MainActivity.LauncherClipboardService.StorageMediaType == StorageMediaType.FolderAppControl && NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                return true;
            }
            else if (this.MainActivity.LauncherClipboardService.StorageMediaType == StorageMediaType.OneDrive && NavigationStep.MediaType == StorageMediaType.OneDrive)
            {
                return true;
            }
            //ConventionalStorage
            else if (this.MainActivity.LauncherClipboardService.StorageMediaType == StorageMediaType.Files && NavigationStep.MediaType == StorageMediaType.Files)
            {
                return this.MainActivity.FileExplorerService.CanWriteToConventionFolder(breadCrumbPath);
            }
            //ConventionalStorage to OneDrive
            else if (this.MainActivity.LauncherClipboardService.StorageMediaType == StorageMediaType.Files && NavigationStep.MediaType == StorageMediaType.OneDrive)
            {
                return true;
            }
            //OneDrive to ConventionalStorage
            else if (this.MainActivity.LauncherClipboardService.StorageMediaType == StorageMediaType.OneDrive && NavigationStep.MediaType == StorageMediaType.Files)
            {
                return this.MainActivity.FileExplorerService.CanWriteToConventionFolder(breadCrumbPath);
            }
            // Ftp to ConventionalStorage
            else if (this.MainActivity.LauncherClipboardService.StorageMediaType == StorageMediaType.Ftp && NavigationStep.MediaType == StorageMediaType.Files)
            {
                return this.MainActivity.FileExplorerService.CanWriteToConventionFolder(breadCrumbPath);
            }
            // ConventionalStorage to Ftp
            else if (this.MainActivity.LauncherClipboardService.StorageMediaType == StorageMediaType.Files && NavigationStep.MediaType == StorageMediaType.Ftp)
            {
                return true;
            }
            return false;
        }

        private List<DesktopApp> GetSelectedOrGivenApps(IAppUniqueInfo appUniqueInfo)
        {
            List<DesktopApp> selectedApps;
            // A given item yields a new list holding only that item, or an empty list when it is
            // not in the current listing.
            if (appUniqueInfo != null)
            {
                selectedApps = new();
                DesktopApp desktopApp = GetDesktopApp(appUniqueInfo);
                if (desktopApp != null)
                {
                    selectedApps.Add(desktopApp);
                }
                return selectedApps;
            }
            else
            {
                // Without an item, the live selection list itself is returned, so changes made by
                // the caller change the selection.
                selectedApps = this.selectedFiles;
                return selectedApps;
            }
        }

        private void UpdateUninstallButtonVisibility()
        {
            RibbonButtonControl button = ribbonButtonViewDictionary[RibbonButtonId_Uninstall];
            // Uninstall fits only a single app inside a desktop folder.
            button.Visibility = NavigationStep.MediaType == StorageMediaType.FolderAppControl && selectedFiles.Count == 1 && selectedFiles.ToList()[0].AppType == AppType.App ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateUnPinButtonVisibility()
        {
            RibbonButtonControl button = ribbonButtonViewDictionary[RibbonButtonId_UnPin];
            // Unpin shows when tiles are not locked and at least one selected item is tiled.
            button.Visibility = NavigationStep.MediaType == StorageMediaType.FolderAppControl && selectedFiles.Count > 0 && !this.MainActivity.LauncherSettings.LockTiledApps && selectedFiles.Any(t => this.MainActivity.AppService.IsAppTiled(t)) ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdatePinButtonVisibility()
        {
            RibbonButtonControl button = ribbonButtonViewDictionary[RibbonButtonId_Pin];
            // Pin mirrors Unpin: it shows when at least one selected item is not yet tiled.
            button.Visibility = NavigationStep.MediaType == StorageMediaType.FolderAppControl && selectedFiles.Count > 0 && !this.MainActivity.LauncherSettings.LockTiledApps && selectedFiles.Any(t => !this.MainActivity.AppService.IsAppTiled(t)) ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateBottomCheckBoxButtonsVisibility()
        {
            // Select-all and unselect-all show only when there is something to select; folderApps
            // must already be loaded.
            bool visible = folderApps.Count > 0;
            selectAllButton.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            unselectAllButton.Visibility = selectAllButton.Visibility;
        }

        private async void OnRibbonButtonClick(object sender, EventArgs e)
        {
            RibbonButtonControl button = (RibbonButtonControl)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            // The id comes from the TagId set in InitializeRibbonButtons.
            int buttonId = button.TagId;
            try
            {
                switch (buttonId)
                {
                    case RibbonButtonId_New:
                        CreateNew();
                        break;
                    case RibbonButtonId_folderAppsViewStyle:
                        ShowFolderAppsViewStyleOptionsMenu();
                        break;
                    case RibbonButtonId_Cut:
                        SaveSelectedItemsToClipboard(ClipboardExpectedAction.Cut);
                        break;
                    case RibbonButtonId_Copy:
                        SaveSelectedItemsToClipboard(ClipboardExpectedAction.Copy);
                        break;
                    case RibbonButtonId_Paste:
                        // Starts the paste without awaiting it; the code below runs while the
                        // paste is still in progress.
                        PasteClipboardItemsAsync();
                        break;
                    case RibbonButtonId_Delete:
                        DeleteSelectedItems();
                        break;
                    case RibbonButtonId_Rename:
                        RenameSelectedItem();
                        break;
                    case RibbonButtonId_CreateDesktopShortcut:
                        CreateDesktopShortcutForSelectedItem();
                        break;
                    case RibbonButtonId_Share:
                        // Shares the live selection, with each DesktopApp cast to App.
                        await this.MainActivity.FileExplorerService.ShareAsync(selectedFiles.Select(t => (App) t).ToList(), NavigationStep.MediaType);
                        break;
                    case RibbonButtonId_Signout:
                        Signout();
                        break;
                    case RibbonButtonId_FindDesktopShortcut:
                        // Find is offered only with exactly one item selected, so index 0 is that
                        // item.
                        this.MainActivity.AppService.HighlightDesktopApp(selectedFiles[0]);
                        break;
                    case RibbonButtonId_Uninstall:
                        selectedFiles.ForEach(app => this.MainActivity.AppService.UninstallApp(app.PackageName));
                        break;
                    case RibbonButtonId_Settings:
                        this.MainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", Shell.MyDesktopAffiliation, RibbonButtonId_OriginalLocation);
                        break;
                    case RibbonButtonId_Refresh:
                        await RefreshCurrentViewAsync(bringToFocus: true);
                        this.MainActivity.ShowToast(Resource.String.fileExplorer_refreshInProgress, ToastLength.Long);
                        break;
                    case RibbonButtonId_Pin:
                        this.MainActivity.AppService.PinApps(selectedFiles);
                        break;
                    case RibbonButtonId_UnPin:
                        this.MainActivity.AppService.UnpinApps(selectedFiles);
                        break;
                    case RibbonButtonId_Zip:
                    case RibbonButtonId_Unzip:
                        // Zip and Unzip share one call, which the zip flag switches; both are
                        // offered only with exactly one selection.
                        this.MainActivity.FileExplorerService.ZipOrUnzipFile(selectedFiles[0], zip: buttonId == RibbonButtonId_Zip);
                        break;
                    case RibbonButtonId_Restore:
                        RestoreSelectedItems();
                        break;
                    case RibbonButtonId_OriginalLocation:
                        DisplayOriginalLocation();
                        break;
                    case RibbonButtonId_EmptyRecycleBin:
                        EmptyRecycleBin();
                        break;
                }
                // The ribbon is refreshed after every action, since actions change the selection
                // or the clipboard.
                UpdateRibbonButtonsVisibility();
                // Find and Settings leave focus on the desktop or the new window, so this window
                // is not raised for them.
                if(buttonId != RibbonButtonId_FindDesktopShortcut && buttonId != RibbonButtonId_Settings)
                {
                    BringThisWindowToFront();
                }
            }
            catch (ObjectDisposedException) { }
            catch (Exception ex)
            {
                // An ObjectDisposedException is ignored, because the view can close mid-action;
                // other failures are reported and shown as a toast.
                BaseUtilities.SendEmailForBenignException(MainActivity, ex, $"FolderView.OnRibbonButtonClick, buttonId={buttonId}");
                this.MainActivity.ShowToast(Resource.String.generic_tryAgainError, ToastLength.Long);
            }
        }

        private void Signout()
        {
            BaseUtilities.ShowDialogForConfirmation(this.MainActivity, () =>
            {
                // Signout runs only after confirmation, and only for FTP or OneDrive.
                if (NavigationStep.MediaType == StorageMediaType.Ftp)
                {
                    this.MainActivity.FTPService.SignOutUser();
                }
                else if (NavigationStep.MediaType == StorageMediaType.OneDrive)
                {
                    // The OneDrive sign-out is started without being awaited.
                    this.MainActivity.OneDriveService.SignOutUserAsync();
                }
            }, null, Resource.String.fileExplorer_onedriveAccount, Resource.String.fileExplorer_logoutConfirmationMessage);
        }

        private async Task PasteClipboardItemsAsync()
        {
            FileActionState result = FileActionState.Failed;
            try
            {
                progressBar.Visibility = ViewStates.Visible;
                // The paste destination comes from the current window id and media type.
                var packageName = FileExplorerService.GetPackageNameFromWindowIdForDesktopFolder(NavigationStep.MediaType, NavigationStep.WindowViewId);
                // Uses the shared operation token, which cancels any earlier delete, paste or
                // create still running.
                result = await this.MainActivity.LauncherClipboardService.ExecuteDesktopAppPasteAsync(packageName, NavigationStep.MediaType, isSourceRecycleBin: false, isDestinationRecycleBin: false, recommendedFileName: null, ct: GetCancellationToken());
            }
            finally
            {
                if (!isDisposed)
                {
                    progressBar.Visibility = ViewStates.Gone;
                }
            }
            // On success the update event refreshes every view showing this media type, this view
            // included.
            if (result == FileActionState.Succeeded)
            {
                this.MainActivity.FileExplorerService.InvokeConventionalFolderUpdated(NavigationStep.MediaType, true);
            }
        }

        public void SaveSelectedItemsToClipboard(ClipboardExpectedAction clipboardExpectedAction, IAppUniqueInfo appUniqueInfo = null)
        {
            // Copies the given item, or the current selection, to the launcher clipboard, tagged
            // with the current media type so paste rules can check the source.
            List<DesktopApp> selectedFiles = GetSelectedOrGivenApps(appUniqueInfo);
            this.MainActivity.LauncherClipboardService.SaveToClipboard(selectedFiles, clipboardExpectedAction, NavigationStep.MediaType);
        }

        public void DeleteSelectedItems(IAppUniqueInfo appUniqueInfo = null)
        {
            // Stored for DeleteSelectedItemsHandler, which the dialog calls without arguments.
            this.appUniqueInfoToDelete = appUniqueInfo;
            List<DesktopApp> selectedFiles = GetSelectedOrGivenApps(appUniqueInfo);

            int description = -1;
            // Local deletes outside the recycle bin ask a move-to-bin question; all other deletes
            // ask a permanent-delete question. Each has a singular and a plural text, chosen when
            // more than one item is targeted.
            if (NavigationStep.MediaType == StorageMediaType.Files && !IsRecycleBinFolder)
            {
                description = selectedFiles.Count > 1 ? Resource.String.fileExplorer_deleteApps_clipQuestion : Resource.String.fileExplorer_deleteApp_clipQuestion;
            }
            else
            {
                description = selectedFiles.Count > 1 ? Resource.String.fileExplorer_deleteApps_question : Resource.String.fileExplorer_deleteApp_question;
            }
            BaseUtilities.ShowDialogForConfirmation(this.MainActivity, DeleteSelectedItemsHandler, null, Resource.String.fileExplorer_deleteApps, description);
        }

        public void DisplayOriginalLocation(IAppUniqueInfo appUniqueInfo = null)
        {
            List<DesktopApp> selectedFiles = GetSelectedOrGivenApps(appUniqueInfo);
            int description = -1;
            if (selectedFiles != null && selectedFiles.Count > 0)
            {
                // Only the first target is used; its original path is looked up by package name.
                string oldPath = this.MainActivity.RecycleBinMappingData.GetOriginalFilePath(selectedFiles[0].PackageName);
                string breadCrumbPath = this.MainActivity.FileExplorerService.GetBreadCrumbPathForSystemFolder(StorageMediaType.Files, oldPath);
                if (!string.IsNullOrEmpty(breadCrumbPath))
                {
                    // The dialog shows the breadcrumb form of the original path, with no confirm
                    // action attached.
                    BaseUtilities.ShowDialogForConfirmation(this.MainActivity, null, null, Resource.String.fileExplorer_originalLocationMenu, -1, -1, -1, breadCrumbPath);
                }
                else
                {
                    description = Resource.String.fileExplorer_fileNotFound;
                }
            }
            else
            {
                description = Resource.String.fileExplorer_fileNotFound;
            }
            if (description != -1)
            {
                this.MainActivity.ShowToast(description, ToastLength.Long);
            }
        }

        /// <summary>
        /// Stored for RestoreSelectedItemsHandlerAsync, which the dialog calls without arguments.
        /// </summary>
        public void RestoreSelectedItems(IAppUniqueInfo appUniqueInfo = null)
        {
            appUniqueInfoToRestore = appUniqueInfo;
            List<DesktopApp> selectedFiles = GetSelectedOrGivenApps(appUniqueInfo);
            int description = -1;
            description = selectedFiles.Count > 1 ? Resource.String.fileExplorer_restoreItems_question : Resource.String.fileExplorer_restoreItem_question;
            BaseUtilities.ShowDialogForConfirmation(this.MainActivity, RestoreSelectedItemsHandler, null, Resource.String.fileExplorer_restoreItems, description);
        }

        public void EmptyRecycleBin()
        {
            // Emptying is confirmed first; the handler then deletes the whole listing.
            int description = Resource.String.fileExplorer_deleteItems_clipQuestion;
            BaseUtilities.ShowDialogForConfirmation(this.MainActivity, EmptyRecycleBinHandler, null, Resource.String.fileExplorer_emptyRecycleBinMenu, description);
        }

        private void ShowFolderAppsViewStyleOptionsMenu()
        {
            RibbonButtonControl button = ribbonButtonViewDictionary[RibbonButtonId_folderAppsViewStyle];
            IconizedMenu popupMenu = new(this.MainActivity, button);
            popupMenu.SetMenuItemClickedEventHandler(OnMenuItemClicked);
            popupMenu.Inflate(Resource.Menu.folders_fileview_menu);
            // The popup hides the style already in use, so it lists only real changes. The List
            // style maps to the tiles menu item.
            switch (this.MainActivity.LauncherSettings.SelectedFolderAppsViewStyle)
            {
                case FolderAppsViewStyle.MediumGrid:
                    popupMenu.HideMenuItem(Resource.Id.menu_folderview_viewType_medium);
                    break;
                case FolderAppsViewStyle.Details:
                    popupMenu.HideMenuItem(Resource.Id.menu_folderview_viewType_details);
                    break;
                case FolderAppsViewStyle.List:
                    popupMenu.HideMenuItem(Resource.Id.menu_folderview_viewType_tiles);
                    break;
                case FolderAppsViewStyle.SmallGrid:
                    popupMenu.HideMenuItem(Resource.Id.menu_folderview_viewType_small);
                    break;
                case FolderAppsViewStyle.LargeGrid:
                    popupMenu.HideMenuItem(Resource.Id.menu_folderview_viewType_large);
                    break;
            }
            popupMenu.Show();
        }

        private void UpdateFolderAppsViewStyleButtonView()
        {
            RibbonButtonControl button = ribbonButtonViewDictionary[RibbonButtonId_folderAppsViewStyle];
            int iconResource = 0;
            int toolTipResource = 0;
            switch (this.MainActivity.LauncherSettings.SelectedFolderAppsViewStyle)
            {
                case FolderAppsViewStyle.MediumGrid:
                    iconResource = Resource.String.folderView_viewTypeMediumIcon;
                    toolTipResource = Resource.String.folderView_viewTypeMedium;
                    break;
                case FolderAppsViewStyle.Details:
                    iconResource = Resource.String.folderView_viewTypeDetailedIcon;
                    toolTipResource = Resource.String.folderView_viewTypeDetailed;
                    break;
                case FolderAppsViewStyle.List:
                    iconResource = Resource.String.folderView_viewTypeTilesIcon;
                    toolTipResource = Resource.String.folderView_viewTypeTiles;
                    break;
                case FolderAppsViewStyle.SmallGrid:
                    iconResource = Resource.String.folderView_viewTypeSmallIcon;
                    toolTipResource = Resource.String.folderView_viewTypeSmall;
                    break;
                case FolderAppsViewStyle.LargeGrid:
                    iconResource = Resource.String.folderView_viewTypeLargeIcon;
                    toolTipResource = Resource.String.folderView_viewTypeLarge;
                    break;
            }
            // Icon and tooltip show the style now in use, and the button stays latched and visible
            // whatever the location.
            button.ButtonIcon = this.MainActivity.GetString(iconResource);
            try
            {
                button.TooltipText = this.MainActivity.GetString(toolTipResource);
            }
            catch { }
            button.Latched = true;
            button.Visibility = ViewStates.Visible;
        }

        private void ChangeFolderAppsViewStyle(FolderAppsViewStyle folderViewType)
        {
            // The setting is saved first, then the view reloads so the new layout manager and item
            // layout apply.
            this.MainActivity.LauncherSettings.UpdateFolderAppsViewStyleSetting(folderViewType);
            RefreshCurrentViewAsync(bringToFocus: true);
        }

        private void CreateNew()
        {
            // In desktop folders, New creates a folder at once; local and OneDrive locations open
            // a menu of file types.
            if (NavigationStep.MediaType == StorageMediaType.FolderAppControl)
            {
                this.MainActivity.AppService.CreateNewFolder();
            }
            else if (NavigationStep.MediaType == StorageMediaType.Files || NavigationStep.MediaType == StorageMediaType.OneDrive)
            {
                RibbonButtonControl button = ribbonButtonViewDictionary[RibbonButtonId_New];
                IconizedMenu popupMenu = new(this.MainActivity, button);
                popupMenu.SetMenuItemClickedEventHandler(OnMenuItemClicked);
                popupMenu.Inflate(Resource.Menu.fileview_menu);
                popupMenu.Show();
            }
        }

        /// <summary>
        /// Handles both the New menu and the view-style menu. View-style items return early; the
        /// others create an item.
        /// </summary>
        private void OnMenuItemClicked(object sender, EventArgs e)
        {
            PopupMenuItemControl button = (PopupMenuItemControl)sender;
            CreateOption createType = CreateOption.None;
            switch (button.ItemId)
            {
                case Resource.Id.menu_new_textdocument:
                    createType = CreateOption.TxtFile;
                    break;
                case Resource.Id.menu_new_excel:
                    createType = CreateOption.ExcelFile;
                    break;
                case Resource.Id.menu_new_word:
                    createType = CreateOption.WordFile;
                    break;
                case Resource.Id.menu_new_folder:
                    createType = CreateOption.Folder;
                    break;
                case Resource.Id.menu_new_powerpoint:
                    createType = CreateOption.PowerpointFile;
                    break;
                case Resource.Id.menu_folderview_viewType_medium:
                    ChangeFolderAppsViewStyle(FolderAppsViewStyle.MediumGrid);
                    return;
                case Resource.Id.menu_folderview_viewType_details:
                    ChangeFolderAppsViewStyle(FolderAppsViewStyle.Details);
                    return;
                case Resource.Id.menu_folderview_viewType_tiles:
                    ChangeFolderAppsViewStyle(FolderAppsViewStyle.List);
                    return;
                case Resource.Id.menu_folderview_viewType_small:
                    ChangeFolderAppsViewStyle(FolderAppsViewStyle.SmallGrid);
                    return;
                case Resource.Id.menu_folderview_viewType_large:
                    ChangeFolderAppsViewStyle(FolderAppsViewStyle.LargeGrid);
                    return;
            }
            // Items not listed here create with None.
            CreateNewFileOrFolderAsync(NavigationStep.MediaType, NavigationStep.FolderName, createType);
        }

        private async Task CreateNewFileOrFolderAsync(StorageMediaType mediaType, string relativePath, CreateOption createType)
        {
            FileActionState result = await this.MainActivity.FileExplorerService.CreateNewFileOrFolderAsync(GetCancellationToken(), mediaType, relativePath, createType);
            // Only OneDrive needs an explicit refresh here; local results are not refreshed by
            // this method.
            if (mediaType == StorageMediaType.OneDrive && result == FileActionState.Succeeded)
            {
                await RefreshCurrentViewAsync(bringToFocus: true);
            }
        }

        private void RenameSelectedItem()
        {
            // Rename works through the row control, which must be attached to the RecyclerView;
            // otherwise nothing happens.
            DesktopAppControlBase appControlBase = FindViewFromApp(selectedFiles[0]);
            appControlBase?.RenameFolderOrFile();
        }

        private void CreateDesktopShortcutForSelectedItem()
        {
            // Like rename, a shortcut is created only when the selected row's control is attached.
            DesktopAppControlBase appControlBase = FindViewFromApp(selectedFiles[0]);
            if (appControlBase != null)
            {
                this.MainActivity.AppService.CreateDesktopShortcut(appControlBase, null);
            }
        }

        private DesktopAppControlBase FindViewFromApp(IAppUniqueInfo appUniqueInfo)
        {
            int count = appsRecyclerView.ChildCount;
            for (int i = 0; i < count; i++)
            {
                View v = appsRecyclerView.GetChildAt(i);
                if (v is DesktopAppControlBase)
                {
                    DesktopAppControlBase appControlBase = v as DesktopAppControlBase;
                    // Scans only the rows the RecyclerView currently holds. Package names must
                    // match, and names too when a name is given.
                    if (appControlBase.PackageName == appUniqueInfo.PackageName && (string.IsNullOrEmpty(appUniqueInfo.Name) || appControlBase.Name == appUniqueInfo.Name))
                    {
                        return appControlBase;
                    }
                }
            }
            return null;
        }

        private async Task RefreshCurrentViewAsync(bool bringToFocus = true)
        {
            // Reloads the current step without a new history entry.
            await NavigateToNewLocationAsync(NavigationStep, false, bringToFocus);
        }

        public void OnFileCheckedStateChanged(FolderedAppControl appControl)
        {
            if (appControl.Checked)
            {
                DesktopApp appFile = GetDesktopApp(appControl);
                if (appFile != null)
                {
                    // Guards against adding the same item twice when a row is re-bound and reports
                    // its checked state again.
                    bool alreadyExists = AppServiceBase.FindUniqueItem(selectedFiles, appControl) != null;
                    if (!alreadyExists)
                    {
                        selectedFiles.Add(appFile);
                    }
                }
                // Example: with 5 listed items, checking the fifth makes the count 5 and quietly
                // checks the header box.
                if (selectedFiles.Count == totalItemsCount)
                {
                    ProgrammaticallyUpdateCheckStateOfHeaderCheckbox(true);
                }
            }
            else
            {
                // Removes by the same rule FindViewFromApp uses, package name plus name when one
                // is set, then unchecks the header box.
                selectedFiles.RemoveAll(t => t.PackageName == appControl.PackageName && (string.IsNullOrEmpty(appControl.Name) || t.Name == appControl.Name));
                ProgrammaticallyUpdateCheckStateOfHeaderCheckbox(false);
            }           
            UpdateBottomStatusBarText();
            UpdateRibbonButtonsVisibility();
        }

        private DesktopApp GetDesktopApp(IAppUniqueInfo appUniqueInfo)
        {
            if (appUniqueInfo != null)
            {
                // Looks the item up in the current listing, so it only finds items shown in this
                // view.
                return AppServiceBase.FindUniqueItem(folderApps, appUniqueInfo);
            }
            else
            {
                return null;
            }
        }

        public void OnFolderClicked(FolderedAppControl appControl)
        {
            StorageMediaType mediaType = NavigationStep.MediaType;
            string fileExplorerName = appControl.Label;
            // Entries carrying their own media type, such as drives or cloud roots at the top
            // level, switch storage, with the package name as the folder name.
            if (appControl is FileExplorerAppControl fileExplorerAppControl)
            {
                mediaType = fileExplorerAppControl.StorageMediaType;
                fileExplorerName = appControl.PackageName;
            }
            string breadCrumbPath = string.Empty;
            if (mediaType == StorageMediaType.FolderAppControl)
            {
                // Desktop folders build their path by joining the segments and adding the label.
                // Example: segments A and B with label C give "A/B/C"; with no segments the label
                // alone is used.
                breadCrumbPath = breadCrumbControl.Segments.Length == 0 ? appControl.Label : (breadCrumbControl.Segments.Aggregate((a, b) => a + "/" + b) + "/" + appControl.Label);
            }
            else
            {
                // Other media ask the service to turn the package name into a breadcrumb path.
                breadCrumbPath = this.MainActivity.FileExplorerService.GetBreadCrumbPathForSystemFolder(mediaType, appControl.PackageName);
            }
            string windowViewId = BaseUtilities.GetWindowViewId(appControl.PackageName, mediaType.ToString(), appControl.Label);
            // The navigation starts without being awaited, so the click returns at once.
            NavigateToNewLocationAsync(new(mediaType, windowViewId, breadCrumbPath, fileExplorerName), registerNavigation: true);
        }

        private void FileExplorerService_ConventionalFolderUpdatedAsync(object sender, StorageMediaTypeEventArgs e)
        {
            // Only views showing the affected media type reload, and they stay in the background.
            if (this.NavigationStep.MediaType == e.StorageMediaType)
            {
                RefreshCurrentViewAsync(bringToFocus: false);
            }
        }

        private void ClipboardService_OnClipboardDataChanged(object sender, EventArgs e)
        {
            // Paste and related buttons depend on the clipboard contents, so every change rechecks
            // them.
            UpdateRibbonButtonsVisibility();
        }

        private void LauncherSettings_FileExplorerGridViewColumnCountChanged(object sender, EventArgs e)
        {
            // The column count matters only in grid styles; other styles skip the reload.
            if (this.MainActivity.LauncherSettings.IsFolderViewStyleGridBased)
            {
                RefreshCurrentViewAsync(bringToFocus: false);
            }
        }

        private void LauncherSettings_HideShortcutSettingChanged(object sender, EventArgs e)
        {
            // The quick-access setting changes only the root list, so only a view at the root
            // resets the list and reloads.
            if (this.NavigationStep.MediaType == StorageMediaType.None)
            {
                this.MainActivity.FileExplorerService.ResetRootLevelFolderList();
                RefreshCurrentViewAsync(bringToFocus: false);
            }
        }

        private void OnThemeColorChanged(object sender, EventArgs e)
        {
            FindViewById<LinearLayout>(Resource.Id.files_horizontal_divider_2).SetBackgroundColor(ThemeUtilities.OutlineColor1);
            FindViewById<LinearLayout>(Resource.Id.files_horizontal_divider_1).SetBackgroundColor(ThemeUtilities.OutlineColor1);
            FindViewById<LinearLayout>(Resource.Id.files_horizontal_divider_3).SetBackgroundColor(ThemeUtilities.OutlineColor1);
            FindViewById<LinearLayout>(Resource.Id.files_horizontal_divider_4).SetBackgroundColor(ThemeUtilities.OutlineColor1);
            // Ribbon dividers follow the outline colour; they exist only after
            // InitializeRibbonButtons has run.
            dividersView?.ForEach(t => t.SetBackgroundColor(ThemeUtilities.OutlineColor1));
            this.ribbonContainer.SetBackgroundColor(ThemeUtilities.WindowColorGradient1);
            this.navigationStrip.SetBackgroundColor(ThemeUtilities.WindowColorGradient1);
            this.folderViewListHeader.SetBackgroundColor(ThemeUtilities.WindowColorGradient2);
        }

        async Task<bool> IWindow.TryToActOnBackbuttonPressAsync()
        {
            // Called by the shell when the system Back key is pressed. A null step counts as no
            // history, and false lets the shell handle the press itself.
            NavigationStep navigationStep = navigationManager.MoveBack();
            if (navigationStep != null)
            {
                await NavigateToNewLocationAsync(navigationStep, false);
                return true;
            }
            return false;
        }

        private void LauncherSettings_ShowFileExploreCheckBoxesSettingChanged(object sender, EventArgs e)
        {
            // Passing false still shows checkboxes when the setting is on, since InitializeAdapter
            // ORs it in.
            InitializeAdapter(null, false);
        }

        private void LauncherSettings_HideFilesFooterSettingChanged(object sender, EventArgs e)
        {
            bottomBarContainer.Visibility = this.MainActivity.LauncherSettings.HideFilesFooter ? ViewStates.Gone : ViewStates.Visible;
            // The bottom padding keeps the last rows clear of the footer. Example: footer shown
            // and drive list hidden gives ButtonSize padding; at the root or with the footer
            // hidden it is 0.
            int recyclerViewBottomPadding = expandableMemoryContainer.Visibility == ViewStates.Visible || this.MainActivity.LauncherSettings.HideFilesFooter ? 0 : this.MainActivity.DeviceConstants.ButtonSize;
            appsRecyclerView.SetPaddingRelative(0, 0, 0, recyclerViewBottomPadding);
            // The drive list also gets footer-height bottom padding, plus ControlMargin on both
            // sides.
            int memoryContainerPaddingBottom = this.MainActivity.LauncherSettings.HideFilesFooter ? 0 : this.MainActivity.DeviceConstants.ButtonSize;
            int controlMargin = this.MainActivity.DeviceConstants.ControlMargin;
            expandableMemoryContainer.SetPaddingRelative(controlMargin, 0, controlMargin, memoryContainerPaddingBottom);
        }

        private void LauncherSettings_HideFileListHeaderSettingChanged(object sender, EventArgs e)
        {
            // Runs during setup as well as on the settings event.
            folderViewListHeader.Visibility = this.MainActivity.LauncherSettings.HideFileListHeader ? ViewStates.Gone : ViewStates.Visible;
        }

        private void LauncherSettings_HideFileExplorerRibbonSettingChanged(object sender, EventArgs e)
        {
            // Hiding the whole container is enough to hide every button; the refresh that follows
            // does nothing while it is hidden.
            ribbonContainer.Visibility = this.MainActivity.LauncherSettings.HideFileExplorerRibbon ? ViewStates.Gone : ViewStates.Visible;
            UpdateRibbonButtonsVisibility();
        }

        /// <summary>
        /// Subscribe and unsubscribe lists must stay identical. The services outlive this view, and
        /// a leftover handler would keep it alive and run after disposal.
        /// </summary>
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                this.MainActivity.AppService.DesktopFoldersOrShortcutsDeleted += AppService_DesktopFoldersDeleted;
                this.MainActivity.AppService.AppsRemovedOrAddedAsync += AppService_AppsRemovedOrAddedAsync;
                this.MainActivity.NotificationDataList.NotificationDataChangedAsync += NotificationDataList_NotificationDataChangedAsync;
                this.MainActivity.AppService.DesktopAppsRemovedAsync += AppService_DesktopAppsRemovedAsync;
                this.MainActivity.AppService.DesktopAppChangedAsync += AppService_DesktopAppChangedAsync;
                this.MainActivity.AppService.DesktopAppsAddedAsync += AppService_DesktopAppAddedAsync;
                this.MainActivity.LauncherSettings.ThemeColorChanged += OnThemeColorChanged;
                this.MainActivity.LauncherSettings.TransparencyChanged += OnThemeColorChanged;
                this.MainActivity.LauncherClipboardService.OnClipboardDataChanged += ClipboardService_OnClipboardDataChanged;
                this.MainActivity.FileExplorerService.ConventionalFolderUpdated += FileExplorerService_ConventionalFolderUpdatedAsync;
                this.MainActivity.LauncherSettings.HideFileExplorerRibbonSettingChanged += LauncherSettings_HideFileExplorerRibbonSettingChanged;
                this.MainActivity.LauncherSettings.HideFileListHeaderSettingChanged += LauncherSettings_HideFileListHeaderSettingChanged;
                this.MainActivity.LauncherSettings.ShowFileExploreCheckBoxesSettingChanged += LauncherSettings_ShowFileExploreCheckBoxesSettingChanged;
                this.MainActivity.LauncherSettings.HideFilesFooterSettingChanged += LauncherSettings_HideFilesFooterSettingChanged;
                this.MainActivity.LauncherSettings.FileExplorerQuickAccessShortcutSettingChanged += LauncherSettings_HideShortcutSettingChanged;
                this.MainActivity.LauncherSettings.FileExplorerGridViewColumnCountChanged += LauncherSettings_FileExplorerGridViewColumnCountChanged;
            }
            else
            {
                this.MainActivity.AppService.DesktopFoldersOrShortcutsDeleted -= AppService_DesktopFoldersDeleted;
                this.MainActivity.AppService.AppsRemovedOrAddedAsync -= AppService_AppsRemovedOrAddedAsync;
                this.MainActivity.NotificationDataList.NotificationDataChangedAsync -= NotificationDataList_NotificationDataChangedAsync;
                this.MainActivity.AppService.DesktopAppsRemovedAsync -= AppService_DesktopAppsRemovedAsync;
                this.MainActivity.AppService.DesktopAppChangedAsync -= AppService_DesktopAppChangedAsync;
                this.MainActivity.AppService.DesktopAppsAddedAsync -= AppService_DesktopAppAddedAsync;
                this.MainActivity.LauncherSettings.ThemeColorChanged -= OnThemeColorChanged;
                this.MainActivity.LauncherSettings.TransparencyChanged -= OnThemeColorChanged;
                this.MainActivity.LauncherClipboardService.OnClipboardDataChanged -= ClipboardService_OnClipboardDataChanged;
                this.MainActivity.FileExplorerService.ConventionalFolderUpdated -= FileExplorerService_ConventionalFolderUpdatedAsync;
                this.MainActivity.LauncherSettings.HideFileExplorerRibbonSettingChanged -= LauncherSettings_HideFileExplorerRibbonSettingChanged;
                this.MainActivity.LauncherSettings.HideFileListHeaderSettingChanged -= LauncherSettings_HideFileListHeaderSettingChanged;
                this.MainActivity.LauncherSettings.ShowFileExploreCheckBoxesSettingChanged -= LauncherSettings_ShowFileExploreCheckBoxesSettingChanged;
                this.MainActivity.LauncherSettings.HideFilesFooterSettingChanged -= LauncherSettings_HideFilesFooterSettingChanged;
                this.MainActivity.LauncherSettings.FileExplorerQuickAccessShortcutSettingChanged -= LauncherSettings_HideShortcutSettingChanged;
                this.MainActivity.LauncherSettings.FileExplorerGridViewColumnCountChanged -= LauncherSettings_FileExplorerGridViewColumnCountChanged;
            }
        }

        /// <summary>
        /// This method is called when moving between windows by pressing the displayed windows icons or swiping on the desktop. This view can use this to get focus.
        /// </summary>
        void IWindow.OnMoveBackOrMinimizeShell()
        {
        }

        /// <summary>
        /// Called when the view holding this window is permanently closed.
        /// </summary>
        public void OnViewClosed()
        {
            // Closing disposes the view, which releases every resource it holds.
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose, which would unsubscribe and dispose child views
            // twice.
            if (isDisposed) return;
            if (disposing)
            {
                this.Shell = null;
                // Pending operations and loads are cancelled first, so their continuations find
                // isDisposed set and stop.
                cts?.Cancel();
                cts?.Dispose();
                loadCts?.Cancel();
                loadCts?.Dispose();
                // Unsubscribes from app-wide events before child views are disposed, so no event
                // reaches a half-torn-down view.
                RegisterOrUnRegisterEvents(register: false);
                if (this.breadCrumbControl != null)
                {
                    this.breadCrumbControl.BreadcrumbClickedAsync -= BreadCrumbControl_BreadcrumbClickedAsync;
                    breadCrumbControl.Dispose();
                }
                Click -= FolderRootLayout_Click;
                headerCheckBox.CheckedChange -= HeaderCheckBox_CheckedChange;
                headerCheckBox.Dispose();
                BaseUtilities.RemoveButtonHandlers(selectAllButton, OnSelectAllButtonClick);
                BaseUtilities.RemoveButtonHandlers(unselectAllButton, OnUnselectAllButtonClick);
                BaseUtilities.RemoveButtonHandlers(nameHeaderLayout, OnNameHeaderLayoutClick);
                BaseUtilities.RemoveButtonHandlers(sizeHeaderLayout, OnSizeHeaderLayoutClick);
                BaseUtilities.RemoveButtonHandlers(dateHeaderLayout, OnDateHeaderLayoutClick);
                // Handlers are detached before the buttons are disposed, so managed delegates no
                // longer point at this view.
                RemoveNavigationButtonsHandlers();
                RemoveRibbonButtonHandlers();
                RemoveDrivesClickHandlers();
                LinearLayout memoryContainer = FindViewById<LinearLayout>(Resource.Id.files_memory_control_container);
                if (memoryContainer != null)
                {
                    memoryContainer.DisposeAndRemoveChildren(true);
                }
                expandableMemoryContainer.Dispose();
                progressBar?.Dispose();
                gridLayoutManager?.Dispose();
                // The adapter is detached from the RecyclerView before both are disposed, so the
                // list never binds rows through a disposed adapter.
                appsRecyclerView.SetAdapter(null);
                folderedApplistAdapter?.Dispose();
                appsRecyclerView?.Dispose();
                selectAllButton?.Dispose();
                unselectAllButton?.Dispose();
                nameHeaderSortButton?.Dispose();
                dateHeaderSortButton?.Dispose();
                sizeHeaderSortButton?.Dispose();
                nameHeaderLayout?.Dispose();
                sizeHeaderLayout?.Dispose();
                dateHeaderLayout?.Dispose();
            }
            // Set even when disposing is false, so async continuations and event handlers that
            // check the flag stop either way.
            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
