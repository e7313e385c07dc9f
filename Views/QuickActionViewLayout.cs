/*
 * A slide-up panel that combines a notification list, a grid of user-chosen quick action buttons,
 * a brightness bar with an auto-brightness switch, and a media volume control. Initialize looks up
 * the child views, builds the table of all twenty quick actions and subscribes to notification and
 * launcher-setting events. OneTimePopulationWorkAsync then rebuilds the grid from
 * LauncherSettings.SelectedQuickActions when the populated flag is false, and on every call
 * refreshes the latch states and icons. Adding or removing an action in edit mode changes that
 * selection, clears the button dictionary, resets populated and runs the population again.
 * Notification changes swap in a new list adapter on the UI thread, but only while the list is
 * scrolled to its first item. Through IResizableControl, a ResizeControl dialog changes and stores
 * only the height of the notification area.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Media;
using Android.Media.TV;
using Android.OS.Storage;
using AndroidX.RecyclerView.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Java.Lang;
using Microsoft.Maui.Devices;
using AlertDialog = Android.App.AlertDialog;
using Thread = System.Threading.Thread;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// The class is its own seek-bar listener, attached to brightnessBar, and its own scroll
    /// listener, attached to notificationsList. The explicit interface methods below receive those
    /// callbacks.
    /// </summary>
    public class QuickActionViewLayout : DynamicViewLayoutBase, IResizableControl, SeekBar.IOnSeekBarChangeListener,
        AbsListView.IOnScrollListener
    {
        /// <summary>
        /// True once the grid holds buttons for the current selection. It is reset to false,
        /// together with clearing compoundButtonControlDictionay, whenever the selection changes,
        /// so that the next OneTimePopulationWorkAsync disposes the old grid children and builds
        /// new ones.
        /// </summary>
        private bool populated;

        private static readonly string TAG = "TalmeRexWinX_" + nameof(QuickActionViewLayout);

        private const int PermanentlyHiddenButtons = 0;

        /// <summary>
        /// The table of every quick action, keyed by the id constants below.
        /// OneTimePopulationWorkAsync looks up stored ids here, and the add menu lists its keys.
        /// Its Count of twenty is compared with the selected count to decide whether the add button
        /// is shown.
        /// </summary>
        private Dictionary<int, ButtonData> buttonsDataDictionary;

        /// <summary>
        /// Quick action ids. These values are held in LauncherSettings.SelectedQuickActions, set as
        /// each button's Tag and used as add-menu item ids. Renumbering one therefore changes what
        /// an existing selection refers to.
        /// </summary>
        private const int DoNotDisturbButtonId = 1;
        private const int AddWidgetButtonId = 2;
        private const int AddShortcutButtonId = 3;
        private const int BlueToothButtonId = 4;
        private const int MobileHotspotId = 5;
        private const int LocationButtonId = 6;
        private const int CellInfoButtonId = 7;
        private const int FlashLightId = 8;
        private const int LanguagesId = 9;
        private const int ShowAndroidStatusBarButtonId = 10;
        private const int AirplaneModeId = 11;
        private const int BrightnessControlButtonId = 12;
        private const int WifiButtonId = 13;
        private const int VolumeControlButtonId = 14;
        private const int BatteryControlButtonId = 15;
        private const int MemoryControlButtonId = 16;
        private const int RotationLockButtonId = 17;
        private const int NfcButtonId = 18;
        private const int ContactsButtonId = 19;
        private const int DataUsageButtonId = 20;

        /// <summary>
        /// IResizableControl answers: the width is fixed, so OnPressLeftArrow and OnPressRightArrow
        /// do nothing. Only the notification area's height is resized, and it can be reset to a
        /// default.
        /// </summary>
        public bool SupportSmoothResize => true;

        public bool IsWidthChangeable => false;

        public bool SupportsResettingSize => true;

        /// <summary>
        /// The buttons currently in the grid, keyed by action id. An action that is not selected or
        /// does not qualify has no entry, which is why every lookup uses TryGetValue.
        /// </summary>
        private Dictionary<int, CompoundButtonControl> compoundButtonControlDictionay;

        private TextView editQuickActionsButton;

        private ListView notificationsList;

        private NotificationManager notificationManager;

        private LinearLayout notificationsContainer;

        private GridLayout quickActionGridLayout;

        private LinearLayout add_quickActions_layout;

        private TextView doneEditingQuickActionsButton;

        private TextView addQuickActionsButton;

        private TextView collapseExpandButton;

        private Switch autoBrightnessOnOffSwitch;

        private LinearLayout mediaVolumeContainer;

        private VolumeControl mediaVolumeControl;

        /// <summary>
        /// Read once in InitializeBottomBarRelatedView. The rotation lock action qualifies for
        /// display only when this is true.
        /// </summary>
        private bool writePermissionIntentExists;

        private SeekBar brightnessBar;

        private TextView brightnessPercentageTextView;

        private TextView notificationEmptyMessage;

        private IconizedSwitch listenToNotificationsSwitch;

        private ResizeControl resizeControl;

        private CustomFontTextView notificationSettingsButton;

        private CustomFontTextView clearAllNotificationsButton;

        private CustomFontTextView resizeButton;

        /// <summary>
        /// Both this field and resizeControl are replaced each time the resize dialog opens.
        /// OnDialogDismiss and Dispose release them.
        /// </summary>
        private TransparentDialogFragment dialogFrag;

        private NotificationListAdapter adapter;

        /// <summary>
        /// Created on the first successful auto-brightness change and reused after that. Dispose
        /// releases it and sets the field to null.
        /// </summary>
        private WeakHandler autoBrightnessHandler;

        /// <summary>
        /// The first visible row of the notification list, as last reported by OnScroll. While it
        /// is non-zero, notification changes do not rebuild the adapter, so the list stays where
        /// the user scrolled it.
        /// </summary>
        private int firstVisibleListItem;

        public QuickActionViewLayout(Context context) : base(context)
        {
        }

        public QuickActionViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public QuickActionViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        protected QuickActionViewLayout(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Finds the child views, wires the button handlers, fills the notification list once,
        /// subscribes to the notification and setting events that Dispose later removes, and builds
        /// buttonsDataDictionary. The grid itself is left empty until OneTimePopulationWorkAsync
        /// runs.
        /// </summary>
        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");
            // WinXSettingsChanged and the notification refresh both use notificationsContainer,
            // clearAllNotificationsButton and mediaVolumeContainer. These fields must be assigned
            // before either of those can run.
            this.notificationsContainer = this.FindViewById<LinearLayout>(Com.TalmeRex.Launcher.WinX.Resource.Id.notificationsContainer);
            this.clearAllNotificationsButton = this.FindViewById<CustomFontTextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.clearAllNotificationsButton);

            this.mediaVolumeContainer =
                this.FindViewById<LinearLayout>(Com.TalmeRex.Launcher.WinX.Resource.Id.media_volume_container);
            base.Initialize();
            this.notificationManager =
                (NotificationManager)this.MainActivityBase.GetSystemService(Context.NotificationService);
            this.notificationEmptyMessage = this.FindViewById<TextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.notificationEmptyMessage);
            this.listenToNotificationsSwitch = this.FindViewById<IconizedSwitch>(Com.TalmeRex.Launcher.WinX.Resource.Id.switchListenNotifications);
            // Without a notification-listener settings screen on the device, the switch that leads
            // to it has nowhere to go, so it is hidden from the start.
            if (!this.MainActivityBase.PermissionsManager.DoesNotificationListenerIntentExistOnDevice())
            {
                this.listenToNotificationsSwitch.Visibility = ViewStates.Gone;
            }

            this.notificationsList = this.FindViewById<ListView>(Com.TalmeRex.Launcher.WinX.Resource.Id.notificationsList);
            // OnScroll keeps firstVisibleListItem current, and that value gates the adapter
            // rebuilds in NotificationDataList_NotificationDataChangedAsync.
            this.notificationsList.SetOnScrollListener(this);
            this.autoBrightnessOnOffSwitch = this.FindViewById<Switch>(Com.TalmeRex.Launcher.WinX.Resource.Id.autoBrightnessOnOffSwitch);

            this.quickActionGridLayout = this.FindViewById<GridLayout>(Com.TalmeRex.Launcher.WinX.Resource.Id.quickActionGridLayout);
            this.add_quickActions_layout = this.FindViewById<LinearLayout>(Com.TalmeRex.Launcher.WinX.Resource.Id.add_quickActions_layout);
            this.resizeButton = this.FindViewById<CustomFontTextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.notificationCenterResizeButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.resizeButton, this.OnResizeButtonClicked);

            this.editQuickActionsButton =
                this.FindViewById<TextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.editQuickActionsButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.editQuickActionsButton,
                this.OnEditQuickActionsButtonClickedAsync);
            this.doneEditingQuickActionsButton =
                this.FindViewById<TextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.doneEditingQuickActionsButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.doneEditingQuickActionsButton,
                this.OnDoneEditingQuickActionsButtonClickedAsync);
            this.addQuickActionsButton =
                this.FindViewById<TextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.addQuickActionsButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.addQuickActionsButton,
                this.OnAddQuickActionsButtonClickedAsync);
            this.collapseExpandButton =
                this.FindViewById<TextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.collapseExpandButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.collapseExpandButton,
                this.OnCollapseExpandButtonClickedAsync);

            this.compoundButtonControlDictionay = new Dictionary<int, CompoundButtonControl>();

            var inStatusIsOn = this.MainActivityBase.PermissionsManager.IsNotificationServiceTurnedOn();
            // This call must precede any use of DoesButtonQualifyToBeDisplayed, because it sets
            // writePermissionIntentExists, which decides whether rotation lock can be shown.
            this.InitializeBottomBarRelatedView();
            // Initial fill of the notification list. The handler ignores its sender and arguments,
            // so null is passed for both. The notification views it touches have all been found
            // above.
            this.NotificationDataList_NotificationDataChangedAsync(null, null);
            // Both notification subscriptions and the HideNotificationCenterWhenEmptyChanged
            // subscription below are undone in Dispose.
            this.MainActivityBase.NotificationDataList.UpdateNotificationPanel +=
                this.NotificationDataList_UpdateNotificationPanel;
            this.MainActivityBase.NotificationDataList.NotificationDataChangedAsync +=
                this.NotificationDataList_NotificationDataChangedAsync;
            this.notificationSettingsButton =
                this.FindViewById<CustomFontTextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.notificationSettingsButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.notificationSettingsButton,
                this.OnNotificationSettingsButtonClickedAsync);
            BaseUtilities.ConfigureAsyncButtonHandlers(this.clearAllNotificationsButton,
                this.OnDismissNotificationsButtonClickedAsync);
            this.MainActivityBase.LauncherSettings.HideNotificationCenterWhenEmptyChanged +=
                LauncherSettings_HideNotificationCenterWhenEmptyChanged;

            // Each entry's key equals its Id. NameResource and IconResource are string resources:
            // the first gives the button label, the second gives the text placed in ButtonIcon.
            // FullSpan and Latched are not set here, so OneTimePopulationWorkAsync applies
            // whatever ButtonData holds for them.
            this.buttonsDataDictionary = new Dictionary<int, ButtonData>()
            {
                {
                    DoNotDisturbButtonId,
                    new ButtonData()
                    {
                        Id = DoNotDisturbButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.donotdisturb,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxDoNotDisturb
                    }
                },
                {
                    BlueToothButtonId,
                    new ButtonData()
                    {
                        Id = BlueToothButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.bluetooth,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.bluetoothSvg
                    }
                },
                {
                    MobileHotspotId,
                    new ButtonData()
                    {
                        Id = MobileHotspotId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.mobilehotspot,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxRoutesvg
                    }
                },
                {
                    LocationButtonId,
                    new ButtonData()
                    {
                        Id = LocationButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.location,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxLocationsvg
                    }
                },
                {
                    AddWidgetButtonId,
                    new ButtonData()
                    {
                        Id = AddWidgetButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.addWidget,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxWidgetsvg
                    }
                },
                {
                    AddShortcutButtonId,
                    new ButtonData()
                    {
                        Id = AddShortcutButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.addShortcut,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxAddShortcutsvg
                    }
                },
                {
                    CellInfoButtonId,
                    new ButtonData()
                    {
                        Id = CellInfoButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.cellinfo,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxCellInfosvg
                    }
                },
                {
                    FlashLightId,
                    new ButtonData()
                    {
                        Id = FlashLightId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.flashlight,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxFlashLightsvg
                    }
                },
                {
                    LanguagesId,
                    new ButtonData()
                    {
                        Id = LanguagesId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.languages,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxLanguagessvg
                    }
                },
                {
                    ShowAndroidStatusBarButtonId,
                    new ButtonData()
                    {
                        Id = ShowAndroidStatusBarButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.showAndroidStatusBar,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxNotificationssvg
                    }
                },
                {
                    AirplaneModeId,
                    new ButtonData()
                    {
                        Id = AirplaneModeId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.airplaneMode,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxAirplanemodesvg
                    }
                },
                {
                    BrightnessControlButtonId,
                    new ButtonData()
                    {
                        Id = BrightnessControlButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.brightness,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxBrightnesssvg
                    }
                },
                {
                    WifiButtonId,
                    new ButtonData()
                    {
                        Id = WifiButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.wifi,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.wifiSvg
                    }
                },
                {
                    VolumeControlButtonId,
                    new ButtonData()
                    {
                        Id = VolumeControlButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.volume,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxVolume0
                    }
                },
                {
                    BatteryControlButtonId,
                    new ButtonData()
                    {
                        Id = BatteryControlButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.battery,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxBattery0
                    }
                },
                {
                    MemoryControlButtonId,
                    new ButtonData()
                    {
                        Id = MemoryControlButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.memory,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxMemorysvg
                    }
                },
                {
                    RotationLockButtonId,
                    new ButtonData()
                    {
                        Id = RotationLockButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.rotationLock,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxRotationLockOffsvg
                    }
                },
                {
                    NfcButtonId,
                    new ButtonData()
                    {
                        Id = NfcButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.nfc,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxNFCsvg
                    }
                },
                {
                    ContactsButtonId,
                    new ButtonData()
                    {
                        Id = ContactsButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.contacts,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxContactssvg
                    }
                },
                {
                    DataUsageButtonId,
                    new ButtonData()
                    {
                        Id = DataUsageButtonId,
                        NameResource = Com.TalmeRex.Launcher.WinX.Resource.String.dataUsage,
                        IconResource = Com.TalmeRex.Launcher.WinX.Resource.String.winxDataUsageIconsvg
                    }
                }
            };
        }

        /// <summary>
        /// Sets up the controls below the grid. It themes the auto-brightness switch, adds a
        /// media-type VolumeControl to its container, caches whether the write-permission intent
        /// exists, finds the brightness bar and its percentage label, and attaches the switch
        /// handler.
        /// </summary>
        private void InitializeBottomBarRelatedView()
        {
            this.autoBrightnessOnOffSwitch.SetTextColor(ThemeUtilities.MyTextColor);

            // The volume control is created in code rather than found in the layout.
            // WinXSettingsChanged shows its container only in Windows 11 mode, and
            // UpdateBottomBarsValues populates it only in that mode.
            this.mediaVolumeControl = new VolumeControl(this.MainActivityBase)
            {
                AudioType = Utility.AudioType.Media
            };
            this.mediaVolumeContainer.AddView(this.mediaVolumeControl);

            this.writePermissionIntentExists =
                this.MainActivityBase.PermissionsManager.DoesWritePermissionIntentExistOnDevice();
            this.brightnessBar = this.FindViewById<SeekBar>(Com.TalmeRex.Launcher.WinX.Resource.Id.brightnessBar);

            this.brightnessPercentageTextView =
                this.FindViewById<TextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.brightnessPercetageTextView);
            // This subscription is detached and reattached around programmatic changes in
            // UpdateBottomBarsValues, and by the static DisableEvents and EnableEvents.
            this.autoBrightnessOnOffSwitch.CheckedChange += AutoBrightnessOnOffSwitch_CheckedChange;
        }

        /// <summary>
        /// Finds the panel instance through the main activity by the NotificationOverlayMenu id and
        /// detaches its auto-brightness handler. A switch change made while detached does not write
        /// the brightness mode.
        /// </summary>
        public static void DisableEvents()
        {
            var quickActionViewLayout =
                MainActivityBase.MainActivityInstance.FindViewById<QuickActionViewLayout>(Com.TalmeRex.Launcher.WinX.Resource.Id.NotificationOverlayMenu);
            quickActionViewLayout.DisableCheckStateChangeEvents();
        }

        /// <summary>
        /// Counterpart to DisableEvents. Each call adds one subscription without checking for an
        /// existing one, so calls must pair with DisableEvents to avoid the handler running twice
        /// per change.
        /// </summary>
        public static void EnableEvents()
        {
            var quickActionViewLayout =
                MainActivityBase.MainActivityInstance.FindViewById<QuickActionViewLayout>(Com.TalmeRex.Launcher.WinX.Resource.Id.NotificationOverlayMenu);
            quickActionViewLayout.EnableCheckStateChangeEvents();
        }

        /// <summary>
        /// The switch is looked up again before detaching, so the field is refreshed from the view
        /// tree. The null check covers a layout without that switch.
        /// </summary>
        private void DisableCheckStateChangeEvents()
        {
            this.autoBrightnessOnOffSwitch = this.FindViewById<Switch>(Com.TalmeRex.Launcher.WinX.Resource.Id.autoBrightnessOnOffSwitch);
            if (this.autoBrightnessOnOffSwitch != null)
            {
                this.autoBrightnessOnOffSwitch.CheckedChange -= AutoBrightnessOnOffSwitch_CheckedChange;
            }
        }

        private void EnableCheckStateChangeEvents()
        {
            if (this.autoBrightnessOnOffSwitch != null)
            {
                this.autoBrightnessOnOffSwitch.CheckedChange += AutoBrightnessOnOffSwitch_CheckedChange;
            }
        }

        /// <summary>
        /// Writes the switch state as the system brightness mode. If the write succeeded, it posts
        /// a check one second later that reconciles the switch with the mode that actually took
        /// effect. Without write permission, TrySetAutoBrightnessMode returns false and nothing
        /// else happens.
        /// </summary>
        private void AutoBrightnessOnOffSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var trySetAutoBrightnessResult = this.TrySetAutoBrightnessMode(this.autoBrightnessOnOffSwitch.Checked);
            if (trySetAutoBrightnessResult)
            {
                if (this.autoBrightnessHandler == null)
                {
                    // The runnable is built once, on the first successful change, and the same
                    // instance is reused for every later post. Any exception inside it is ignored.
                    Action runnable = () =>
                    {
                        try
                        {
                            var isAutoModeOn = this.IsAutoBrightnessModeOn();
                            // If the switch asked for automatic mode but the system still reports
                            // manual, the switch is turned back off. That raises this handler
                            // again, which writes manual mode. Otherwise the bar, label and switch
                            // are refreshed from the current values.
                            if ((e.IsChecked) && (!isAutoModeOn))
                            {
                                this.autoBrightnessOnOffSwitch.Checked = false;
                            }
                            else
                            {
                                this.UpdateBottomBarsValues();
                            }
                        }
                        catch
                        {
                        }
                    };
                    this.autoBrightnessHandler = new WeakHandler(runnable);
                }

                // Each successful change posts the check again, with a delay of 1000 ms.
                this.autoBrightnessHandler.PostDelayed(1000);
            }
        }

        /// <summary>
        /// Any change of the switch, on or off, opens the system notification-listener settings. If
        /// no activity can start, the given message is shown. The handler is attached only inside
        /// OneTimePopulationWorkAsync.
        /// </summary>
        private void ListenToNotificationsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            this.MainActivityBase.TryStartActivity(new Intent(Android.Provider.Settings.ActionNotificationListenerSettings), Resource.String.notificationAccessHasNotBeenGranted);
        }

        /// <summary>
        /// Shows either the switch that requests notification access or the list, depending on
        /// whether the listener service is on. The empty message appears only when access is
        /// granted and the list is empty. After that, it re-applies the hide-when-empty rule to the
        /// whole container.
        /// </summary>
        private void UpdateNotificationViewControlsVisibility()
        {
            bool isNotificationAccessible = this.MainActivityBase.PermissionsManager.IsNotificationServiceTurnedOn();
            
            if (!isNotificationAccessible)
            {
                this.listenToNotificationsSwitch.Visibility = ViewStates.Visible;
                this.notificationsList.Visibility = ViewStates.Gone;
                // The switch is forced unchecked while access is missing, so the next tap is
                // always a change and reaches the settings handler.
                this.listenToNotificationsSwitch.Checked = false;
                this.notificationEmptyMessage.Visibility = ViewStates.Gone;
            }
            else
            {
                var notificationListEmpty = this.MainActivityBase.NotificationDataList.IsNotificationListEmpty;
                this.notificationEmptyMessage.Visibility = notificationListEmpty
                    ? ViewStates.Visible
                    : ViewStates.Gone;
                this.notificationsList.Visibility = ViewStates.Visible;
                this.listenToNotificationsSwitch.Visibility = ViewStates.Gone;
            }

            LauncherSettings_HideNotificationCenterWhenEmptyChanged(null, null);
        }

        /// <summary>
        /// Hides the notification container only when all three hold: the hide-when-empty setting
        /// is on, the list is empty, and notification access is granted. If any one is false, the
        /// container is shown. Called both on the setting's change event and, with null arguments,
        /// from UpdateNotificationViewControlsVisibility.
        /// </summary>
        private void LauncherSettings_HideNotificationCenterWhenEmptyChanged(object sender, EventArgs e)
        {
            if (this.MainActivityBase.LauncherSettings.HideNotificationCenterWhenEmpty)
            {
                if (this.MainActivityBase.NotificationDataList.IsNotificationListEmpty)
                {
                    var isNotificationAccessible = this.MainActivityBase.PermissionsManager.IsNotificationServiceTurnedOn();
                    if (isNotificationAccessible)
                    {
                        this.notificationsContainer.Visibility = ViewStates.Gone;
                        return;
                    }
                }
            }

            this.notificationsContainer.Visibility = ViewStates.Visible; 
        }

        
        /// <summary>
        /// Opens the resize dialog for this panel. After the press effect, it builds a new
        /// ResizeControl wrapped in a TransparentDialogFragment and shows it under a fixed tag. If
        /// anything fails, a toast is shown and the exception is reported.
        /// </summary>
        public async void OnResizeButtonClicked(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            try
            {
                string dialogFragmentTag = "QuickActionViewResize_fragment";

                // A previous dialog's control is disposed first, so only one ResizeControl is held
                // at a time.
                this.resizeControl?.Dispose();

                this.resizeControl = new ResizeControl(this.MainActivityBase);
                this.dialogFrag = new TransparentDialogFragment(this.resizeControl);
                // The control receives this layout, which implements IResizableControl.
                // OnPressUpArrow, OnPressDownArrow, OnResetSize and OnDialogDismiss are the
                // callbacks that act on the notification height.
                this.resizeControl.Initialize(this);
                this.dialogFrag.Show(this.MainActivityBase.FragmentManager, dialogFragmentTag);
            }
            catch (System.Exception exception)
            {
                BaseUtilities.ShowToast(this.MainActivityBase, Resource.String.notificationResizingFailed, ToastLength.Long);
                BaseUtilities.SendEmailForBenignException(this.MainActivityBase, exception,
                    "Error during QuickActionViewResizeButtonClick");
            }
        }

        /// <summary>
        /// Clears the recorded scroll position, so the next data change rebuilds the adapter even
        /// if the list had been scrolled.
        /// </summary>
        private void NotificationDataList_UpdateNotificationPanel(object sender, EventArgs e)
        {
            this.firstVisibleListItem = 0;
        }

        /// <summary>
        /// Rebuilds the notification list from NotificationDataList. It returns at once if this
        /// view is disposed. It builds the sorted list on the calling thread, then swaps the
        /// adapter on the UI thread. Errors in either part are logged and otherwise ignored.
        /// </summary>
        private async Task NotificationDataList_NotificationDataChangedAsync(object sender, AppPackageListEventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            await Task.Delay(0);
            try
            {
                // Keeps only the entries that hold at least one notification and orders them
                // newest first by When. ToList materializes the result before the UI-thread lambda
                // captures it. For example, entries with When values 10, 30 and 20, all with
                // notifications, become the order 30, 20, 10.
                var valuesList = this.MainActivityBase.NotificationDataList.NotificationDictionary.Values
                    .Where(t => t.Notifications != null && t.Notifications.Count > 0)
                    .OrderByDescending(t => t.When)
                    .ToList();
                
                this.MainActivityBase.RunOnUiThread(() =>
                {
                    // Only while the list shows its first row. A scrolled list keeps its old
                    // adapter, so the user's position is not reset under them.
                    // OneTimePopulationWorkAsync and UpdateNotificationPanel reset the position to
                    // zero.
                    if (this.firstVisibleListItem == 0)
                    {
                        var existingAdapter = this.adapter;
                        try
                        {
                            this.adapter = new NotificationListAdapter(valuesList);
                            this.notificationsList.Adapter = this.adapter;
                            // The clear-all button appears only when at least one entry remains.
                            this.clearAllNotificationsButton.Visibility = valuesList.Count > 0
                                ? ViewStates.Visible
                                : ViewStates.Gone;
                            this.UpdateNotificationViewControlsVisibility();
                        }
                        catch (System.Exception ex)
                        {
                            Log.Error(TAG, $"NotificationDataList_NotificationDataChangedAsync Exception: {ex}");
                        }
                        finally
                        {
                            try
                            {
                                // The old adapter is disposed only after the new one has been
                                // attached, and even if attaching failed. Errors from disposing
                                // are ignored.
                                existingAdapter?.Dispose();
                            }
                            catch
                            {
                            }
                        }
                    }
                });
            }
            catch (System.Exception ex)
            {
                Log.Error(TAG, $"NotificationDataList_NotificationDataChangedAsync2 Exception: {ex}");
            }
        }

        /// <summary>
        /// Re-reads the screen brightness and auto mode and pushes them into the controls without
        /// writing anything back. For example, a brightness of 60 percent sets the bar to 60 and
        /// shows "60%" on both the label and the brightness quick action, if that button is in the
        /// grid.
        /// </summary>
        public void UpdateBottomBarsValues()
        {
            var brightnessScreenPercentage = BaseUtilities.GetScreenBrightnessPercentage(this.MainActivityBase);
            var brightnessPercentageText = $"{brightnessScreenPercentage}%";
            if (this.compoundButtonControlDictionay.TryGetValue(BrightnessControlButtonId, out var brightnessButton))
            {
                brightnessButton.ButtonText = brightnessPercentageText;
            }

            // The seek-bar listener is removed while Progress is set. Otherwise OnProgressChanged
            // would write the brightness, which calls this method again.
            this.brightnessBar.SetOnSeekBarChangeListener(null);
            this.brightnessBar.Progress = brightnessScreenPercentage;
            this.brightnessBar.SetOnSeekBarChangeListener(this);
            this.brightnessPercentageTextView.Text = brightnessPercentageText;

            // Same guard for the switch: setting Checked here must not trigger a write of the
            // brightness mode.
            this.autoBrightnessOnOffSwitch.CheckedChange -= AutoBrightnessOnOffSwitch_CheckedChange;
            this.autoBrightnessOnOffSwitch.Checked = this.IsAutoBrightnessModeOn();
            this.autoBrightnessOnOffSwitch.CheckedChange += AutoBrightnessOnOffSwitch_CheckedChange;
            if ((this.mediaVolumeControl != null) && (this.MainActivityBase.LauncherSettings.IsWindows11Mode))
            {
                this.mediaVolumeControl.Populate();
            }
        }

        /// <summary>
        /// Handles a tap on any quick action button. It reads the action id from the button's Tag.
        /// In edit mode the tap removes that action from the selection and repopulates the grid.
        /// Otherwise the tap opens or toggles the matching feature, and any exception ends in a
        /// toast, with a report for every action except the status bar.
        /// </summary>
        private async void OnButtonClick(object sender, EventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            int buttonId;
            try
            {
                // A missing or non-integer Tag is logged and the tap is ignored.
                buttonId = (int)button.Tag;
            }
            catch (System.Exception exception)
            {
                var errorMessage = $"OnButtonClick Exception: {exception}";
                Log.Error(TAG, errorMessage);
                return;
            }

            // An id no longer in the grid dictionary, for example after a repopulation during the
            // press effect, is ignored.
            if (!this.compoundButtonControlDictionay.TryGetValue(buttonId, out var buttonControl))
            {
                return;
            }

            // Removal: the selection is changed in place and handed back to
            // SetSelectedQuickActions. Since at least one action is now unselected, the add button
            // is shown. The grid is then rebuilt from scratch.
            if (buttonControl.EditMode)
            {
                this.MainActivityBase.LauncherSettings.SelectedQuickActions.Remove(buttonId);
                this.MainActivityBase.LauncherSettings.SetSelectedQuickActions(
                    this.MainActivityBase.LauncherSettings.SelectedQuickActions);
                this.addQuickActionsButton.Visibility = ViewStates.Visible;
                this.compoundButtonControlDictionay.Clear();
                this.populated = false;
                await this.OneTimePopulationWorkAsync();
                return;
            }

            // Set to false only for the status bar case. That case's failures show the toast
            // without sending a report.
            var emailError = true;
            try
            {
                switch (buttonId)
                {
                    case BlueToothButtonId:
                        GoToBluetoothSettings(this.MainActivityBase);
                        break;
                    case MobileHotspotId:
                        QuickActionViewLayout.OpenMobileHotSpotSettings(this.MainActivityBase);
                        break;
                    case LocationButtonId:
                        await WindowsTaskBarLayoutBase.OnButtonClickAsync(Resource.Id.locationMenuButton);
                        break;
                    case CellInfoButtonId:
                        await WindowsTaskBarLayoutBase.OnButtonClickAsync(Resource.Id.CellSignalDialog);
                        break;
                    case AddWidgetButtonId:
                        ((MainActivity)this.MainActivityBase).WindowsTaskBar.SelectWidget();
                        break;
                    case AddShortcutButtonId:
                        this.MainActivityBase.AppService.AddShortcut();
                        break;
                    case LanguagesId:
                        await WindowsTaskBarLayoutBase.OnButtonClickAsync(Resource.Id.languagesMenuButton);
                        break;
                    case ShowAndroidStatusBarButtonId:
                        emailError = false;
                        QuickActionViewLayout.ExpandAndroidStatusBar(this.MainActivityBase);
                        break;
                    case FlashLightId:
                        QuickActionViewLayout.FlashlightToggleAsync(this.MainActivityBase, buttonControl);
                        break;
                    case RotationLockButtonId:
                        QuickActionViewLayout.RotationLockToggle(this.MainActivityBase, buttonControl);
                        break;
                    case DataUsageButtonId:
                        var dataUsageIntent = new Intent("android.settings.DATA_USAGE_SETTINGS");
                        this.MainActivityBase.TryStartActivity(dataUsageIntent);
                        break;
                    case ContactsButtonId:
                        ((MainActivity)this.MainActivityBase).WindowsTaskBar.ShowContacts();
                        break;
                    case NfcButtonId:
                        // This settings panel action exists from Android 10 onward, matching the
                        // API check in DoesButtonQualifyToBeDisplayed.
                        var nfcIntent = new Intent("android.settings.panel.action.NFC");
                        this.MainActivityBase.TryStartActivity(nfcIntent);
                        break;
                    case AirplaneModeId:
                        this.MainActivityBase.LauncherWifiService.LaunchAirplanModeSettings();
                        break;
                    case BrightnessControlButtonId:
                        ((MainActivity)this.Context).TryStartActivityForResult(
                            new Intent(Android.Provider.Settings.ActionDisplaySettings),
                            0, Resource.String.notificationAccessHasNotBeenGranted, null);
                        break;
                    case DoNotDisturbButtonId:
                        this.ToggleDoNotDisturbFeature(buttonControl);
                        break;
                    case WifiButtonId:
                        await WindowsTaskBarLayoutBase.OnButtonClickAsync(Resource.Id.WifiDialog);
                        break;
                    case VolumeControlButtonId:
                        await WindowsTaskBarLayoutBase.OnButtonClickAsync(Resource.Id.VolumeDialog);
                        break;
                    case BatteryControlButtonId:
                        await WindowsTaskBarLayoutBase.OnButtonClickAsync(Resource.Id.PowerDialog);
                        break;
                    case MemoryControlButtonId:
                        await WindowsTaskBarLayoutBase.OnButtonClickAsync(Resource.Id.memoryMenuButton);
                        break;
                }
            }
            catch (System.Exception exception)
            {
                if (emailError)
                {
                    BaseUtilities.SendEmailForBenignException(this.MainActivityBase, exception,
                        $"QuickActionViewLayout.OnButtonClick, {nameof(buttonId)}={buttonId}");
                }

                BaseUtilities.ShowToast(this.MainActivityBase, Resource.String.notificationAccessHasNotBeenGranted, ToastLength.Long);
            }
        }

        /// <summary>
        /// Opens the Bluetooth settings screen. If the standard settings action cannot start, it
        /// falls back to an explicit BluetoothSettings component in the system settings package,
        /// launched as a new task. The given message is shown if that also fails.
        /// </summary>
        public static void GoToBluetoothSettings(MainActivityBase mainActivity)
        {
            var activityCreated = mainActivity.TryStartActivityForResult(
                new Intent(Android.Provider.Settings.ActionBluetoothSettings), 0);
            if (!activityCreated)
            {
                var bluetoothIntent = new Intent(Intent.ActionMain, null);
                bluetoothIntent.AddCategory(Intent.CategoryLauncher);
                var componentName = new ComponentName("com.android.settings",
                    "com.android.settings.bluetooth.BluetoothSettings");
                bluetoothIntent.SetComponent(componentName);
                bluetoothIntent.SetFlags(ActivityFlags.NewTask);
                mainActivity.TryStartActivity(bluetoothIntent, Resource.String.notificationAccessHasNotBeenGranted);
            }
        }

        /// <summary>
        /// Enters edit mode. It shows the add/done row, hides the edit button and switches every
        /// button to edit mode, so that a tap removes the action.
        /// </summary>
        private async void OnEditQuickActionsButtonClickedAsync(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            this.add_quickActions_layout.Visibility = ViewStates.Visible;
            this.editQuickActionsButton.Visibility = ViewStates.Gone;

            foreach (var buttonControl in this.compoundButtonControlDictionay.Values)
            {
                buttonControl.EditMode = true;
            }

            var selectedQuickActions = this.MainActivityBase.LauncherSettings.SelectedQuickActions;
            // The add button is hidden once all twenty actions are selected, because the add menu
            // would then have nothing to offer.
            this.addQuickActionsButton.Visibility = selectedQuickActions.Count == this.buttonsDataDictionary.Count
                ? ViewStates.Gone
                : ViewStates.Visible;
        }

        /// <summary>
        /// Leaves edit mode by reversing the three changes made on entering it. The Visibility
        /// setter also calls this, with null sender and arguments, when the panel is hidden.
        /// </summary>
        private async void OnDoneEditingQuickActionsButtonClickedAsync(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            this.add_quickActions_layout.Visibility = ViewStates.Gone;
            this.editQuickActionsButton.Visibility = ViewStates.Visible;
            foreach (var buttonControl in this.compoundButtonControlDictionay.Values)
            {
                buttonControl.EditMode = false;
            }
        }

        private async void OnNotificationSettingsButtonClickedAsync(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            // The window is docked to the left in right-to-left layouts and to the right
            // otherwise.
            var affiliation = this.MainActivityBase.DeviceConstants.IsRtl
                ? DesktopAffiliation.Left
                : DesktopAffiliation.Right;
            await this.MainActivityBase.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize",
                affiliation,
                VolumeControlButtonId);
        }

        private async void OnDismissNotificationsButtonClickedAsync(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            // Clears every notification held by NotificationDataList. The press effect has already
            // run on the tapped view.
            this.MainActivityBase.NotificationDataList.ClearNotificationDataList();
        }

        private async void OnCollapseExpandButtonClickedAsync(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            // Flips the stored collapsed setting, then reads it back to lay out the grid, so the
            // view always matches what was stored.
            this.MainActivityBase.LauncherSettings.UpdateQuickActionCollapsedSetting(
                !this.MainActivityBase.LauncherSettings.QuickActionCollapsed);
            this.UpdateQuickAccessView(this.MainActivityBase.LauncherSettings.QuickActionCollapsed);
        }

        /// <summary>
        /// Sets the toggle label, then shows or hides grid children. When collapsed, only the first
        /// three children (indices 0 to 2) stay visible. For example, with eight buttons, indices 3
        /// to 7 become Gone. When expanded, all children are made visible.
        /// </summary>
        private void UpdateQuickAccessView(bool collapsed)
        {
            this.collapseExpandButton.Text =
                this.MainActivityBase.GetString(collapsed
                    ? Com.TalmeRex.Launcher.WinX.Resource.String.expand
                    : Com.TalmeRex.Launcher.WinX.Resource.String.collapse);
            var childCount = this.quickActionGridLayout.ChildCount;
            for (var index = 0; index < childCount; index++)
            {
                var child = this.quickActionGridLayout.GetChildAt(index);
                if (collapsed && index > 2)
                {
                    child.Visibility = ViewStates.Gone;
                }
                else
                {
                    child.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Decides whether an action can work on this device, based on hardware features,
        /// permission helpers and the presence of the settings intents it opens. Both the grid
        /// population and the add menu use it, so a stored action that stops qualifying is hidden
        /// without being removed from the selection.
        /// </summary>
        private bool DoesButtonQualifyToBeDisplayed(int buttonId)
        {
            switch (buttonId)
            {
                case DoNotDisturbButtonId:
                    return this.MainActivityBase.PermissionsManager.DoesDoNotDisturbIntentExistOnDevice();
                case BlueToothButtonId:
                    return this.MainActivityBase.PermissionsManager.IsBluetoothFeatureAvailable();
                case DataUsageButtonId:
                    return this.MainActivityBase.PermissionsManager.DoesDataUsageSettingsIntentExistOnDevice();
                case NfcButtonId:
                    // Requires Android 10 or later, since the NFC button opens the Android 10
                    // settings panel, and an NFC adapter on the device.
                    return Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                           this.MainActivityBase.LauncherWifiService.IsNFCAvailableOnDevice();
                case RotationLockButtonId:
                    // Rotation lock writes system settings, so it depends on the write-permission
                    // intent checked during initialization.
                    return this.writePermissionIntentExists;
                case FlashLightId:
                    return this.MainActivityBase.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFlash);
                case ShowAndroidStatusBarButtonId:
                    return true;
                case BrightnessControlButtonId:
                    return this.MainActivityBase.PermissionsManager.DoesDisplaySettingsIntentExistOnDevice();
                case MobileHotspotId:
                case CellInfoButtonId:
                    // Both hotspot and cell info fall through to the telephony feature check.
                    return this.MainActivityBase.PermissionsManager.IsTelephonyFeatureAvailable();
                case AirplaneModeId:
                    return this.MainActivityBase.PermissionsManager.DoesWirelessIntentExistOnDevice();
                case AddShortcutButtonId:
                    return this.MainActivityBase.PermissionsManager.DoesPickShortcutIntentExistOnDevice();
                case AddWidgetButtonId:
                    return this.MainActivityBase.PermissionsManager.DoesPickWidgetIntentExistOnDevice();
                // Location, languages, Wi-Fi, volume, battery, memory and contacts are always
                // offered.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Shows a popup of actions the user could still add: those not already selected that also
        /// qualify on this device. Picking one appends its id to the selection, stores it and
        /// rebuilds the grid.
        /// </summary>
        private async void OnAddQuickActionsButtonClickedAsync(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            var menu = new IconizedMenu(this.MainActivityBase, button);

            var selectedQuickActions = this.MainActivityBase.LauncherSettings.SelectedQuickActions;
            List<PopupMenuItemDataBase> menuItemList = new List<PopupMenuItemDataBase>();

            foreach (var quickActionId in this.buttonsDataDictionary.Keys)
            {
                if (selectedQuickActions.Contains(quickActionId))
                {
                    continue;
                }

                if (!this.DoesButtonQualifyToBeDisplayed(quickActionId))
                {
                    continue;
                }

                var quickActionData = this.buttonsDataDictionary[quickActionId];
                var menuItem = new PopupMenuItemDataStatic()
                {
                    ResourceId = quickActionId,
                    Title = this.MainActivityBase.GetString(quickActionData.NameResource),
                    IconText = this.MainActivityBase.GetString(quickActionData.IconResource)
                };
                menuItemList.Add(menuItem);
            }

            menu.Inflate(menuItemList);

            // The clicked item's ItemId is appended to the selection. The grid dictionary is
            // cleared and populated reset, so the new button is built along with the existing
            // ones.
            menu.SetMenuItemClickedEventHandler(new System.EventHandler(
                (object b, System.EventArgs p) =>
                {
                    var popupMenuItemControl = (PopupMenuItemControl)b;
                    var addedQuickActions = this.MainActivityBase.LauncherSettings.SelectedQuickActions;
                    addedQuickActions.Add(popupMenuItemControl.ItemId);

                    this.MainActivityBase.LauncherSettings.SetSelectedQuickActions(addedQuickActions);
                    this.compoundButtonControlDictionay.Clear();
                    this.populated = false;
                    if (addedQuickActions.Count == this.buttonsDataDictionary.Count)
                    {
                        this.addQuickActionsButton.Visibility = ViewStates.Gone;
                    }

                    // The repopulation is started without being awaited.
                    this.OneTimePopulationWorkAsync();
                }));
            menu.Show();
        }

        /// <summary>
        /// Opens the tethering settings screen through an explicit component in the system settings
        /// package. It first requires the phone call permission; if that is missing, it shows a
        /// formatted message instead.
        /// </summary>
        public static void OpenMobileHotSpotSettings(MainActivityBase mainActivity)
        {
            if (!mainActivity.PermissionsManager.CheckPhoneCallPermission(PermissionsManager.CallPermissionRequestId))
            {
                string callErrorMessage = string.Format(
                    mainActivity.GetString(Com.TalmeRex.Launcher.WinX.Resource.String.permissionNotGranted),
                    "'Make and manage phone calls'");
                BaseUtilities.ShowToast(mainActivity, callErrorMessage, ToastLength.Long);
            }
            else
            {
                var mobileHotSpotIntent = new Intent(Intent.ActionCall, null);
                mobileHotSpotIntent.AddCategory(Intent.CategoryLauncher);
                ComponentName mobileHotSpotComponentName = new ComponentName("com.android.settings",
                    "com.android.settings.TetherSettings");
                mobileHotSpotIntent.SetComponent(mobileHotSpotComponentName);
                mobileHotSpotIntent.SetFlags(ActivityFlags.NewTask);
                mainActivity.TryStartActivityForResult(mobileHotSpotIntent, 0,
                    Resource.String.notificationAccessHasNotBeenGranted, "MobileHotspotId", true);
            }
        }

        /// <summary>
        /// Toggles the torch through the device Flashlight API and uses the button's Latched state
        /// as the record of whether the light is on. Without camera permission it only shows a
        /// message.
        /// </summary>
        public static async Task FlashlightToggleAsync(MainActivityBase mainActivity,
            CompoundButtonControl flashlightButtonControl)
        {
            if (!mainActivity.PermissionsManager.CheckCameraPermission(PermissionsManager.CameraPermissionRequestIdFromFlashlightQuickAction))
            {
                string callErrorMessage = string.Format(
                    mainActivity.GetString(Com.TalmeRex.Launcher.WinX.Resource.String.permissionNotGranted),
                    "'Access Camera'");
                BaseUtilities.ShowToast(mainActivity, callErrorMessage, ToastLength.Long);
            }
            else
            {
                if (flashlightButtonControl.Latched)
                {
                    await Flashlight.TurnOffAsync();
                    flashlightButtonControl.ButtonIcon =
                        mainActivity.GetString(Com.TalmeRex.Launcher.WinX.Resource.String.winxFlashLightOff);
                }
                else
                {
                    await Flashlight.TurnOnAsync();
                    flashlightButtonControl.ButtonIcon =
                        mainActivity.GetString(Com.TalmeRex.Launcher.WinX.Resource.String.winxFlashLightsvg);
                }

                // The latch flips only after the on or off call has completed without throwing, so
                // a failed call leaves the recorded state unchanged.
                flashlightButtonControl.Latched = !flashlightButtonControl.Latched;
            }
        }

        /// <summary>
        /// Toggles do-not-disturb through the notification manager. If the permission check fails,
        /// it returns without changes. Any exception produces a toast, and the latch stays as it
        /// was.
        /// </summary>
        private void ToggleDoNotDisturbFeature(CompoundButtonControl buttonControl)
        {
            try
            {
                if (!this.MainActivityBase.PermissionsManager.CheckDontDisurbPermission(PermissionsManager.DoNotDisturbPermissionRequestId))
                {
                    return;
                }

                Utility.BaseUtilities.UpdateDoNotDisturbMode(this.notificationManager, !buttonControl.Latched);
                // The icon is chosen from the state before the flip. A latched button (currently
                // on) is being turned off, so it gets the off icon.
                var iconResource = buttonControl.Latched
                    ? Com.TalmeRex.Launcher.WinX.Resource.String.winxDoNotDisturbOff
                    : Com.TalmeRex.Launcher.WinX.Resource.String.winxDoNotDisturb;
                buttonControl.ButtonIcon = this.MainActivityBase.GetString(iconResource);
                buttonControl.Latched = !buttonControl.Latched;
            }
            catch
            {
                BaseUtilities.ShowToast(this.MainActivityBase, Resource.String.ToggleDoNotDisturbFailed, ToastLength.Long);
            }
        }


        private void UpdateLatchingStatusOfNfcButton(CompoundButtonControl nfcButton)
        {
            nfcButton.Latched = this.MainActivityBase.LauncherWifiService.IsNFCModeOn();
        }

        /// <summary>
        /// Latched mirrors the current do-not-disturb mode: on gives the do-not-disturb icon, off
        /// gives the off icon. This is the same mapping ToggleDoNotDisturbFeature ends with.
        /// </summary>
        private void UpdateLatchingStatusOfDoNotDisturbButton(CompoundButtonControl doNotDisturbButton)
        {
            doNotDisturbButton.Latched =
                Utility.BaseUtilities.IsDoNotDisturbModeOn(this.notificationManager);
            doNotDisturbButton.ButtonIcon =
                this.MainActivityBase.GetString(doNotDisturbButton.Latched
                    ? Com.TalmeRex.Launcher.WinX.Resource.String.winxDoNotDisturb
                    : Com.TalmeRex.Launcher.WinX.Resource.String.winxDoNotDisturbOff);
        }

        /// <summary>
        /// Latched means rotation is locked, matching how OneTimePopulationWorkAsync derives it
        /// from accelerometer_rotation being 0. Without write permission it returns silently; any
        /// exception produces a toast.
        /// </summary>
        private static void RotationLockToggle(MainActivityBase mainActivity,
            CompoundButtonControl rotationLockButtonControl)
        {
            try
            {
                if (!mainActivity.PermissionsManager.CheckSystemWritePermission())
                {
                    return;
                }

                if (rotationLockButtonControl.Latched)
                {
                    QuickActionViewLayout.SetRotationLockStatus(mainActivity, false);
                    rotationLockButtonControl.ButtonIcon =
                        mainActivity.GetString(
                            Com.TalmeRex.Launcher.WinX.Resource.String.winxRotationLockOn);
                }
                else
                {
                    QuickActionViewLayout.SetRotationLockStatus(mainActivity, true);
                    rotationLockButtonControl.ButtonIcon =
                        mainActivity.GetString(
                            Com.TalmeRex.Launcher.WinX.Resource.String.winxRotationLockOffsvg);
                }

                rotationLockButtonControl.Latched = !rotationLockButtonControl.Latched;
            }
            catch
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.ToggleRotationLockFailed, ToastLength.Long);
            }
        }

        /// <summary>
        /// Opens the system notification shade by reflection. It looks up expandNotificationsPanel
        /// on StatusBarManager by name and invokes it on the status bar service. If the method
        /// cannot be found or invoked, the exception reaches OnButtonClick.
        /// </summary>
        public static void ExpandAndroidStatusBar(MainActivityBase mainActivity)
        {
            var statusBarService = (StatusBarManager)mainActivity.GetSystemService("statusbar");
            var statusBarManager = Class.ForName("android.app.StatusBarManager");
            var expandNotificationsPanel = statusBarManager.GetMethod("expandNotificationsPanel");
            expandNotificationsPanel.Invoke(statusBarService);
        }

        /// <summary>
        /// Android stores the brightness mode as 1 for automatic and 0 for manual.
        /// </summary>
        private bool IsAutoBrightnessModeOn()
        {
            return BaseUtilities.GetSystemInt(this.MainActivityBase, "screen_brightness_mode", 1) == 1;
        }

        /// <summary>
        /// Writes automatic (1) or manual (0) to screen_brightness_mode. It returns false only when
        /// the write permission check fails; in that case nothing is written.
        /// </summary>
        private bool TrySetAutoBrightnessMode(bool auto)
        {
            if (!this.MainActivityBase.PermissionsManager.CheckSystemWritePermission())
            {
                return false;
            }

            var name = "screen_brightness_mode";

            if (auto)
            {
                Settings.System.PutInt(this.MainActivityBase.ContentResolver, name, 1);
            }
            else
            {
                Settings.System.PutInt(this.MainActivityBase.ContentResolver, name, 0);
            }

            return true;
        }

        /// <summary>
        /// Locking sets user_rotation to the display's current rotation (the Surface rotation
        /// values 0 to 3) and turns off accelerometer rotation, so the screen stays as it is now.
        /// Unlocking only turns accelerometer rotation back on.
        /// </summary>
        private static void SetRotationLockStatus(MainActivityBase mainActivity, bool lockTheScreen)
        {
            if (lockTheScreen)
            {
                int rotation =
                    Convert.ToInt32(((Activity)mainActivity).WindowManager.DefaultDisplay.Rotation);
                Settings.System.PutInt(mainActivity.ContentResolver, "user_rotation", rotation);
                Settings.System.PutInt(mainActivity.ContentResolver, "accelerometer_rotation", 0);
            }
            else
            {
                Settings.System.PutInt(mainActivity.ContentResolver, "accelerometer_rotation", 1);
            }
        }

        protected override int RecurringIntervalInMilliSeconds => 0;

        /// <summary>
        /// Refreshes the notification list and marks notifications read. If populated is false, it
        /// rebuilds the grid from the stored selection. On every call it then refreshes the latch
        /// states and icons, the collapsed layout and the brightness controls, so reopening the
        /// panel reflects changes made outside the launcher.
        /// </summary>
        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");

            await Task.Delay(0);
            // The access switch handler is detached while the list refreshes. That refresh can set
            // the switch unchecked, which must not be taken as a tap that opens the settings
            // screen.
            this.listenToNotificationsSwitch.CheckedChange -= this.ListenToNotificationsSwitch_CheckedChange;
            // Starting from the top row lets the refresh rebuild the adapter even if the list was
            // left scrolled.
            this.firstVisibleListItem = 0;
            this.NotificationDataList_NotificationDataChangedAsync(null, null);
            this.listenToNotificationsSwitch.CheckedChange += this.ListenToNotificationsSwitch_CheckedChange;
            this.MainActivityBase.NotificationDataList.MarkNotificationsRead();

            if (!this.populated)
            {
                DisposeExistingQuickActionGridLayoutChildren();

                var selectedQuickActions = this.MainActivityBase.LauncherSettings.SelectedQuickActions;
                // Buttons are added in the order the ids are stored, which sets their grid order.
                // That order is also what the collapsed view's first three positions depend on.
                foreach (var quickActionId in selectedQuickActions)
                {
                    if (!this.DoesButtonQualifyToBeDisplayed(quickActionId))
                    {
                        continue;
                    }

                    // Every stored id must be a key of buttonsDataDictionary, because the indexer
                    // throws for an unknown key.
                    var buttonData = this.buttonsDataDictionary[quickActionId];

                    // Skips an id whose button already exists, so a duplicate id in the selection
                    // adds only one button.
                    if (this.compoundButtonControlDictionay.ContainsKey(buttonData.Id))
                    {
                        continue;
                    }

                    // A button created while editing is in progress (edit button hidden) starts in
                    // edit mode like the others.
                    var button = new CompoundButtonControl(this.MainActivityBase)
                    {
                        Orientation = Orientation.Vertical,
                        ButtonIcon = this.MainActivityBase.GetString(buttonData.IconResource),
                        ButtonText = this.MainActivityBase.GetString(buttonData.NameResource),
                        EditMode = this.editQuickActionsButton.Visibility == ViewStates.Gone
                    };
                    this.compoundButtonControlDictionay.Add(buttonData.Id, button);
                    button.Tag = buttonData.Id;
                    BaseUtilities.ConfigureAsyncButtonHandlers(button, this.OnButtonClick);
                    this.quickActionGridLayout.AddView(button);
                    var buttonLayoutParams = (GridLayout.LayoutParams)button.LayoutParameters;
                    var margin = this.MainActivityBase.DeviceConstants.TinyMargin;
                    buttonLayoutParams.SetMargins(margin, margin, margin, margin);
                    button.LayoutParameters = buttonLayoutParams;
                    if (buttonData.FullSpan)
                    {
                        // A width of -1 is the Android match-parent value, so a full-span button
                        // fills the grid row.
                        button.SetWidth(-1);
                    }

                    button.Latched = buttonData.Latched;
                }
            }

            // Set even when the rebuild was skipped, so later calls only refresh states until the
            // selection changes again.
            this.populated = true;

            if (this.compoundButtonControlDictionay.TryGetValue(RotationLockButtonId, out var rotationLockButton))
            {
                // accelerometer_rotation 0 means auto-rotate is off, which this panel shows as a
                // latched (locked) rotation button.
                rotationLockButton.Latched =
                    BaseUtilities.GetSystemInt(this.MainActivityBase, "accelerometer_rotation") == 0;
                rotationLockButton.ButtonIcon = this.MainActivityBase.GetString(rotationLockButton.Latched
                    ? Com.TalmeRex.Launcher.WinX.Resource.String.winxRotationLockOffsvg
                    : Com.TalmeRex.Launcher.WinX.Resource.String.winxRotationLockOn);
            }

            if (this.compoundButtonControlDictionay.TryGetValue(DoNotDisturbButtonId, out var doNotDisturbButton))
            {
                this.UpdateLatchingStatusOfDoNotDisturbButton(doNotDisturbButton);
            }

            if (this.compoundButtonControlDictionay.TryGetValue(NfcButtonId, out var nfcButton))
            {
                this.UpdateLatchingStatusOfNfcButton(nfcButton);
            }

            if (this.compoundButtonControlDictionay.TryGetValue(AirplaneModeId, out var airplaneModeControl))
            {
                airplaneModeControl.Latched = this.MainActivityBase.LauncherWifiService.IsAirplaneModeOn();
            }

            if (this.compoundButtonControlDictionay.TryGetValue(BatteryControlButtonId, out var batteryControl))
            {
                batteryControl.ButtonIcon =
                    this.MainActivityBase.GetString(BaseUtilities.GetIconResourceForBatteryPercent());
            }

            if (this.compoundButtonControlDictionay.TryGetValue(VolumeControlButtonId, out var volumeControl))
            {
                volumeControl.ButtonIcon = Utilities.GetIconTextForVolumeButton(this.MainActivityBase);
            }

            if (this.compoundButtonControlDictionay.TryGetValue(WifiButtonId, out var wifiButton))
            {
                wifiButton.ButtonIcon = BaseUtilities.GetIconTextForWifiSignal(this.MainActivityBase);
            }

            this.UpdateQuickAccessView(this.MainActivityBase.LauncherSettings.QuickActionCollapsed);
            this.UpdateBottomBarsValues();
        }

        /// <summary>
        /// Hiding the panel with Gone first ends edit mode, so the panel opens next time with
        /// normal, non-removable buttons.
        /// </summary>
        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                if (value == ViewStates.Gone)
                {
                    this.OnDoneEditingQuickActionsButtonClickedAsync(null, null);
                }

                base.Visibility = value;
            }
        }

        /// <summary>
        /// This panel does no periodic work. It returns false after an immediately completed delay.
        /// </summary>
        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            return false;
        }

        /// <summary>
        /// Re-applies the look after a launcher setting change. It aligns the panel to the bottom,
        /// uses zero padding and square corners in legacy Windows 10 mode and the side margin and
        /// wide radius otherwise, themes the two rounded sections, applies the stored notification
        /// height and shows the media volume row only in Windows 11 mode.
        /// </summary>
        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            this.AdjustLayoutAlignmentRules(DynamicViewAlignment.Bottom);
           var legacyWindows10Mode = this.MainActivityBase.LauncherSettings.IsLegacyWindows10Mode;
            var margin = legacyWindows10Mode ? 0 : this.MainActivityBase.DeviceConstants.SideMargin;
            this.SetPaddingRelative(
                margin,
                margin,
                margin,
                margin);
            this.UpdateMarginsBasedOnTaskbarPosition(false);

            var dynamicViewRadius = legacyWindows10Mode ? 0 : this.MainActivityBase.DeviceConstants.WideRadius;
            var baseColor = ThemeUtilities.ThemeColorWithTransparency;
            BaseUtilities.SetRoundedViewColorAndRadius(this.notificationsContainer, baseColor, dynamicViewRadius, ThemeUtilities.DynamicViewOutlineColor);
            BaseUtilities.SetRoundedViewColorAndRadius(this.FindViewById<LinearLayout>(Com.TalmeRex.Launcher.WinX.Resource.Id.linearLayout3), baseColor, dynamicViewRadius, ThemeUtilities.DynamicViewOutlineColor);
            var notificationsContainerLayoutParams = this.notificationsContainer.LayoutParameters;
            // This is the same stored height that the resize callbacks update, so a change made in
            // the resize dialog survives a settings change.
            notificationsContainerLayoutParams.Height = this.MainActivityBase.LauncherSettings.NotificationHeight;
            this.notificationsContainer.LayoutParameters = notificationsContainerLayoutParams;
            this.mediaVolumeContainer.Visibility = this.MainActivityBase.LauncherSettings.IsWindows11Mode
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        /// <summary>
        /// Records the first visible row. Any non-zero value keeps
        /// NotificationDataList_NotificationDataChangedAsync from replacing the adapter.
        /// </summary>
        void AbsListView.IOnScrollListener.OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount,
            int totalItemCount)
        {
            this.firstVisibleListItem = firstVisibleItem;
        }

        void AbsListView.IOnScrollListener.OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }

        /// <summary>
        /// Applies the bar position as manual brightness. It checks the write permission, switches
        /// auto mode off, scales the 0 to 100 progress to the device maximum with integer division,
        /// writes it, and refreshes the controls. For example, progress 40 with a maximum of 255
        /// gives 40 * 255 / 100 = 102. fromUser is not checked; UpdateBottomBarsValues detaches
        /// this listener so its own Progress updates do not arrive here. Any exception is ignored.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            try
            {
                if (!this.MainActivityBase.PermissionsManager.CheckSystemWritePermission())
                {
                    return;
                }

                this.TrySetAutoBrightnessMode(false);
                var currentBrightness = progress * this.MainActivityBase.LauncherSettings.GetBrightnessMaxScore() / 100;
                Settings.System.PutInt(this.MainActivityBase.ContentResolver, "screen_brightness", currentBrightness);
                this.UpdateBottomBarsValues();
            }
            catch
            {
            }
        }

        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Grows the notification area by one resize step from the stored height, never going below
        /// the minimum, then applies and stores the new value. For example, a stored height of 500
        /// with a step of 50 becomes 550.
        /// </summary>
        public void OnPressUpArrow()
        {
            try
            {
                var layoutParams = this.notificationsContainer.LayoutParameters;
                var filer = System.Math.Max(this.MainActivityBase.DeviceConstants.MinNotificationHeight,
                    this.MainActivityBase.LauncherSettings.NotificationHeight +
                    this.MainActivityBase.DeviceConstants.ResizeStep);
                layoutParams.Height = filer;
                this.notificationsContainer.LayoutParameters = layoutParams;
                this.MainActivityBase.LauncherSettings.UpdateNotificationHeight(filer);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shrinks by one step with the same lower bound. For example, with a minimum of 300 and a
        /// step of 50, a height of 500 becomes 450, while a height of 320 gives 270, which is
        /// raised to 300.
        /// </summary>
        public void OnPressDownArrow()
        {
            try
            {
                var layoutParams = this.notificationsContainer.LayoutParameters;
                var filer = System.Math.Max(this.MainActivityBase.DeviceConstants.MinNotificationHeight,
                    this.MainActivityBase.LauncherSettings.NotificationHeight -
                    this.MainActivityBase.DeviceConstants.ResizeStep);
                layoutParams.Height = filer;
                this.notificationsContainer.LayoutParameters = layoutParams;
                this.MainActivityBase.LauncherSettings.UpdateNotificationHeight(filer);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restores the device's default notification height and stores it, so WinXSettingsChanged
        /// applies the same value later.
        /// </summary>
        public void OnResetSize()
        {
            try
            {
                var layoutParams = this.notificationsContainer.LayoutParameters;
                var newHeight = this.MainActivityBase.DeviceConstants.DefaultNotificationHeight;
                layoutParams.Height = newHeight;
                this.notificationsContainer.LayoutParameters = layoutParams;
                this.MainActivityBase.LauncherSettings.UpdateNotificationHeight(newHeight);
            }
            catch
            {
            }
        }

        public void OnDialogLaunch()
        {
        }

        /// <summary>
        /// Left and right do nothing because IsWidthChangeable is false.
        /// </summary>
        public void OnPressLeftArrow()
        {
        }

        public void OnPressRightArrow()
        {
        }

        /// <summary>
        /// Closes the resize dialog and releases its control. Each step has its own catch, so a
        /// failed dismiss does not prevent the dispose.
        /// </summary>
        public void OnDialogDismiss()
        {
            try
            {
                this.dialogFrag?.Dismiss();
            }
            catch
            {
            }

            try
            {
                this.resizeControl?.Dispose();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Releases the resize control and the brightness handler, removes every button handler and
        /// event subscription added in Initialize, and disposes the grid, list and child controls.
        /// The IsDisposed guard makes a second call do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                this.resizeControl?.Dispose();

                this.autoBrightnessHandler?.Dispose();
                this.autoBrightnessHandler = null;


                // Handlers are removed while the button fields still reference live views, before
                // those views are disposed below.
                BaseUtilities.RemoveButtonHandlers(this.resizeButton, this.OnResizeButtonClicked);
                BaseUtilities.RemoveButtonHandlers(this.editQuickActionsButton, this.OnEditQuickActionsButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(this.doneEditingQuickActionsButton, this.OnDoneEditingQuickActionsButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(this.addQuickActionsButton, this.OnAddQuickActionsButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(this.collapseExpandButton, this.OnCollapseExpandButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(this.notificationSettingsButton, this.OnNotificationSettingsButtonClickedAsync);
                BaseUtilities.RemoveButtonHandlers(this.clearAllNotificationsButton, this.OnDismissNotificationsButtonClickedAsync);


                this.DisposeExistingQuickActionGridLayoutChildren();

                this.compoundButtonControlDictionay.Clear();

                this.quickActionGridLayout.Dispose();

                this.listenToNotificationsSwitch?.Dispose();

                this.mediaVolumeControl?.Dispose();

                this.notificationSettingsButton?.Dispose();

                this.clearAllNotificationsButton?.Dispose();

                this.resizeButton?.Dispose();

                this.FindViewById<CustomFontTextView>(Com.TalmeRex.Launcher.WinX.Resource.Id.quickActionFooterNotificationHeader)?.Dispose();

                // The switch and seek-bar callbacks are detached so no brightness write reaches
                // this object while it is being torn down.
                this.autoBrightnessOnOffSwitch.CheckedChange -= AutoBrightnessOnOffSwitch_CheckedChange;

                this.brightnessBar.SetOnSeekBarChangeListener(null);

                // The notification and settings subscriptions are removed only when their sources
                // still exist. This keeps their events from calling back into this disposed view.
                if ((this.MainActivityBase != null) && (this.MainActivityBase.NotificationDataList != null))
                {
                    this.MainActivityBase.NotificationDataList.NotificationDataChangedAsync -=
                        this.NotificationDataList_NotificationDataChangedAsync;
                    this.MainActivityBase.NotificationDataList.UpdateNotificationPanel -=
                        this.NotificationDataList_UpdateNotificationPanel;
                }

                if ((this.MainActivityBase != null) && (this.MainActivityBase.LauncherSettings != null))
                {
                    this.MainActivityBase.LauncherSettings.HideNotificationCenterWhenEmptyChanged -=
                        this.LauncherSettings_HideNotificationCenterWhenEmptyChanged;
                }

                // The scroll listener is cleared before the list's children and the list itself
                // are disposed, and the field is then set to null.
                this.notificationsList?.SetOnScrollListener(null);
                this.notificationsList?.DisposeAndRemoveChildren();
                this.notificationsList?.Dispose();

                this.brightnessBar?.Dispose();

                this.notificationsList = null;

                this.adapter?.Dispose();
                this.adapter = null;

                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes and removes the grid's button views, then clears any that remain. It is used
        /// before each rebuild of the grid and in Dispose.
        /// </summary>
        private void DisposeExistingQuickActionGridLayoutChildren()
        {
            this.quickActionGridLayout?.DisposeAndRemoveChildren();
            this.quickActionGridLayout.RemoveAllViews();
        }
    }
}
