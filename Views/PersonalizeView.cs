/*
 * A window that hosts the personalization screen, with a ribbon of page buttons on the left and
 * one settings page at a time on the right. InitializeWindowAsync finds the containers, builds the
 * ribbon, opens the page chosen by the input and subscribes to theme color changes. Every page
 * switch, whether from a ribbon tap or from new input, goes through OnRibbonButtonClick(int). That
 * method closes the previous page, moves the latched state between buttons, creates the matching
 * PersonalizeSettingsBase subclass and brings the window to the front. The Global button toggles
 * the left panel's width instead of opening a page. OnViewClosed unsubscribes, closes the current
 * page and disposes the window.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeView : LinearLayout, IWindow
    {
        private readonly static string TAG = "TalmeRexWinX_" + nameof(PersonalizeView);

        /// <summary>
        /// Holds the name and icon string resources for each ribbon id. An id missing here gets no
        /// button.
        /// </summary>
        private Dictionary<int, ButtonData> ribbonButtonsDataDictionary;

        private LinearLayout ribbonContainer;
        private LinearLayout hamburgerButtonContainer;
        private LinearLayout leftContainer;
        /// <summary>
        /// Holds the created ribbon button for each id. Page switching uses it to latch and unlatch
        /// buttons.
        /// </summary>
        private Dictionary<int, RibbonButtonControl> ribbonButtonViewDictionary;

        /// <summary>
        /// The settings page currently shown in the right container. It is null until the first
        /// page opens.
        /// </summary>
        private PersonalizeSettingsBase currentSettingsView;
        /// <summary>
        /// Remembers the last opened page, so input without a page id reopens that page.
        /// </summary>
        private int? selectedPageId;

        /// <summary>
        /// Starts false. The first toggle during ribbon setup flips it to true.
        /// </summary>
        private bool leftPanelShrunk;

        public MainActivityBase MainActivity { get; private set; }
        public IWindowView Shell { get; private set; }
        public string WindowViewId { get; private set; }

        public PersonalizeView(Context context) : base(context) 
        {
            DrawViews(context);
        }

        public PersonalizeView(Context context, IAttributeSet attrs) : base(context, attrs) 
        {
            DrawViews(context);
        }

        public PersonalizeView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) 
        {
            DrawViews(context);
        }

        protected PersonalizeView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private void DrawViews(Context context)
        {
            var layoutInflaterService = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflaterService.Inflate(Resource.Layout.PersonalizeView, this);

            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Android.Widget.Orientation.Horizontal;

            Focusable = false;
        }

        public async Task InitializeWindowAsync(IWindowView shell, string windowId, object input)
        {
            Log.Info(TAG, "Inside InitializeWindowAsync");

            WindowViewId = windowId;
            Shell = shell;

            // Context must be a MainActivity, otherwise the cast throws InvalidCastException. The
            // value is stored through the MainActivityBase-typed property.
            MainActivity = (MainActivity)Context;

            ribbonContainer = FindViewById<LinearLayout>(Resource.Id.ribbonContainer);
            hamburgerButtonContainer = FindViewById<LinearLayout>(Resource.Id.hamburgerButtonContainer);
            leftContainer = FindViewById<LinearLayout>(Resource.Id.leftContainer);

            // This call must come after MainActivity and the containers are set, because button
            // creation and panel sizing use them.
            InitializeRibbonButtons();

            // Page selection needs ribbonButtonViewDictionary, so it runs after the ribbon is
            // built.
            await UpdateWindowInputAsync(input);

            Click += PersonalizeView_Click;
            ribbonContainer.Click += PersonalizeView_Click;

            RegisterOrUnRegisterEvents(true);
            // Calling the handler directly applies the current outline color once, before any
            // change event arrives.
            OnThemeColorChanged(null, null);
        }

        public async Task UpdateWindowInputAsync(object input)
        {
            // Awaiting a zero delay completes immediately, so the rest of the method runs
            // synchronously for the caller.
            await Task.Delay(0);

            int? selectedPageId = null;
            if (input != null)
            {
                // The input must be a boxed int, otherwise the unboxing cast throws. A null input
                // leaves selectedPageId null, so the remembered page is used.
                selectedPageId = (int)input;
            }

            InitializeRightContainer(selectedPageId);
        }

        async Task<bool> IWindow.TryToActOnBackbuttonPressAsync()
        {
            await Task.Delay(0);
            // Returning false reports that this window did not handle the back press.
            return false;
        }

        private void InitializeRibbonButtons()
        {
            // This array alone sets the order of the ribbon buttons. Global comes first and is
            // placed in the hamburger container rather than the ribbon.
            var orderToBeShownInGui = new int[]
            {
                RibbonButtonIds.Global,
                RibbonButtonIds.Personalization, 
                RibbonButtonIds.Background,
                RibbonButtonIds.Desktop,
                RibbonButtonIds.Start_Panel,
                RibbonButtonIds.TaskBar,
                RibbonButtonIds.FoldableDevice,
                RibbonButtonIds.Search,
                RibbonButtonIds.Apps, 
                RibbonButtonIds.Windows, 
                RibbonButtonIds.File_Explorer,
                RibbonButtonIds.Pages,
                RibbonButtonIds.Colors,
                RibbonButtonIds.Gestures,
                RibbonButtonIds.Notifications,
                RibbonButtonIds.Keyboard,
                RibbonButtonIds.Launcher,
                RibbonButtonIds.Premium,
                RibbonButtonIds.Ultimate,
            };

            // The order of entries here does not affect display, because buttons are created by
            // walking orderToBeShownInGui.
            ribbonButtonsDataDictionary = new Dictionary<int, ButtonData>
            {
                { RibbonButtonIds.Global, new ButtonData { Id = RibbonButtonIds.Global, NameResource = Resource.String.ribbonNameGlobal, IconResource = Resource.String.ribbonIconGlobal } },
                { RibbonButtonIds.Premium, new ButtonData { Id = RibbonButtonIds.Premium, NameResource = Resource.String.ribbonNamePremium, IconResource = Resource.String.ribbonIconPremium } },
                { RibbonButtonIds.Ultimate, new ButtonData { Id = RibbonButtonIds.Ultimate, NameResource = Resource.String.ribbonNameUltimate, IconResource = Resource.String.ribbonIconUltimate } },
                { RibbonButtonIds.Notifications, new ButtonData { Id = RibbonButtonIds.Notifications, NameResource = Resource.String.ribbonNameNotifications, IconResource = Resource.String.ribbonIconNotifications } },
                { RibbonButtonIds.Personalization, new ButtonData { Id = RibbonButtonIds.Personalization, NameResource = Resource.String.ribbonNamePersonalization, IconResource = Resource.String.ribbonIconPersonalization } },
                { RibbonButtonIds.Background, new ButtonData { Id = RibbonButtonIds.Background, NameResource = Resource.String.ribbonNameBackground, IconResource = Resource.String.ribbonIconBackground } },
                { RibbonButtonIds.Colors, new ButtonData { Id = RibbonButtonIds.Colors, NameResource = Resource.String.ribbonNameColors, IconResource = Resource.String.ribbonIconColors } },
                { RibbonButtonIds.Start_Panel, new ButtonData { Id = RibbonButtonIds.Start_Panel, NameResource = Resource.String.ribbonNameStartPanel, IconResource = Resource.String.ribbonIconStartPanel } },
                { RibbonButtonIds.TaskBar, new ButtonData { Id = RibbonButtonIds.TaskBar, NameResource = Resource.String.ribbonNameTaskbar, IconResource = Resource.String.ribbonIconTaskbar } },
                { RibbonButtonIds.Search, new ButtonData { Id = RibbonButtonIds.Search, NameResource = Resource.String.ribbonNameSearch, IconResource = Resource.String.ribbonIconSearch } },
                { RibbonButtonIds.Apps, new ButtonData { Id = RibbonButtonIds.Apps, NameResource = Resource.String.ribbonNameApps, IconResource = Resource.String.ribbonIconApps } },
                { RibbonButtonIds.Windows, new ButtonData { Id = RibbonButtonIds.Windows, NameResource = Resource.String.ribbonNameWindows, IconResource = Resource.String.ribbonIconWindows } },
                { RibbonButtonIds.File_Explorer, new ButtonData { Id = RibbonButtonIds.File_Explorer, NameResource = Resource.String.ribbonNameFileExplorer, IconResource = Resource.String.ribbonIconFileExplorer } },
                { RibbonButtonIds.Gestures, new ButtonData { Id = RibbonButtonIds.Gestures, NameResource = Resource.String.ribbonNameGestures, IconResource = Resource.String.ribbonIconGestures } },
                { RibbonButtonIds.Launcher, new ButtonData { Id = RibbonButtonIds.Launcher, NameResource = Resource.String.ribbonNameLauncher, IconResource = Resource.String.ribbonIconLauncher } },
                { RibbonButtonIds.Desktop, new ButtonData { Id = RibbonButtonIds.Desktop, NameResource = Resource.String.ribbonNameDesktop, IconResource = Resource.String.ribbonIconDesktop } },
                { RibbonButtonIds.Keyboard, new ButtonData { Id = RibbonButtonIds.Keyboard, NameResource = Resource.String.ribbonNameKeyboard, IconResource = Resource.String.ribbonIconKeyboard } },
                { RibbonButtonIds.Pages, new ButtonData { Id = RibbonButtonIds.Pages, NameResource = Resource.String.ribbonNamePages, IconResource = Resource.String.ribbonIconPages } },
                { RibbonButtonIds.FoldableDevice, new ButtonData { Id = RibbonButtonIds.FoldableDevice, NameResource = Resource.String.ribbonNameFoldableDevice, IconResource = Resource.String.ribbonIconFoldableDevice } },
            };

            // On devices that are not folding devices, the foldable entry is removed, so the loop
            // below skips that id and no button is created for it.
            if (!MainActivity.LauncherAgnosticSettings.IsFoldingDevice)
            {
                ribbonButtonsDataDictionary.Remove(RibbonButtonIds.FoldableDevice);
            }

            ribbonButtonViewDictionary = new();

            foreach (var buttonId in orderToBeShownInGui)
            {
                if (!ribbonButtonsDataDictionary.ContainsKey(buttonId)) continue;

                var buttonData = ribbonButtonsDataDictionary[buttonId];

                // Each button carries its ribbon id in TagId. The click handler reads it back to
                // know which page to open.
                var button = new RibbonHorizontalButtonControl(MainActivity)
                {
                    ButtonIcon = MainActivity.GetString(buttonData.IconResource),
                    ButtonText = MainActivity.GetString(buttonData.NameResource),
                    TagId = buttonData.Id,
                };
                // Only top and bottom padding are set, using the device's tiny margin; start and
                // end padding are zero.
                var padding = MainActivity.DeviceConstants.TinyMargin;
                button.SetPaddingRelative(0, padding, 0, padding);

                if(buttonId == RibbonButtonIds.Global)
                {
                    hamburgerButtonContainer.AddView(button);
                }
                else
                {
                    ribbonContainer.AddView(button);
                }
                
                ribbonButtonViewDictionary.Add(buttonId, button);
                // These handlers are removed again in DisposeButtonListeners when the window is
                // disposed.
                BaseUtilities.ConfigureAsyncButtonHandlers(button, OnRibbonButtonClick);
            }

            // The first toggle flips leftPanelShrunk from false to true, so the panel starts at
            // ButtonSize width.
            ExpandOrContractLeftPanel();
        }

        /// <summary>
        /// Chooses a page from three sources in order: the given id, then the remembered id, then
        /// Personalization. For example, the first call with null opens Personalization; a later
        /// call with a page id opens that page; a call after that with null reopens whichever page
        /// was opened last.
        /// </summary>
        private void InitializeRightContainer(int? selectedPageId)
        {
            if (selectedPageId.HasValue)
            {
                this.selectedPageId = selectedPageId;
            }

            if (!this.selectedPageId.HasValue)
            {
                this.selectedPageId = RibbonButtonIds.Personalization;
            }

            // The page is rebuilt even if it is already shown, because OnRibbonButtonClick always
            // closes and recreates the view.
            OnRibbonButtonClick(this.selectedPageId.Value);
        }

        private void OnThemeColorChanged(object sender, EventArgs e)
        {
            var outerFrame = FindViewById<LinearLayout>(Resource.Id.outerFrame);
            outerFrame.SetBackgroundColor(ThemeUtilities.OutlineColor1);
        }

        /// <summary>
        /// Event-handler entry point for ribbon taps. It awaits the press effect, then dispatches
        /// on the button's TagId.
        /// </summary>
        private async void OnRibbonButtonClick(object sender, EventArgs e)
        {
            var button = (RibbonHorizontalButtonControl)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            OnRibbonButtonClick(button.TagId);
        }

        /// <summary>
        /// The page switch runs in a fixed order: clear the right container, unlatch and close the
        /// previous page, latch the new button, create and initialize the new page, then bring the
        /// window to the front.
        /// </summary>
        private void OnRibbonButtonClick(int buttonId)
        {
            try
            {
                // Global is a panel toggle, not a page, so it returns without changing
                // selectedPageId or the current page.
                if(buttonId == RibbonButtonIds.Global)
                {
                    ExpandOrContractLeftPanel();
                    return;
                }

                var previousView = currentSettingsView;

                // The indexer throws KeyNotFoundException for an id without a button, such as the
                // foldable id on a non-folding device. The catch block below handles it.
                var ribbonButtonControl = ribbonButtonViewDictionary[buttonId];
                if (ribbonButtonControl is null) return;

                var rightContainer = FindViewById<LinearLayout>(Resource.Id.rightContainer);
                // The container is emptied before the previous page is closed, so the closed view
                // is already detached from the layout.
                rightContainer?.RemoveAllViews();

                if (previousView is not null)
                {
                    // The previous page's AssociatedRibbonButtonId finds the button to unlatch, so
                    // the button and the page stay paired.
                    var previousButtonControl = ribbonButtonViewDictionary[previousView.AssociatedRibbonButtonId];
                    previousButtonControl.Latched = false;

                    // Lets the previous page release its resources. PersonalizeUltimateSettings,
                    // for instance, disposes itself here.
                    previousView.OnViewClosed();
                }

                ribbonButtonControl.Latched = true;

                PersonalizeSettingsBase newView = null;
                // An id without a case leaves newView null, so nothing is added to the right
                // container.
                switch (buttonId)
                {
                    case RibbonButtonIds.Premium:
                        newView = new PersonalizePremiumSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Ultimate:
                        newView = new PersonalizeUltimateSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Notifications:
                        newView = new PersonalizeIconsSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Personalization:
                        newView = new PersonalizeThemeSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Background:
                        newView = new PersonalizeBackgroundSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Desktop:
                        newView = new PersonalizeDesktopSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Start_Panel:
                        newView = new PersonalizeStartPanelSettings(MainActivity);
                        break;
                    case RibbonButtonIds.TaskBar:
                        newView = new PersonalizeTaskbarSettings(MainActivity);
                        break;
                    case RibbonButtonIds.FoldableDevice:
                        newView = new PersonalizeFoldDeviceSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Search:
                        newView = new PersonalizeSearchSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Apps:
                        newView = new PersonalizeAppsSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Windows:
                        newView = new PersonalizeWindowsSettings(MainActivity);
                        break;
                    case RibbonButtonIds.File_Explorer:
                        newView = new PersonalizeFileExplorerSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Keyboard:
                        newView = new PersonalizeKeyboardSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Gestures:
                        newView = new PersonalizeGesturesSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Launcher:
                        newView = new PersonalizeLauncherSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Pages:
                        newView = new PersonalizeTimeSettings(MainActivity);
                        break;
                    case RibbonButtonIds.Colors:
                        newView = new PersonalizeNotificationsSettings(MainActivity);
                        break;           
                }

                // Stored for later input that has no page id; see InitializeRightContainer.
                selectedPageId = buttonId;

                if (newView is not null)
                {
                    // The new page is initialized with its ribbon id before it is added to the
                    // container and recorded as current.
                    newView.Initialize(buttonId);

                    rightContainer.AddView(newView);
                    currentSettingsView = newView;
                }

                MainActivity.WindowsManagerBase.BringWindowToFront(Shell);
            }
            catch (Exception ex)
            {
                // Any exception during the switch is reported through SendEmailForBenignException,
                // with the button id in the context text, instead of propagating to the caller.
                BaseUtilities.SendEmailForBenignException(MainActivity, ex, $"PersonalizeView.OnRibbonButtonClick, buttonId={buttonId}");
            }
        }

        /// <summary>
        /// Toggles the left panel between a fixed width of DeviceConstants.ButtonSize when shrunk
        /// and WrapContent when expanded. The layout parameters are assigned back so the container
        /// picks up the new width.
        /// </summary>
        private void ExpandOrContractLeftPanel()
        {
            leftPanelShrunk = !leftPanelShrunk;

            var layoutParameters = leftContainer.LayoutParameters;
            var width = MainActivity.DeviceConstants.ButtonSize;
            layoutParameters.Width = leftPanelShrunk ? width : ViewGroup.LayoutParams.WrapContent;

            leftContainer.LayoutParameters = layoutParameters;
        }

        /// <summary>
        /// Taps on the window or on the ribbon background pass null and false to
        /// UpdateDynamicViewsVisibility, discard its out value, and bring this window to the front.
        /// </summary>
        private void PersonalizeView_Click(object sender, EventArgs e)
        {
            BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, null, out _, false);

            MainActivity.WindowsManagerBase.BringWindowToFront(Shell);
        }

        /// <summary>
        /// Subscribing and unsubscribing share one method so both act on the same LauncherSettings
        /// event.
        /// </summary>
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                MainActivity.LauncherSettings.ThemeColorChanged += OnThemeColorChanged;
            }
            else
            {
                MainActivity.LauncherSettings.ThemeColorChanged -= OnThemeColorChanged;
            }
        }

        /// <summary>
        /// The window takes no action when its shell is moved back or minimized.
        /// </summary>
        void IWindow.OnMoveBackOrMinimizeShell()
        {
        }

        /// <summary>
        /// Unsubscribing comes first, while MainActivity is still set, because Dispose clears
        /// MainActivity. The current page is closed before this window is disposed.
        /// </summary>
        public void OnViewClosed()
        {
            RegisterOrUnRegisterEvents(false);

            if (currentSettingsView is not null)
            {
                currentSettingsView.OnViewClosed();
            }

            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                DisposeButtonListeners();
                // After this, any handler that uses MainActivity would fail, which is why the
                // button and click handlers are detached in this same block.
                MainActivity = null;

                Click -= PersonalizeView_Click;
                ribbonContainer.Click -= PersonalizeView_Click;

                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes the handlers added by ConfigureAsyncButtonHandlers from each ribbon button,
        /// including Global, and disposes the button.
        /// </summary>
        private void DisposeButtonListeners()
        {
            foreach (var button in ribbonButtonViewDictionary.Values)
            {
                BaseUtilities.RemoveButtonHandlers(button, OnRibbonButtonClick);
                button.Dispose();
            }
        }
    }
}
