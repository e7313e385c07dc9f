/*
 * Builds and drives a launcher taskbar that holds a start button, a tray of pinned and recent app
 * controls, one peg per open window, and status buttons for the clock, battery, volume, network
 * and notifications. Initialize finds the child views and tags each tray button with the id of the
 * dynamic view it opens. It then applies every setting once and subscribes to app, window manager,
 * keyboard, notification and settings events, which update the tray in place. Two WeakHandler
 * timers share the isDisposed flag: one refreshes the clock and status icons and reposts itself,
 * and the other hides the taskbar after a delay when auto-hide is on. Subclasses supply position,
 * thickness, alignment and gesture behaviour, and Dispose removes what Initialize subscribed.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Abstract base for the taskbar layouts. Subclasses implement the abstract members for
    /// layout-specific work: taskbar position, thickness, rounded-corner spacing, Win11 tray
    /// alignment, the hide-taskbar setting, gesture toggles, device lock, and a validity check that
    /// gates shortcuts and most gestures.
    /// </summary>
    public abstract class WindowsTaskBarLayoutBase : LinearLayout, ITaskbar
    {
        /// <summary>
        /// Static so the static click handlers and icon helpers further down can log under the same
        /// tag as the instance methods.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + typeof(WindowsTaskBarLayoutBase).Name;

        /// <summary>
        /// Drives the periodic live refresh. Initialize creates it with a closure that calls
        /// RefreshTaskBarLiveViews, and Dispose disposes it and sets it to null.
        /// </summary>
        private WeakHandler handler;
        private LinearLayout appsTray;
        /// <summary>
        /// Time of the last unpaired home press. It starts at the default DateTime.MinValue and
        /// returns to it after a double press, so a fresh press can never pair with an old one.
        /// </summary>
        private DateTime homePageClickTime;
        /// <summary>
        /// Fires HideTaskBarCallback once after the auto-hide delay. Only
        /// StartHideTaskBarCallbackTimer posts to it.
        /// </summary>
        private WeakHandler taskbarHideHandler;
        /// <summary>
        /// True while a hide countdown is queued on taskbarHideHandler.
        /// StartHideTaskBarCallbackTimer sets it and HideTaskBarCallback clears it.
        /// </summary>
        private bool startingTheHideTaskbarCallback;
        private LinearLayout batteryButton;
        private CustomFontTextView volumeButton;
        private CustomFontTextView wifiButton;
        private CustomFontTextView bluetoothButton;
        private CustomFontTextView cellSignalButton;
        protected CustomFontTextView quickActionOptionsButton;
        private CustomFontTextView cortanaButton;
        private LinearLayout windowPegsTrayContainer;
        protected CustomFontTextView windowsFontIconButton;
        private CustomFontTextView contactsButton;
        protected CustomFontTextView showHiddenTrayButtons;
        protected ImageView windowsIconButton;
        private TextView timeButton;
        /// <summary>
        /// Set at the start of Dispose. The timer closures, the notification handler, the home
        /// press and the refresh all check it, so callbacks that arrive during or after teardown
        /// return early.
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Chooses between the launcher's own widget dialog and the Android default picker in
        /// SelectWidget. It is readonly and initialised to true, so SelectWidget takes the custom
        /// dialog branch.
        /// </summary>
        private readonly bool UseCustomWidgetPickerDialog = true;
        /// <summary>
        /// Maps each peg in the window tray to the window it stands for. It is keyed by peg so tray
        /// actions resolve in one lookup, while window manager events need the reverse scan in
        /// FindWindowPegControl.
        /// </summary>
        private Dictionary<WindowPegControl, IWindowView> pegToWindowDictionary;
        /// <summary>
        /// The peg currently highlighted as active, or null. Only SetActiveWindowPeg assigns it.
        /// </summary>
        private WindowPegControl activePegView;
        /// <summary>
        /// Initialize calls the position, thickness and rounded-corner handlers once with null
        /// sender and args, and WinXSettingsChanged calls the Win11 alignment handler the same way,
        /// so implementations must cope with null arguments.
        /// </summary>
        protected abstract void LauncherSettings_CurrentTaskbarPositionChanged(object sender, EventArgs e);
        protected abstract void LauncherSettings_TaskbarThicknessChanged(object sender, EventArgs e);
        protected abstract void LauncherSettings_LeaveSpaceForRoundedCornersSettingChanged(object sender, EventArgs e);
        protected abstract void LauncherSettings_AlignWin11AppTrayToStartSettingChanged(object sender, EventArgs e);
        /// <summary>
        /// Checked before every keyboard shortcut and before the gestures that open panels. A false
        /// result makes the input do nothing.
        /// </summary>
        protected abstract bool ValidityCheckForTaskbarPassed();
        /// <summary>
        /// AddLauncherSettingsListeners calls this once with null arguments before subscribing it,
        /// so it must apply the current setting without reading its arguments.
        /// </summary>
        protected abstract void OnHideTaskBarSettingChanged(object sender, EventArgs e);
        /// <summary>
        /// Called from the swipe handler with true for the left and right toggle and false for the
        /// top and bottom toggle.
        /// </summary>
        protected abstract void ToogleTaskbarPositionViaGesture(bool vertical);
        protected abstract void ToogleTaskbarVisibilityViaGesture();
        protected abstract void LockDeviceViaGesture();
        /// <summary>
        /// Called with auto-hide on to reveal the taskbar for a while: from home presses, from the
        /// panel-opening gestures, and when a dynamic view becomes visible.
        /// </summary>
        protected abstract void ShowTaskbarTemporarily();
        /// <summary>
        /// Host activity, set by Initialize and cleared at the end of Dispose. Most members
        /// dereference it without a null check, so they rely on running between those two calls.
        /// </summary>
        protected MainActivityBase MainActivity { get; set; }

        /// <summary>
        /// The setter reads MainActivity.LauncherSettings and the activity's animations, so
        /// changing visibility relies on Initialize having run. HideTaskBarCallback and the
        /// subclasses go through this override, so every hide or show plays the edge animation.
        /// </summary>
        public override ViewStates Visibility
        {
            get
            {
                return base.Visibility;
            }

            set
            {
                // The slide animation only runs on a real change of state, so setting the same
                // visibility twice does not replay it.
                if (base.Visibility != value)
                {
                    // The new state is applied before the animation starts, so the animation plays
                    // on a view that already has its target visibility.
                    base.Visibility = value;

                    Animation animation;
                    // The collapse or slide direction follows the taskbar position, so it moves
                    // toward its own screen edge. Any position other than Bottom uses the top
                    // animations.
                    if (value == ViewStates.Gone)
                    {
                        if (MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.Bottom)
                        {
                            animation = MainActivity.CollapseToBottomAnimation;
                        }
                        else
                        {
                            animation = MainActivity.CollapseToTopAnimation;
                        }
                    }
                    else
                    {
                        if (MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.Bottom)
                        {
                            animation = MainActivity.SlideUpBottomAnimation;
                        }
                        else
                        {
                            animation = MainActivity.SlideDownTopAnimation;
                        }
                    }

                    // MainActivity may not have created the animations yet; in that case the
                    // visibility changes without any animation.
                    if(animation != null)
                    {
                        StartAnimation(animation);
                    }
                }
            }
        }

        /// <summary>
        /// Set from the layout in Initialize and null until then.
        /// </summary>
        public LinearLayout LeftsideContainer { get; set; }

        /// <summary>
        /// The constructors only pass their arguments through to LinearLayout and do no view
        /// lookup, so Initialize must be called after the layout has been inflated.
        /// </summary>
        public WindowsTaskBarLayoutBase(Context context) : base(context)
        {

        }
        public WindowsTaskBarLayoutBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }
        public WindowsTaskBarLayoutBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }
        /// <summary>
        /// Used by the Android runtime to wrap an existing Java peer. Like the other constructors,
        /// it does no setup of its own.
        /// </summary>
        protected WindowsTaskBarLayoutBase(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        /// <summary>
        /// Wires the taskbar to the host activity, and the order of its steps matters. Views are
        /// found before any handler touches them, each setting handler runs once before it is
        /// subscribed, window manager events come after the other events, and the hide timer starts
        /// near the end. Each call adds every event handler again, so it is meant to run once per
        /// instance.
        /// </summary>
        public void Initialize(MainActivityBase mainActivity)
        {
            Log.Info(TAG, "Inside Initialize");

            // Assigned first because PublishTimeInTimeTray and every settings or service access
            // below go through it.
            MainActivity = mainActivity;

            timeButton = FindViewById<TextView>(Resource.Id.TimeButton);
            // The clock is filled right away, so it does not stay blank until the first refresh
            // tick 500 ms later.
            PublishTimeInTimeTray();

            // Created before any window manager subscription, so the window event handlers always
            // find the map.
            pegToWindowDictionary = new Dictionary<WindowPegControl, IWindowView>();

            windowPegsTrayContainer = FindViewById<LinearLayout>(Resource.Id.WindowPegsTrayContainer);
            windowsFontIconButton = FindViewById<CustomFontTextView>(Resource.Id.WindowsFontIconButton);
            windowsIconButton = FindViewById<ImageView>(Resource.Id.WindowsIconButton);
            cortanaButton = FindViewById<CustomFontTextView>(Resource.Id.CortanaButton);

            // This is called directly once so the start button matches the current icon setting
            // before the change event is wired up further down.
            LauncherSettings_WindowsStartButtonIconChanged(null, null);

            batteryButton = FindViewById<LinearLayout>(Resource.Id.BatteryButton);
            bluetoothButton = FindViewById<CustomFontTextView>(Resource.Id.BluetoothButton);
            cellSignalButton = FindViewById<CustomFontTextView>(Resource.Id.CellSignalButton);
            volumeButton = FindViewById<CustomFontTextView>(Resource.Id.VolumeButton);
            contactsButton = FindViewById<CustomFontTextView>(Resource.Id.ContactsButton);
            wifiButton = FindViewById<CustomFontTextView>(Resource.Id.WifiButton);
            showHiddenTrayButtons = FindViewById<CustomFontTextView>(Resource.Id.ShowHiddenTrayButtons);
            quickActionOptionsButton = FindViewById<CustomFontTextView>(Resource.Id.QuickActionOptionsButton);

            LeftsideContainer = FindViewById<LinearLayout>(Resource.Id.LeftsideContainer);

            appsTray = FindViewById<LinearLayout>(Resource.Id.AppsTray);

            // Both start button variants share one handler, so whichever one is visible opens the
            // start menu.
            BaseUtilities.ConfigureAsyncButtonHandlers(windowsFontIconButton, OnWindowsButtonClickAsync);
            BaseUtilities.ConfigureAsyncButtonHandlers(windowsIconButton, OnWindowsButtonClickAsync);

            // Each tray button's Tag holds the resource id of the dynamic view it opens. The
            // shared static OnButtonClickAsync casts the Tag back to int, so every view wired to
            // that handler needs one.
            cortanaButton.Tag = Resource.Id.SearchDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(cortanaButton, OnButtonClickAsync);

            batteryButton.Tag = Resource.Id.PowerDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(batteryButton, OnButtonClickAsync);

            // The Bluetooth button opens the system Bluetooth settings instead of a dynamic view,
            // so it has its own handler and no Tag.
            BaseUtilities.ConfigureAsyncButtonHandlers(bluetoothButton, OnBluetoothButtonClick);

            cellSignalButton.Tag = Resource.Id.CellSignalDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(cellSignalButton, OnButtonClickAsync);

            volumeButton.Tag = Resource.Id.VolumeDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(volumeButton, OnButtonClickAsync);

            contactsButton.Tag = Resource.Id.PeopleDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(contactsButton, OnButtonClickAsync);

            wifiButton.Tag = Resource.Id.WifiDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(wifiButton, OnButtonClickAsync);

            timeButton.Tag = Resource.Id.CalendarDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(timeButton, OnButtonClickAsync);

            showHiddenTrayButtons.Tag = Resource.Id.CollapsedSystemTrayDialog;
            BaseUtilities.ConfigureAsyncButtonHandlers(showHiddenTrayButtons, OnButtonClickAsync);

            quickActionOptionsButton.Tag = Resource.Id.NotificationOverlayMenu;
            BaseUtilities.ConfigureAsyncButtonHandlers(quickActionOptionsButton, OnButtonClickAsync);

            // All Apps
            var apps = MainActivity.AppService.GetAllInstalledApps();

            // Initialize TimeViewLayout
            MainActivity.FindViewById<TimeViewLayout>(Resource.Id.CalendarDialog).InitializePublic();

            // This is the periodic refresh of clock and tray icons. Exceptions are swallowed so
            // one failed refresh cannot crash the UI thread. RefreshTaskBarLiveViews reposts this
            // same handler, which keeps the loop running.
            Action action = () =>
            {
                try
                {
                    // Checked inside the callback so that a tick which runs once teardown has
                    // begun does no work.
                    if (isDisposed)
                    {
                        return;
                    }
                    RefreshTaskBarLiveViews();
                }
                catch
                { 

                }
            };

            // The handler.PostDelayed calls below and in RefreshTaskBarLiveViews schedule this
            // closure.
            handler = new WeakHandler(action);

            // Builds the tray once now. The app service events subscribed next rebuild it or add
            // to it on each change.
            InitializePinnedAppsView();
            // Pinning adds controls one at a time without a rebuild, while every other app event
            // clears and rebuilds the whole tray.
            MainActivity.AppService.AppsPinned += AppService_AppsPinned;
            // Both of these events come from a background thread and share a handler that moves
            // the rebuild onto the UI thread.
            MainActivity.AppService.AppUnhiddenOnBackgroundThread += AppService_HiddenAppsStatusChanged;
            MainActivity.AppService.AppUninstalledBackgroundThread += AppService_HiddenAppsStatusChanged;
            MainActivity.AppService.PinnedAppsChanged += AppService_PinnedAppsChanged;
            MainActivity.AppService.AppsRemovedOrAddedAsync += AppService_AppsRemovedOrAddedAsync;

            // The recent-apps subscription follows the setting.
            // LauncherSettings_ShowRecentAppsOnTaskbarSettingChanged adds or removes it later.
            if (MainActivity.LauncherSettings.ShowRecentAppsOnTaskbar)
            {
                MainActivity.AppService.RecentlyUsedAppsChanged += AppService_PinnedAppsChanged;
            }

            MainActivity.LauncherSettings.ShowRecentAppsOnTaskbarSettingChanged += LauncherSettings_ShowRecentAppsOnTaskbarSettingChanged;

            // Subscribed here, but the handler is first applied only at the end of Initialize,
            // after the window manager events are wired.
            MainActivity.LauncherSettings.CurrentTaskbarPositionChanged += LauncherSettings_CurrentTaskbarPositionChanged;

            // The first refresh runs 500 ms after setup. Later runs are scheduled by
            // RefreshTaskBarLiveViews itself.
            handler.PostDelayed(500);
            // Applies the background colour, the start glyph and the Win11 tray alignment for the
            // current settings before any of their change events are subscribed.
            WinXSettingsChanged();

            // Registers the keyboard shortcuts. Dispose passes false to the same method to remove
            // them.
            AddKeyboardEventsListeners(true);
            AddLauncherSettingsListeners();
            // Ringer changes update the volume icon at once instead of waiting for the next
            // refresh tick.
            MainActivity.LauncherAudioService.RingerChanged += AudioService_RingerChanged;

            // Closure for the auto-hide timer. It has the same disposal guard as the refresh
            // closure.
            Action action2 = () =>
            {
                if (isDisposed)
                {
                    return;
                }
                HideTaskBarCallback();
            };

            taskbarHideHandler = new WeakHandler(action2);

            // Add Events to listen for
            BaseUtilities.DynamicViewVisibilityChanged += Utilities_DynamicViewVisibilityChanged;
            // A change in call state refreshes the cell icon at once instead of waiting for the
            // timer.
            MainActivity.TelephoneService.OnPhoneCallStateChanged += TelephoneService_OnPhoneCallStateChanged;
            // Refreshes the recycle bin entry's icon in the pinned tray whenever its fill state
            // changes.
            MainActivity.RecycleBinMappingData.RecycleBinFillStateChanged += RecycleBinMappingData_RecycleBinFillStateChanged;
            // This async handler updates the quick action glyph and the per-app badge counts.
            MainActivity.NotificationDataList.NotificationDataChangedAsync += NotificationDataList_NotificationDataChangedAsync;
            // Reading notifications switches the quick action glyph straight to its no-unread
            // form.
            MainActivity.NotificationDataList.NotificationsRead += NotificationDataList_NotificationRead;

            // Each setting handler is run once with null arguments to apply the current value,
            // then subscribed for later changes. Handlers called this way must accept null sender
            // and args.
            LauncherSettings_TaskbarThicknessChanged(null, null);
            MainActivity.LauncherSettings.TaskbarThicknessChanged += LauncherSettings_TaskbarThicknessChanged;

            LauncherSettings_LeaveSpaceForRoundedCornersSettingChanged(null, null);
            MainActivity.LauncherSettings.LeaveSpaceForRoundedCornersSettingChanged += LauncherSettings_LeaveSpaceForRoundedCornersSettingChanged;

            // Style and taskbar transparency changes share WinXSettingsChanged. Its optional
            // parameters let Initialize also call it with no arguments.
            MainActivity.LauncherSettings.LauncherStyleChanged += WinXSettingsChanged;
            MainActivity.LauncherSettings.TaskbarTransparencyChanged += WinXSettingsChanged;
            // The start icon handler already ran once near the top of Initialize, so here it is
            // only subscribed.
            MainActivity.LauncherSettings.WindowsStartButtonIconChanged += LauncherSettings_WindowsStartButtonIconChanged;

            // Not run directly here, because WinXSettingsChanged above already calls it once with
            // null arguments.
            MainActivity.LauncherSettings.AlignWin11AppTrayToStartSettingChanged += LauncherSettings_AlignWin11AppTrayToStartSettingChanged;

            // Needs to happen after all Events added in this method
            MainActivity.WindowsManagerBase.WindowViewAdded += WindowsManagerBase_WindowViewAdded;
            MainActivity.WindowsManagerBase.WindowViewRemoved += WindowsManagerBase_WindowViewRemoved;
            MainActivity.WindowsManagerBase.WindowViewMadeActive += WindowsManagerBase_WindowViewMadeActive;
            MainActivity.WindowsManagerBase.WindowViewMadeInactive += WindowsManagerBase_WindowViewMadeInactive;
            MainActivity.WindowsManagerBase.WindowViewIconUpdated += WindowsManagerBase_WindowViewIconUpdated;

            // The position handler is applied only after all window manager events are wired,
            // following the ordering note above.
            LauncherSettings_CurrentTaskbarPositionChanged(null, null);

            // Always call in the end to avoid initial blips
            StartHideTaskBarCallbackTimer();

            // This runs once at startup so the quick action icon and badges reflect notifications
            // that already exist. Null args mean no per-package badge update.
            NotificationDataList_NotificationDataChangedAsync(null, null);
        }

        /// <summary>
        /// Reverse lookup from a window to its peg, used by every window manager event handler. A
        /// null window returns null without scanning.
        /// </summary>
        private WindowPegControl FindWindowPegControl(IWindowView windowView)
        {
            if (windowView == null)
                return null;

            // This is a linear scan by value, so it costs O(n) in open windows. It returns null
            // when no peg maps to the window.
            return pegToWindowDictionary.Where(p => p.Value == windowView).Select(p => p.Key).FirstOrDefault();
        }

        /// <summary>
        /// Passes the window's new icon font and name to its peg. The null-conditional call ignores
        /// events for windows that have no peg.
        /// </summary>
        private void WindowsManagerBase_WindowViewIconUpdated(object sender, WindowViewMetadataEventArgs e)
        {
            WindowPegControl peg = FindWindowPegControl(e.WindowView);
            peg?.UpdateIcon(e.IconFont, e.Name);
        }

        /// <summary>
        /// Moves the active highlight to the peg of the window that became active.
        /// </summary>
        private void WindowsManagerBase_WindowViewMadeActive(object sender, WindowViewEventArgs e)
        {
            WindowPegControl peg = FindWindowPegControl(e.WindowView);
            // A null peg (window unknown to the taskbar) clears the active highlight.
            SetActiveWindowPeg(peg);
        }

        private void WindowsManagerBase_WindowViewMadeInactive(object sender, WindowViewEventArgs e)
        {
            WindowPegControl peg = FindWindowPegControl(e.WindowView);
            if (peg != null)
            {
                // Only the active peg is cleared. An inactive event for some other window leaves
                // the current highlight alone.
                if (activePegView == peg)
                {
                    SetActiveWindowPeg(null);
                }
            }
        }

        /// <summary>
        /// Tears down the peg of a window that the window manager removed. Windows that have no peg
        /// are ignored.
        /// </summary>
        private void WindowsManagerBase_WindowViewRemoved(object sender, WindowViewEventArgs e)
        {
            WindowPegControl peg = FindWindowPegControl(e.WindowView);
            if (peg != null)
            {
                // The mapping and the child view are removed before the active state is cleared
                // and the peg is disposed, so no lookup can return a disposed peg.
                pegToWindowDictionary.Remove(peg);
                windowPegsTrayContainer.RemoveView(peg);
                if (activePegView == peg)
                {
                    SetActiveWindowPeg(null);
                }
                peg.Dispose();
            }
        }

        /// <summary>
        /// Creates a new peg for each added window and passes this taskbar to it. The public
        /// methods further down that take a WindowPegControl resolve that peg back to its window
        /// through the same map.
        /// </summary>
        private void WindowsManagerBase_WindowViewAdded(object sender, WindowViewEventArgs e)
        {
            IWindowView windowView = e.WindowView;
            WindowPegControl peg = new WindowPegControl(MainActivity);
            // The peg receives the window's icon and name as they are at this moment. Later
            // changes arrive through WindowViewIconUpdated.
            peg.Initialize(this, windowView.Icon, windowView.Name);

            // Dictionary.Add throws if the same peg is added twice. A new peg is created per
            // event, so each added window gets its own tab.
            pegToWindowDictionary.Add(peg, windowView);
            // Appended at the end of the peg tray, so pegs appear in the order their windows were
            // added.
            windowPegsTrayContainer.AddView(peg);
        }

        private void LauncherSettings_WindowsStartButtonIconChanged(object sender, EventArgs e)
        {
            // A custom bitmap replaces the font glyph button. The two start buttons are always
            // shown one at a time.
            if (MainActivity.LauncherSettings.WindowsStartButtonIcon != null)
            {
                windowsFontIconButton.Visibility = ViewStates.Gone;

                windowsIconButton.Visibility = ViewStates.Visible;
                // The bitmap is set on every change, so a new custom icon replaces the previous
                // one even when the button is already visible.
                windowsIconButton.SetImageBitmap(MainActivity.LauncherSettings.WindowsStartButtonIcon);
            }
            else
            {
                windowsFontIconButton.Visibility = ViewStates.Visible;
                windowsIconButton.Visibility = ViewStates.Gone;
            }
        }


        /// <summary>
        /// Adds controls for newly pinned apps without a rebuild. InflateNewPinnedApp skips apps
        /// that already have a control and, because of the true argument, refreshes the recycle bin
        /// icon after each addition.
        /// </summary>
        private void AppService_AppsPinned(object sender, AppListEventArgs e)
        {
            e.Apps.ForEach(t => InflateNewPinnedApp(t, true));
        }
        
        /// <summary>
        /// Can be raised from any thread, so every change to a view inside it is posted to the UI
        /// thread. Each posted step catches and logs its own errors, so a failed badge update does
        /// not undo the glyph update.
        /// </summary>
        private async Task NotificationDataList_NotificationDataChangedAsync(object sender, AppPackageListEventArgs e)
        {
            // Returns early after Dispose, when MainActivity has been cleared.
            if (isDisposed)
            {
                return;
            }

            // Task.Delay(0) completes at once; the UI work below is still marshalled explicitly
            // through RunOnUiThread.
            await Task.Delay(0);

            try
            {
                // The glyph is chosen from the unread state at the moment the posted action runs,
                // not when the event was raised.
                MainActivity.RunOnUiThread(() =>
                {
                    try
                    {
                        quickActionOptionsButton.Text = MainActivity.NotificationDataList.UnreadNotifications
                        ? MainActivity.GetString(Resource.String.quick_action_icon_unread_notifications_left)
                        : MainActivity.GetString(Resource.String.quick_action_icon_no_unread_notifications);
                    }
                    catch(Exception ex)
                    {
                        Log.Error(TAG, $"NotificationDataList_NotificationDataChangedAsync. Exception: {ex}");
                    }
                });

                // When e is null, as at startup, only the quick action icon is updated. Otherwise,
                // badges are updated on every pinned or recent control for each changed package.
                e?.PackageNames.ForEach(t =>
                {
                    // Collects every control for the package, because controls with different
                    // names can share one package and each needs its badge.
                    List<PinnedAppControl> resultList = FindMatchingPinnedAppControl(t);
                    // Packages that have no control in the tray post nothing to the UI thread.
                    if (resultList != null && resultList.Count > 0)
                    {
                        MainActivity.RunOnUiThread(() =>
                        {
                            try
                            {
                                // Each control's badge is set from the notification list's count
                                // for its own package, read when the posted action runs.
                                resultList.ForEach(b => b.BadgeCount = MainActivity.NotificationDataList.GetBadgeCount(b.PackageName));
                            }
                            catch(Exception ex)
                            {
                                Log.Error(TAG, $"NotificationDataList_NotificationDataChangedAsync2. Exception: {ex}");
                            }
                        });
                    }
                });
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"NotificationDataList_NotificationDataChangedAsync3. Exception: {ex}");
            }
        }

        public override bool OnDragEvent(DragEvent e)
        {
            switch (e.Action)
            {
                case DragAction.Drop:
                    // Only a drop is forwarded, to the pinned app container logic. Returning true
                    // for every other action keeps this view receiving the rest of the drag.
                    bool complete = MainActivity.AppService.HandleViewDropForPinnedAppsContainer(e, true);
                    // The pinned app container logic decides whether the drop was handled, and its
                    // result is returned to the drag framework as is.
                    return complete;
            }

            return true;
        }

        /// <summary>
        /// Sets the no-unread glyph directly, without checking the notification list.
        /// </summary>
        private void NotificationDataList_NotificationRead(object sender, EventArgs e)
        {
            quickActionOptionsButton.Text = MainActivity.GetString(Resource.String.quick_action_icon_no_unread_notifications);
        }
        /// <summary>
        /// The same method both registers and unregisters, so the two lists must stay in sync.
        /// Dispose calls it with false.
        /// </summary>
        private void AddKeyboardEventsListeners(bool register)
        {
            KeyboardService keyboardService = MainActivity.KeyboardService;

            if (register)
            {
                keyboardService.BackKeyPressedAsync += KeyboardService_BackKeyPressedAsync;
                keyboardService.Swiped += KeyboardService_Swiped;
                keyboardService.CtrlFClicked += KeyboardService_CtrlFClicked;
                keyboardService.CtrlSClicked += KeyboardService_CtrlSClicked;
                keyboardService.CtrlMClicked += KeyboardService_CtrlMClicked;
                keyboardService.CtrlWClicked += KeyboardService_CtrlWClicked;
                keyboardService.HomeButtonClicked += KeyboardService_HomeButtonClicked;
            }
            else
            {
                keyboardService.BackKeyPressedAsync -= KeyboardService_BackKeyPressedAsync;
                keyboardService.Swiped -= KeyboardService_Swiped;
                keyboardService.CtrlFClicked -= KeyboardService_CtrlFClicked;
                keyboardService.CtrlSClicked -= KeyboardService_CtrlSClicked;
                keyboardService.CtrlMClicked -= KeyboardService_CtrlMClicked;
                keyboardService.CtrlWClicked -= KeyboardService_CtrlWClicked;
                keyboardService.HomeButtonClicked -= KeyboardService_HomeButtonClicked;
            }
        }

        /// <summary>
        /// Routes to OnHomeButtonClick, which handles double presses, menu dismissal and auto-hide.
        /// </summary>
        private void KeyboardService_HomeButtonClicked(object sender, EventArgs e)
        {
            // Each shortcut is ignored when the subclass validity check fails.
            if (ValidityCheckForTaskbarPassed() == false)
                return;

            OnHomeButtonClick();
        }

        private void KeyboardService_CtrlWClicked(object sender, EventArgs e)
        {
            if (ValidityCheckForTaskbarPassed() == false)
                return;

            // SelectWidget itself also returns early while the app layout is frozen.
            SelectWidget();
        }

        private void KeyboardService_CtrlFClicked(object sender, EventArgs e)
        {
            if (ValidityCheckForTaskbarPassed() == false)
                return;

            // The returned Task is not awaited, so the key handler returns at once;
            // OnButtonClickAsync logs its own errors.
            OnButtonClickAsync(Resource.Id.SearchDialog);
        }

        private void KeyboardService_CtrlMClicked(object sender, EventArgs e)
        {
            if (ValidityCheckForTaskbarPassed() == false)
                return;

            // Opens the notification overlay menu, the same view that the quick action button
            // opens through its Tag.
            OnButtonClickAsync(Resource.Id.NotificationOverlayMenu);
        }

        private void KeyboardService_CtrlSClicked(object sender, EventArgs e)
        {
            if (ValidityCheckForTaskbarPassed() == false)
                return;

            // Picks the start menu that matches the Win11 mode setting, the same choice the start
            // button click makes.
            int viewToOpen = MainActivity.LauncherSettings.IsWindows11Mode ? Resource.Id.StartMenu_X_Win11 : Resource.Id.StartMenu_X_Win10;
            OnButtonClickAsync(viewToOpen);
        }

        /// <summary>
        /// Applies and subscribes the hide-taskbar handler and each tray button's visibility
        /// setting. The collapse handler runs last, so when the tray is collapsed it hides the
        /// buttons that the earlier calls have just made visible.
        /// </summary>
        private void AddLauncherSettingsListeners()
        {
            LauncherSettings launcherSettings = MainActivity.LauncherSettings;
            // Transparency and theme colour changes share WinXSettingsChanged with the style
            // changes subscribed in Initialize.
            launcherSettings.TransparencyChanged += WinXSettingsChanged;
            launcherSettings.ThemeColorChanged += WinXSettingsChanged;
            OnHideTaskBarSettingChanged(null, null);
            launcherSettings.HideTaskBarSettingChanged += OnHideTaskBarSettingChanged;

            LauncherSettings_HideBatteryButtonSettingChanged(null, null);
            launcherSettings.HideBatteryButtonSettingChanged += LauncherSettings_HideBatteryButtonSettingChanged;

            LauncherSettings_HideCortanaButtonSettingChanged(null, null);
            launcherSettings.HideCortanaButtonSettingChanged += LauncherSettings_HideCortanaButtonSettingChanged;

            LauncherSettings_HideWifiButtonSettingChanged(null, null);
            launcherSettings.HideWifiButtonSettingChanged += LauncherSettings_HideWifiButtonSettingChanged;

            LauncherSettings_HideVolumeButtonSettingChanged(null, null);
            launcherSettings.HideVolumeButtonSettingChanged += LauncherSettings_HideVolumeButtonSettingChanged;

            LauncherSettings_HideContactsButtonSettingChanged(null, null);
            launcherSettings.HideContactsButtonSettingChanged += LauncherSettings_HideContactsButtonSettingChanged;

            LauncherSettings_HideDateTimeButtonSettingChanged(null, null);
            launcherSettings.HideDateTimeButtonSettingChanged += LauncherSettings_HideDateTimeButtonSettingChanged;

            LauncherSettings_ShowBluetoothButtonSettingChanged(null, null);
            launcherSettings.ShowBluetoothButtonSettingChanged += LauncherSettings_ShowBluetoothButtonSettingChanged;

            LauncherSettings_ShowCellSignalButtonSettingChanged(null, null);
            launcherSettings.ShowCellSignalButtonSettingChanged += LauncherSettings_ShowCellSignalButtonSettingChanged;

            LauncherSettings_CollapseSystemTraySettingChanged(null, null);
            launcherSettings.CollapseSystemTraySettingChanged += LauncherSettings_CollapseSystemTraySettingChanged;
        }

        /// <summary>
        /// Rebuilds the app tray from the app service. It runs at startup and on every app-list and
        /// recent-apps change. An exception is logged and leaves in place the controls added before
        /// the failure.
        /// </summary>
        private void InitializePinnedAppsView()
        {
            try
            {
                // The tray is rebuilt from scratch each time, so repeated change events never
                // leave stale controls.
                ClearAppsTray();

                // Pinned apps are fetched first but added after the recent ones, so recent apps
                // sit at the start of the tray.
                var data = MainActivity.AppService.GetUnsecuredPinnedApps();

                // Recent apps are inflated first, so they come before pinned apps in the tray.
                // Because of the duplicate check in InflateNewPinnedApp, an app that is both
                // recent and pinned appears once, marked as recent.
                if (MainActivity.LauncherSettings.ShowRecentAppsOnTaskbar)
                {
                    var recentApps = MainActivity.AppService.GetUnsecuredRecentlyUsedApps();
                    foreach (App t in recentApps)
                    {
                        // These controls are marked as recent. checkRecycleBinIcon stays false
                        // because the recycle bin icon is refreshed once after the loop.
                        InflateNewPinnedApp(t, false, true);
                    }
                }

                foreach (var t in data)
                {
                    // Uses the default arguments: not recent, and no recycle bin refresh per app.
                    InflateNewPinnedApp(t);
                }

                // The recycle bin icon is refreshed after all controls exist, since it looks up
                // controls by package.
                RecycleBinMappingData_RecycleBinFillStateChanged(null, null);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"InitializePinnedAppsView. Exception: {ex}");
            }
        }

        /// <summary>
        /// Adds one app control at the end of the tray unless a matching control already exists.
        /// Null apps return early and any exception is swallowed, so a failed app is simply left
        /// out.
        /// </summary>
        private void InflateNewPinnedApp(App app, bool checkRecycleBinIcon = false, bool isRecentlyUsedApp = false)
        {
            try
            {
                if (app == null)
                {
                    return;
                }

                // An existing control with the same package and name is reused rather than
                // duplicated; see FindUniquePinnedAppControl.
                PinnedAppControl pinnedAppControl = FindUniquePinnedAppControl(app);
                if (pinnedAppControl != null)
                {
                    return;
                }

                // The recent flag is set in the initializer, before the control joins the tray and
                // before its Initialize runs.
                pinnedAppControl = new PinnedAppControl(MainActivity)
                {
                    IsRecentlyUsedApp = isRecentlyUsedApp
                };

                // The control is added to the tray before Initialize runs, so initialization
                // happens while it already has a parent.
                appsTray.AddView(pinnedAppControl);
                pinnedAppControl.Initialize(app, true);

                // Only the single additions from AppsPinned ask for this; a full rebuild refreshes
                // the icon once at the end instead.
                if (checkRecycleBinIcon)
                {
                    RecycleBinMappingData_RecycleBinFillStateChanged(null, null);
                }
            }
            catch
            {

            }
        }

        private void LauncherSettings_ShowRecentAppsOnTaskbarSettingChanged(object sender, EventArgs e)
        {
            // The handler is removed before it may be added again, so toggling the setting never
            // subscribes it twice.
            MainActivity.AppService.RecentlyUsedAppsChanged -= AppService_PinnedAppsChanged;

            if (MainActivity.LauncherSettings.ShowRecentAppsOnTaskbar)
            {
                MainActivity.AppService.RecentlyUsedAppsChanged += AppService_PinnedAppsChanged;
            }

            // Rebuilds right away, so recent apps appear or disappear as soon as the setting
            // changes.
            InitializePinnedAppsView();
        }

        /// <summary>
        /// Changes to pinned apps and, while the setting is on, to recently used apps both rebuild
        /// the whole tray here.
        /// </summary>
        private void AppService_PinnedAppsChanged(object sender, EventArgs e)
        {
            InitializePinnedAppsView();
        }

        /// <summary>
        /// Shared by the unhidden and uninstalled events, both raised on a background thread.
        /// </summary>
        private void AppService_HiddenAppsStatusChanged(object sender, EventArgs e)
        {
            try
            {
                // The event is raised on a background thread, so the rebuild is posted to the UI
                // thread.
                MainActivity.RunOnUiThread(() =>
                {
                    InitializePinnedAppsView();
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Rebuilds the tray when apps are installed or removed.
        /// </summary>
        private async Task AppService_AppsRemovedOrAddedAsync(object sender, EventArgs e)
        {
            // Task.Delay(0) returns an already completed task, so the rebuild runs synchronously
            // on the thread that raised the event, before the returned Task completes.
            await Task.Delay(0);
            InitializePinnedAppsView();
        }

        /// <summary>
        /// Returns the first tray control that matches the app's package and, when a name is given,
        /// its name; returns null when none match. The child count is read once before the loop, so
        /// the tray must not change during the scan.
        /// </summary>
        private PinnedAppControl FindUniquePinnedAppControl(IAppUniqueInfo appUniqueInfo)
        {
            // Every tray child is cast to PinnedAppControl, so the tray must hold only that type
            // or the cast throws.
            for (int i = appsTray.ChildCount, j = 0; j < i; j++)
            {
                var appLayout = (PinnedAppControl)appsTray.GetChildAt(j);
                // An empty or null name on the query matches any control with that package, so the
                // first control for the package is returned.
                if (appLayout.PackageName == appUniqueInfo.PackageName && (System.String.IsNullOrEmpty(appUniqueInfo.Name) || appLayout.Name == appUniqueInfo.Name))
                {
                    return appLayout;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every tray control for one package, matching by package name only. It returns
        /// an empty list when nothing matches, never null.
        /// </summary>
        private List<PinnedAppControl> FindMatchingPinnedAppControl(string packageName)
        {
            List<PinnedAppControl> resultList = new List<PinnedAppControl>();

            for (int i = appsTray.ChildCount, j = 0; j < i; j++)
            {
                var appLayout = (PinnedAppControl)appsTray.GetChildAt(j);
                if (appLayout.PackageName == packageName)
                {
                    resultList.Add(appLayout);
                }
            }

            return resultList;
        }

        private void LauncherSettings_ShowBluetoothButtonSettingChanged(object sender, EventArgs e)
        {
            // The button shows only when the setting is on and the device supports the feature.
            bluetoothButton.Visibility = MainActivity.LauncherSettings.ShowBluetoothButton && MainActivity.PermissionsManager.IsBluetoothFeatureAvailable() ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Uses the same rule as Bluetooth: the setting must be on and the device must report the
        /// telephony feature.
        /// </summary>
        private void LauncherSettings_ShowCellSignalButtonSettingChanged(object sender, EventArgs e)
        {
            cellSignalButton.Visibility = MainActivity.LauncherSettings.ShowCellSignalButton && MainActivity.PermissionsManager.IsTelephonyFeatureAvailable() ? ViewStates.Visible : ViewStates.Gone;
        }


        private void LauncherSettings_CollapseSystemTraySettingChanged(object sender, EventArgs e)
        {
            // A collapsed tray hides all status buttons behind one expander. Uncollapsing
            // reapplies each button's own setting instead of forcing them visible.
            if (MainActivity.LauncherSettings.CollapseSystemTray)
            {
                showHiddenTrayButtons.Visibility = ViewStates.Visible;

                cellSignalButton.Visibility = ViewStates.Gone;
                wifiButton.Visibility = ViewStates.Gone;
                volumeButton.Visibility = ViewStates.Gone;
                contactsButton.Visibility = ViewStates.Gone;
                batteryButton.Visibility = ViewStates.Gone;
                bluetoothButton.Visibility = ViewStates.Gone;
            }
            else
            {
                showHiddenTrayButtons.Visibility = ViewStates.Gone;

                // cortanaButton and timeButton are not in the collapsed set, so collapsing leaves
                // them to their own settings.
                LauncherSettings_ShowCellSignalButtonSettingChanged(null, null);
                LauncherSettings_HideWifiButtonSettingChanged(null, null);
                LauncherSettings_HideVolumeButtonSettingChanged(null, null);
                LauncherSettings_HideBatteryButtonSettingChanged(null, null);
                LauncherSettings_ShowBluetoothButtonSettingChanged(null, null);
                LauncherSettings_HideContactsButtonSettingChanged(null, null);
            }
        }

        /// <summary>
        /// Each Hide handler maps a true setting to Gone and false to Visible, with no feature
        /// check and no regard to the collapse setting.
        /// </summary>
        private void LauncherSettings_HideDateTimeButtonSettingChanged(object sender, EventArgs e)
        {
            timeButton.Visibility = MainActivity.LauncherSettings.HideDateTimeButton ? ViewStates.Gone : ViewStates.Visible;
        }

        private void LauncherSettings_HideVolumeButtonSettingChanged(object sender, EventArgs e)
        {
            volumeButton.Visibility = MainActivity.LauncherSettings.HideVolumeButton ? ViewStates.Gone : ViewStates.Visible;
        }

        private void LauncherSettings_HideContactsButtonSettingChanged(object sender, EventArgs e)
        {
            contactsButton.Visibility = MainActivity.LauncherSettings.HideContactsButton ? ViewStates.Gone : ViewStates.Visible;
        }
        private void LauncherSettings_HideCortanaButtonSettingChanged(object sender, EventArgs e)
        {
            cortanaButton.Visibility = MainActivity.LauncherSettings.HideCortanaButton ? ViewStates.Gone : ViewStates.Visible;
        }
        private void LauncherSettings_HideWifiButtonSettingChanged(object sender, EventArgs e)
        {
            wifiButton.Visibility = MainActivity.LauncherSettings.HideWifiButton ? ViewStates.Gone : ViewStates.Visible;
        }

        private void LauncherSettings_HideBatteryButtonSettingChanged(object sender, EventArgs e)
        {
            batteryButton.Visibility = MainActivity.LauncherSettings.HideBatteryButton ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Reapplies the theme-dependent look: the background, then the start glyph, then the
        /// subclass's Win11 alignment. Its optional parameters let it be subscribed to the settings
        /// events and also called with no arguments.
        /// </summary>
        private void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            // The colour is read from ThemeUtilities.TaskbarColorWithTransparency on every call,
            // so transparency and theme changes take effect here.
            SetBackgroundColor(ThemeUtilities.TaskbarColorWithTransparency);

            // The quick action glyph depends on style and, for Win11 only, on dark mode.
            int resourceId = MainActivity.LauncherSettings.LauncherStyle == LauncherStyle.Win11
                ? MainActivity.LauncherSettings.IsDarkMode
                    ? Resource.String.quick_action_icon_win11_dark
                    : Resource.String.quick_action_icon_win11_light
                : Resource.String.quick_action_icon_win10;

            // The chosen string is set on the font start button, not on quickActionOptionsButton.
            // It is set even while a custom bitmap hides that button, so it is up to date if the
            // bitmap is later removed.
            windowsFontIconButton.Text = MainActivity.GetString(resourceId);

            LauncherSettings_AlignWin11AppTrayToStartSettingChanged(null, null);
        }

        private void TelephoneService_OnPhoneCallStateChanged(object sender, EventArgs e)
        {
            RefreshCellButtonStatusIcon(cellSignalButton, MainActivity);
        }

        /// <summary>
        /// Runs on fill-state events and also with null arguments after each tray rebuild and after
        /// each single pinned addition. It updates every control that matches.
        /// </summary>
        private void RecycleBinMappingData_RecycleBinFillStateChanged(object sender, EventArgs e)
        {
            for (int i = appsTray.ChildCount, j = 0; j < i; j++)
            {
                var appLayout = (PinnedAppControl)appsTray.GetChildAt(j);
                // The recycle bin is identified by a pinned control whose package name equals the
                // recycle bin folder path.
                if (appLayout.PackageName == MainActivity.MemoryService.RecycleBinFolderPath)
                {
                    // The icon resource is read from RecycleBinMappingData at call time, so it
                    // reflects the current fill state.
                    appLayout.SetIconResource(MainActivity.RecycleBinMappingData.RecycleBinIconResource);
                }
            }
        }

        /// <summary>
        /// One tick of the live refresh: the clock, the status icons and the quick action glyph,
        /// then a reschedule. It is internal, and each call that passes the disposal checks posts
        /// one more run of the handler.
        /// </summary>
        internal void RefreshTaskBarLiveViews()
        {
            // Returning here does not repost, which ends the refresh loop.
            if (isDisposed || MainActivity == null || MainActivity.LauncherSettings == null)
                return;

            PublishTimeInTimeTray();

            // Status icons are skipped while the tray is collapsed, because those buttons are
            // hidden.
            if (!MainActivity.LauncherSettings.CollapseSystemTray)
            {
                RefreshWifiButtonStatusIcon(wifiButton, MainActivity);
                RefreshCellButtonStatusIcon(cellSignalButton, MainActivity);
                // The battery helper gets this whole view and finds its text and icon views by id
                // inside it.
                RefreshBatteryButtonIcon(this, MainActivity);
                RefreshVolumeButtonIcon(volumeButton, MainActivity);
            }

            // Runs even while the tray is collapsed. It only ever switches to the no-unread glyph,
            // and only when the list is empty.
            RefreshQuickActionButtonIcon();

            // Reschedules the refresh to land on the next minute boundary, but waits at most 20
            // seconds so the status icons stay current. At 12:00:45 the delta is (60 - 45) * 1000
            // = 15000 ms, so the next run comes at the minute change. At 12:00:10 the delta is
            // 50000 ms, which is capped to 20000.
            int secondsDelta = (60 - DateTime.Now.Second) * 1000;
            int nextRefreshRate = secondsDelta < 20000 ? secondsDelta : 20000;

            // The refresh work above can run while the view is being torn down, so disposal is
            // checked again before reposting. Dispose sets handler to null, so posting after
            // disposal would dereference null.
            if (isDisposed)
            {
                return;
            }

            handler.PostDelayed(nextRefreshRate);
        }

        /// <summary>
        /// Does nothing while the list has items. Only the notification data handler sets the
        /// unread form.
        /// </summary>
        private void RefreshQuickActionButtonIcon()
        {
            if (MainActivity.NotificationDataList.IsNotificationListEmpty)
            {
                quickActionOptionsButton.Text = MainActivity.GetString(Resource.String.quick_action_icon_no_unread_notifications);
            }
        }

        /// <summary>
        /// Fills the clock text. It skips quietly when the clock view has not been found, and any
        /// error leaves the previous text in place.
        /// </summary>
        private void PublishTimeInTimeTray()
        {
            try
            {
                if (timeButton != null)
                {
                    // {1} and {0} are passed to DateTimeToLocalString, which puts two lines in the
                    // clock button.
                    var format = "{1}\r\n{0}";

                    timeButton.Text = BaseUtilities.DateTimeToLocalString(MainActivity, DateTime.Now, format);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The icon helpers are static and take the button and the activity as parameters, so they
        /// work on any matching view. Each swallows its errors and leaves the old text unchanged.
        /// </summary>
        public static void RefreshWifiButtonStatusIcon(CustomFontTextView wifiButton, MainActivityBase mainActivity)
        {
            try
            {
                wifiButton.Text = BaseUtilities.GetIconTextForWifiSignal(mainActivity);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Also called directly by the phone call state handler, outside the timer.
        /// </summary>
        public static void RefreshCellButtonStatusIcon(CustomFontTextView cellSignalButton, MainActivityBase mainActivity)
        {
            try
            {
                string cellSignalIconText = mainActivity.TelephoneService.GetIconTextForCellSignal();
                cellSignalButton.Text = cellSignalIconText;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Finds the percent text and the font icon by id under parentView. If a lookup or update
        /// throws, the rest of the update is skipped; for example, the percent can change while the
        /// icon keeps its old glyph.
        /// </summary>
        public static void RefreshBatteryButtonIcon(ViewGroup parentView, MainActivityBase mainActivity)
        {
            try
            {
                int batteryPercent = BaseUtilities.BatteryCharge;
                TextView batteryTextView = parentView.FindViewById<TextView>(Resource.Id.BatteryButtonTextView);
                // The charge is shown as a number followed by a percent sign; a value of 87
                // becomes 87%.
                batteryTextView.Text = $"{batteryPercent}%";

                CustomFontTextView batteryIconTextView = parentView.FindViewById<CustomFontTextView>(Resource.Id.BatteryButtonFontIcon);
                batteryIconTextView.Text = mainActivity.GetString(BaseUtilities.GetIconResourceForBatteryPercent());
            }
            catch
            {

            }
        }

        public static void RefreshVolumeButtonIcon(CustomFontTextView volumeButton, MainActivityBase mainActivity)
        {
            try
            {
                string volumeIconText = Utilities.GetIconTextForVolumeButton(mainActivity);
                volumeButton.Text = volumeIconText;
            }
            catch
            {

            }
        }

        private void AudioService_RingerChanged(object sender, EventArgs e)
        {
            RefreshVolumeButtonIcon(volumeButton, MainActivity);
        }

        /// <summary>
        /// Plays the press effect, then opens the system Bluetooth settings. It is static, so it
        /// reaches the activity through MainActivityBase.MainActivityInstance instead of an
        /// instance field.
        /// </summary>
        public static async void OnBluetoothButtonClick(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            QuickActionViewLayout.GoToBluetoothSettings(MainActivityBase.MainActivityInstance);
        }

        /// <summary>
        /// Shared click handler for every tagged tray button. It is async void because it is an
        /// event handler, and its try catches everything, so no exception leaves it.
        /// </summary>
        public static async void OnButtonClickAsync(object sender, EventArgs e)
        {
            try
            {
                var button = (View)sender;

                // The press effect is awaited, so it finishes before the dynamic view opens.
                await BaseUtilities.ShowPressEffectAsync(button);

                // The dialog id comes from the Tag set in Initialize; an untagged view throws here
                // and the error is logged.
                await OnButtonClickAsync((int)button.Tag);
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"OnButtonClickAsync. Exception: {ex}");
            }
        }

        /// <summary>
        /// Passes the id to BaseUtilities.UpdateDynamicViewsVisibility and then populates the
        /// returned view when it is a DynamicViewLayoutBase. It is static, so button clicks,
        /// keyboard shortcuts and gestures all share it.
        /// </summary>
        public static async Task OnButtonClickAsync(int viewId)
        {
            try
            {
                View view = BaseUtilities.UpdateDynamicViewsVisibility(MainActivityBase.MainActivityInstance, viewId, out _);

                // Call Populate every single time if possible
                if(view != null && view is DynamicViewLayoutBase)
                {
                    await (view as DynamicViewLayoutBase).PopulateViewAsync();
                }
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"OnButtonClickAsync2. Exception: {ex}");
            }
        }

        /// <summary>
        /// Start button click handler. It is not static because it reads the Win11 mode from this
        /// instance's MainActivity.
        /// </summary>
        private async void OnWindowsButtonClickAsync(object sender, EventArgs e)
        {
            try
            {
                var button = (View)sender;
                await BaseUtilities.ShowPressEffectAsync(button);

                int viewToOpen = MainActivity.LauncherSettings.IsWindows11Mode ? Resource.Id.StartMenu_X_Win11 : Resource.Id.StartMenu_X_Win10;
                await OnButtonClickAsync(viewToOpen);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnWindowsButtonClickAsync. Exception: {ex}");
            }
        }

        /// <summary>
        /// Handles a home press: double-press detection, dismissal of any open menu, and bringing
        /// back a hidden taskbar. Any exception is swallowed.
        /// </summary>
        public void OnHomeButtonClick()
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }

                // A second press within 500 ms counts as a double press: it shows the desktop and
                // resets the time so a third press starts a new pair.
                if (BaseUtilities.IsTimeWithinThreshold(homePageClickTime, 500, false))
                {
                    homePageClickTime = DateTime.MinValue;

                    // These two calls run only on the second press of a pair, not on single
                    // presses.
                    MainActivity.WindowsManagerBase.ShowDesktop(true, false);
                    MainActivity.OnDoubleClickOnHomeButton();
                }
                else
                {
                    homePageClickTime = DateTime.Now;
                }

                // Runs on every press, single or double.
                IconizedMenu.DismissCurrentMenu();

                // With auto-hide on, every home press brings the taskbar back for a while.
                if (MainActivity.LauncherSettings.HideTaskBar)
                {
                    ShowTaskbarTemporarily();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Back dismisses the current menu, then passes null instead of a view id to the dynamic
        /// view helper.
        /// </summary>
        public void OnAndroidBackButtonClick()
        {
            IconizedMenu.DismissCurrentMenu();
            BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, null, out _);
        }

        /// <summary>
        /// As in the apps-changed handler, the completed Task.Delay(0) makes the back handling run
        /// synchronously on the raising thread.
        /// </summary>
        private async Task KeyboardService_BackKeyPressedAsync(object sender, EventArgs e)
        {
            await Task.Delay(0);
            OnAndroidBackButtonClick();
        }

        /// <summary>
        /// Runs the action configured for the swipe. The position toggles, the visibility toggle
        /// and device lock skip the validity check; the other actions check it first and return
        /// early if it fails.
        /// </summary>
        private void KeyboardService_Swiped(object sender, SwipeEventArgs e)
        {
            GestureMotion gestureMotion = e.GestureMotion;
            // The configured action for each gesture is looked up by the motion's enum value, so
            // the SelectedGestures order must match GestureMotion.
            GestureAction gestureAction = MainActivity.LauncherSettings.SelectedGestures[(int)gestureMotion];

            switch (gestureAction)
            {
                case GestureAction.ShowStartPanel:
                    if (ValidityCheckForTaskbarPassed() == false)
                        return;

                    // The taskbar is revealed before the start menu opens, so a hidden taskbar
                    // appears with it.
                    ShowTaskbarTemporarily();
                    int viewToOpen1 = MainActivity.LauncherSettings.IsWindows11Mode ? Resource.Id.StartMenu_X_Win11 : Resource.Id.StartMenu_X_Win10;
                    // Not awaited; the swipe handler returns while the menu populates.
                    OnButtonClickAsync(viewToOpen1);
                    break;
                case GestureAction.ToggleLeftAndRightTaskBars:
                    // true selects the left and right toggle and false the top and bottom one,
                    // matching the enum names.
                    ToogleTaskbarPositionViaGesture(true);
                    break;
                case GestureAction.ToggleTopAndBottomTaskBars:
                    ToogleTaskbarPositionViaGesture(false);
                    break;
                case GestureAction.ToggleTaskbarVisibility:
                    ToogleTaskbarVisibilityViaGesture();
                    break;
                case GestureAction.LockDevice:
                    LockDeviceViaGesture();
                    break;
                case GestureAction.ShowSearchView:
                    if (ValidityCheckForTaskbarPassed() == false)
                        return;

                    ShowTaskbarTemporarily();
                    OnButtonClickAsync(Resource.Id.SearchDialog);
                    break;
                case GestureAction.ShowAndroidStatusBar:
                    if (ValidityCheckForTaskbarPassed() == false)
                        return;

                    // Expands the Android status bar and, unlike the other panel actions, does not
                    // reveal the taskbar.
                    QuickActionViewLayout.ExpandAndroidStatusBar(MainActivity);
                    break;
                case GestureAction.ShowQuickAction:
                    if (ValidityCheckForTaskbarPassed() == false)
                        return;

                    ShowTaskbarTemporarily();
                    OnButtonClickAsync(Resource.Id.NotificationOverlayMenu);
                    break;
                case GestureAction.ShowHiddenApps:
                    if (ValidityCheckForTaskbarPassed() == false)
                        return;
                    // Opens a new window with the given title and name. The call is not awaited,
                    // and the remaining arguments are passed through as given.
                    MainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", DesktopAffiliation.None, 8);
                    break;
                case GestureAction.NoAction:
                    if (ValidityCheckForTaskbarPassed() == false)
                        return;

                    // Show desktop only reveals the taskbar temporarily, and only for swipe up or
                    // down from top.
                    if (gestureMotion == GestureMotion.SwipeUp || gestureMotion == GestureMotion.SwipeDownFromTop)
                    {
                        ShowTaskbarTemporarily();
                    }
                    break;
            }
        }

        /// <summary>
        /// Reacts to any dynamic view opening or closing while auto-hide is on. The event is static
        /// on BaseUtilities, so Dispose must remove this handler or the static event would keep
        /// this view reachable.
        /// </summary>
        private void Utilities_DynamicViewVisibilityChanged(object sender, EventArgs e)
        {
            try
            {
                if (isDisposed == false && MainActivity != null && MainActivity.LauncherSettings.HideTaskBar)
                {
                    // A null sender or a view that is no longer visible means a dialog closed, so
                    // the hide countdown starts; a newly visible view keeps the taskbar shown.
                    if (sender == null || ((View)sender).Visibility != ViewStates.Visible)
                    {
                        StartHideTaskBarCallbackTimer();
                    }
                    else
                    {
                        ShowTaskbarTemporarily();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Rescales every taskbar container after a thickness change. It is protected so subclass
        /// thickness handlers can call it.
        /// </summary>
        protected void ResizeButtonsOnTaskbarResize()
        {
            int newTaskbarThickness = MainActivity.LauncherSettings.TaskbarThickness;
            // Text scales with thickness relative to the base button size. For example, thickness
            // 60 over base 48 gives 1.25, so a base text size of 16 becomes 20.
            float scalingCoefficient = (float)newTaskbarThickness / (float)MainActivity.DeviceConstants.ButtonSize;
            float smallTextSize = scalingCoefficient * MainActivity.DeviceConstants.SmallTextSize;
            float largeTextSize = scalingCoefficient * MainActivity.DeviceConstants.LargeTextSize;

            LinearLayout middleContainer = FindViewById<LinearLayout>(Resource.Id.MiddleContainer);
            ResizeTextViewInsideLinearLayout(middleContainer, newTaskbarThickness, largeTextSize, smallTextSize, false);

            LinearLayout rightsideContainer = FindViewById<LinearLayout>(Resource.Id.RightsideContainer);
            // The battery button is resized with updateTextViewWidth true, so its percent text
            // also takes the full button width; the right side container is passed false.
            ResizeTextViewInsideLinearLayout(batteryButton, newTaskbarThickness, largeTextSize, smallTextSize, true);
            ResizeTextViewInsideLinearLayout(rightsideContainer, newTaskbarThickness, largeTextSize, smallTextSize, false);

            // For Pinned Apps
            ResizeTextViewInsideLinearLayout(appsTray, newTaskbarThickness, largeTextSize, smallTextSize, false);

            ResizeTextViewInsideLinearLayout(windowPegsTrayContainer, newTaskbarThickness, largeTextSize, smallTextSize, false);
        }

        /// <summary>
        /// Resizes each direct child of a container according to its type. Icon text views and
        /// images always take the button width, while plain text views and the battery percentage
        /// take it only when updateTextViewWidth is true. Pinned app and peg controls resize
        /// themselves.
        /// </summary>
        public static void ResizeTextViewInsideLinearLayout(LinearLayout container, int buttonWidth, float largeTextSize, float smallTextSize, bool updateTextViewWidth)
        {
            for (int i = container.ChildCount, j = 0; j < i; j++)
            {
                View child = container.GetChildAt(j);
                LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)child.LayoutParameters;

                // The battery percentage type is tested before its base type CustomFontTextView,
                // because the first matching branch wins.
                if (child is CustomFontTextView_batteryPercentage asBatteryPercentTextView)
                {
                    if (updateTextViewWidth)
                    {
                        layoutParams.Width = buttonWidth;
                    }
                    asBatteryPercentTextView.TextSize = smallTextSize;
                }
                else if (child is CustomFontTextView asIconTextView)
                {
                    layoutParams.Width = buttonWidth;
                    asIconTextView.TextSize = largeTextSize;
                }
                else if (child is ImageView imageIconW11)
                {
                    // The icon keeps 17% padding on each side; a 48 px button gets 8 px.
                    int padding = (int)(buttonWidth * 0.17);

                    layoutParams.Width = buttonWidth;
                    layoutParams.Height = buttonWidth;
                    imageIconW11.SetPadding(padding, padding, padding, padding);
                    // Reassigning LayoutParameters makes the view request a new layout at the new
                    // size.
                    imageIconW11.LayoutParameters = layoutParams;
                }
                else if (child is TextView asTextView)
                {
                    if (updateTextViewWidth)
                    {
                        layoutParams.Width = buttonWidth;
                    }
                    asTextView.TextSize = smallTextSize;
                }
                else if (child is PinnedAppControl asPinnedApp)
                {
                    asPinnedApp.SetPinnedAppSize();
                }
                else if (child is WindowPegControl asPegControl)
                {
                    asPegControl.ResizeWindowPegControl();
                }
            }
        }


        /// <summary>
        /// Arms the auto-hide countdown only when the setting is on, the taskbar is visible and no
        /// countdown is pending. Otherwise the call does nothing.
        /// </summary>
        protected void StartHideTaskBarCallbackTimer()
        {
            if (MainActivity != null && MainActivity.LauncherSettings.HideTaskBar)
            {
                // The flag stops a second 3 second countdown from being queued while one is
                // already pending. HideTaskBarCallback clears it, so the next call to this method
                // can arm the timer again.
                if (Visibility == ViewStates.Visible && taskbarHideHandler != null && !startingTheHideTaskbarCallback)
                {
                    startingTheHideTaskbarCallback = true;
                    taskbarHideHandler.PostDelayed(BaseConstants.TASKBAR_VISIBLE_DURATION_MS);
                }
            }
        }

        /// <summary>
        /// Target of the hide timer. Setting Visibility to Gone goes through the override, which
        /// plays the collapse animation toward the taskbar's edge.
        /// </summary>
        private void HideTaskBarCallback()
        {
            try
            {
                // The flag is cleared first, even when the taskbar stays visible, so
                // StartHideTaskBarCallbackTimer can arm the timer again later.
                startingTheHideTaskbarCallback = false;

                // The taskbar is only hidden while the setting is still on and no dynamic view
                // such as a dialog or menu is showing; otherwise it stays up until a later timer
                // fires.
                if (MainActivity.LauncherSettings.HideTaskBar && !BaseUtilities.IsAnyDynamicViewVisible())
                {
                    Visibility = ViewStates.Gone;
                }
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"HideTaskBarCallback. Exception: {ex}");
            }
        }

        /// <summary>
        /// Opens the widget picker unless the app layout is frozen. The custom dialog is shown
        /// through the same dynamic view helper the tray buttons use, with the trailing true passed
        /// as given.
        /// </summary>
        public void SelectWidget()
        {
            if(BaseUtilities.IsAppLayoutFrozen(MainActivity))
            {
                return;
            }

            if (UseCustomWidgetPickerDialog)
            {
                DynamicViewLayoutBase widgetDialog = (DynamicViewLayoutBase)BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, Resource.Id.AppWidgetLayout, out _, true);
                // PopulateViewAsync is started but not awaited, and the null-conditional skips it
                // when the helper returns no view.
                widgetDialog?.PopulateViewAsync();

            }
            else
            {
                MainActivity.AppWidgetHost.SelectWidgetUsingAndroidDefaultDialog();
            }
        }

        /// <summary>
        /// Opens the people dialog the same way as SelectWidget's custom branch, but without the
        /// frozen-layout check.
        /// </summary>
        public void ShowContacts()
        {
            DynamicViewLayoutBase contactDialog = (DynamicViewLayoutBase)BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, Resource.Id.PeopleDialog, out _, true);
            contactDialog?.PopulateViewAsync();
        }

        /// <summary>
        /// Looks up the peg's window and asks the window manager to bring it to the front. Null or
        /// unknown pegs do nothing, and errors are logged.
        /// </summary>
        public void MakeCorrespondingWindowViewVisible(WindowPegControl windowPegLayout)
        {
            try
            {
                if (windowPegLayout == null)
                {
                    return;
                }

                if (pegToWindowDictionary.TryGetValue(windowPegLayout, out IWindowView windowView))
                {
                    MainActivity.WindowsManagerBase.BringWindowToFront(windowView);
                }
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"MakeCorrespondingWindowViewVisible. Exception: {ex}");
            }
        }

        /// <summary>
        /// Overloads ViewGroup.RemoveView: a call on this taskbar with a WindowPegControl argument
        /// resolves here and asks the window manager to remove that peg's window. The peg itself
        /// leaves the tray when the window manager raises WindowViewRemoved.
        /// </summary>
        public void RemoveView(WindowPegControl windowPegLayout)
        {
            try
            {
                if (windowPegLayout == null)
                {
                    return;
                }

                if (pegToWindowDictionary.TryGetValue(windowPegLayout, out IWindowView windowView))
                {
                    MainActivity.WindowsManagerBase.RemoveView(windowView);
                }
            }
            catch(Exception ex)
            {
                Log.Error(TAG, $"RemoveView. Exception: {ex}");
            }
        }

        /// <summary>
        /// Asks the window manager to minimize the peg's window; pegs not in the map are ignored.
        /// </summary>
        public void MinimizeView(WindowPegControl windowPegLayout)
        {
            if (pegToWindowDictionary.TryGetValue(windowPegLayout, out IWindowView windowView))
            {
                MainActivity.WindowsManagerBase.MinimizeView(windowView);
            }
        }

        /// <summary>
        /// Passing null clears the highlight without setting a new one.
        /// </summary>
        public void SetActiveWindowPeg(WindowPegControl peg)
        {
            // The previous highlight is cleared first, so at most one peg is active.
            if (this.activePegView != null)
            {
                activePegView.Active = false;
            }

            if (peg != null)
            {
                peg.Active = true;
            }

            this.activePegView = peg;
        }

        /// <summary>
        /// Stops both timers, removes the button handlers and every subscription made in
        /// Initialize, disposes the owned child views and the app tray, and finally drops
        /// MainActivity. Only the disposing path does this cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Dispose can be called more than once; the flag makes later calls do nothing.
            if (isDisposed)
                return;

            // Set before any teardown, so a timer tick or event handler that runs during disposal
            // sees it and returns.
            isDisposed = true;

            if (disposing)
            {
                Android.Util.Log.Debug(TAG, "Disposing");

                handler?.Dispose();
                // Nulled after disposal. RefreshTaskBarLiveViews checks isDisposed before it would
                // post on it again.
                handler = null;

                taskbarHideHandler?.Dispose();
                // StartHideTaskBarCallbackTimer checks this for null before it posts.
                taskbarHideHandler = null;

                // Button event handlers
                BaseUtilities.RemoveButtonHandlers(windowsFontIconButton, OnWindowsButtonClickAsync);
                // Each removal here mirrors a ConfigureAsyncButtonHandlers call in Initialize with
                // the same handler.
                BaseUtilities.RemoveButtonHandlers(windowsIconButton, OnWindowsButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(cortanaButton, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(batteryButton, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(bluetoothButton, OnBluetoothButtonClick);
                BaseUtilities.RemoveButtonHandlers(cellSignalButton, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(volumeButton, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(contactsButton, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(wifiButton, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(timeButton, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(showHiddenTrayButtons, OnButtonClickAsync);
                BaseUtilities.RemoveButtonHandlers(quickActionOptionsButton, OnButtonClickAsync);

                // Dispose Views
                windowsFontIconButton?.Dispose();
                cortanaButton?.Dispose();
                volumeButton?.Dispose();
                bluetoothButton?.Dispose();
                contactsButton?.Dispose();
                cellSignalButton?.Dispose();
                wifiButton?.Dispose();
                quickActionOptionsButton?.Dispose();
                showHiddenTrayButtons?.Dispose();
                // The battery child views are found by id here because no field holds them.
                FindViewById<CustomFontTextView>(Resource.Id.BatteryButtonFontIcon)?.Dispose();
                FindViewById<CustomFontTextView>(Resource.Id.BatteryButtonTextView)?.Dispose();

                BaseUtilities.DynamicViewVisibilityChanged -= Utilities_DynamicViewVisibilityChanged;

                // Service subscriptions can only be removed while MainActivity is still set, so
                // this block runs before it is cleared.
                if (MainActivity != null)
                {
                    if (MainActivity.TelephoneService != null)
                    {
                        MainActivity.TelephoneService.OnPhoneCallStateChanged -= TelephoneService_OnPhoneCallStateChanged;
                    }

                    if (MainActivity.AppService != null)
                    {
                        MainActivity.AppService.AppsPinned -= AppService_AppsPinned;
                        MainActivity.AppService.AppsRemovedOrAddedAsync -= AppService_AppsRemovedOrAddedAsync;
                        MainActivity.AppService.AppUnhiddenOnBackgroundThread -= AppService_HiddenAppsStatusChanged;
                        MainActivity.AppService.AppUninstalledBackgroundThread -= AppService_HiddenAppsStatusChanged;
                        MainActivity.AppService.PinnedAppsChanged -= AppService_PinnedAppsChanged;
                        // Removing a handler that was never added has no effect, so this line
                        // works whether or not the recent apps setting subscribed it.
                        MainActivity.AppService.RecentlyUsedAppsChanged -= AppService_PinnedAppsChanged;
                    }

                    if (MainActivity.WindowsManagerBase != null)
                    {
                        MainActivity.WindowsManagerBase.WindowViewAdded -= WindowsManagerBase_WindowViewAdded;
                        MainActivity.WindowsManagerBase.WindowViewRemoved -= WindowsManagerBase_WindowViewRemoved;
                        MainActivity.WindowsManagerBase.WindowViewMadeActive -= WindowsManagerBase_WindowViewMadeActive;
                        MainActivity.WindowsManagerBase.WindowViewMadeInactive -= WindowsManagerBase_WindowViewMadeInactive;
                        MainActivity.WindowsManagerBase.WindowViewIconUpdated -= WindowsManagerBase_WindowViewIconUpdated;
                    }

                    LauncherSettings launcherSettings = MainActivity.LauncherSettings;
                    if (launcherSettings != null)
                    {
                        launcherSettings.ShowRecentAppsOnTaskbarSettingChanged -= LauncherSettings_ShowRecentAppsOnTaskbarSettingChanged;
                        launcherSettings.CurrentTaskbarPositionChanged -= LauncherSettings_CurrentTaskbarPositionChanged;
                        launcherSettings.TaskbarThicknessChanged -= LauncherSettings_TaskbarThicknessChanged;
                        launcherSettings.LeaveSpaceForRoundedCornersSettingChanged -= LauncherSettings_LeaveSpaceForRoundedCornersSettingChanged;
                        launcherSettings.LauncherStyleChanged -= WinXSettingsChanged;
                        launcherSettings.TransparencyChanged -= WinXSettingsChanged;
                        launcherSettings.ThemeColorChanged -= WinXSettingsChanged;
                        launcherSettings.HideTaskBarSettingChanged -= OnHideTaskBarSettingChanged;
                        launcherSettings.HideBatteryButtonSettingChanged -= LauncherSettings_HideBatteryButtonSettingChanged;
                        launcherSettings.WindowsStartButtonIconChanged -= LauncherSettings_WindowsStartButtonIconChanged;
                        launcherSettings.HideCortanaButtonSettingChanged -= LauncherSettings_HideCortanaButtonSettingChanged;
                        launcherSettings.HideWifiButtonSettingChanged -= LauncherSettings_HideWifiButtonSettingChanged;
                        launcherSettings.HideVolumeButtonSettingChanged -= LauncherSettings_HideVolumeButtonSettingChanged;
                        launcherSettings.HideContactsButtonSettingChanged -= LauncherSettings_HideContactsButtonSettingChanged;
                        launcherSettings.HideDateTimeButtonSettingChanged -= LauncherSettings_HideDateTimeButtonSettingChanged;
                        launcherSettings.ShowBluetoothButtonSettingChanged -= LauncherSettings_ShowBluetoothButtonSettingChanged;
                        launcherSettings.ShowCellSignalButtonSettingChanged -= LauncherSettings_ShowCellSignalButtonSettingChanged;
                        launcherSettings.CollapseSystemTraySettingChanged -= LauncherSettings_CollapseSystemTraySettingChanged;
                        launcherSettings.AlignWin11AppTrayToStartSettingChanged -= LauncherSettings_AlignWin11AppTrayToStartSettingChanged;
                        MainActivity.LauncherSettings.TaskbarTransparencyChanged -= WinXSettingsChanged;
                    }

                    AddKeyboardEventsListeners(false);

                    if (MainActivity.LauncherAudioService != null)
                    {
                        MainActivity.LauncherAudioService.RingerChanged -= AudioService_RingerChanged;
                    }

                    if (MainActivity.RecycleBinMappingData != null)
                    {
                        MainActivity.RecycleBinMappingData.RecycleBinFillStateChanged -= RecycleBinMappingData_RecycleBinFillStateChanged;
                    }

                    if (MainActivity.NotificationDataList != null)
                    {
                        MainActivity.NotificationDataList.NotificationDataChangedAsync -= NotificationDataList_NotificationDataChangedAsync;
                        MainActivity.NotificationDataList.NotificationsRead -= NotificationDataList_NotificationRead;
                    }
                }

                // Tray children are disposed while appsTray is still valid, before MainActivity is
                // cleared.
                ClearAppsTray();
                appsTray?.Dispose();

                // Cleared last, after the unsubscribes and the tray cleanup that still read it.
                MainActivity = null;

                Android.Util.Log.Debug(TAG, "Disposed");
            }

            // The base dispose runs last, after every subscription has been removed.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes the tray's children, then detaches any that remain. It is used both for
        /// rebuilding the tray and in Dispose, with false passed through to
        /// DisposeAndRemoveChildren as given.
        /// </summary>
        private void ClearAppsTray()
        {
            appsTray.DisposeAndRemoveChildren(false);
            appsTray.RemoveAllViews();
        }
    }
}
