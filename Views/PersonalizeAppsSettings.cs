/*
 * A settings page for apps that manages three things: the hidden-app list, which can be locked
 * behind a security dialog; the lock-widgets switch; and two lists of apps carrying a custom label
 * or a custom icon pack, whose checked rows can be reset. DrawViews inflates the layout into this
 * view, and InitializeView then finds every control by id, wires the handlers, builds both
 * customization lists and subscribes to app service, icon pack service and settings events. Each
 * action button stores a ButtonId constant in its Tag, so the single OnButtonClicked handler can
 * dispatch on it. Checkbox events keep per-list counters that decide whether each reset button is
 * enabled. Dispose detaches every handler and event subscription before disposing the views.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Adapters;
using Java.Lang;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Com.TalmeRex.Launcher.WinX.Services;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeAppsSettings : PersonalizeSettingsBase
    {
        /// <summary>
        /// Log tag for this class, built from a fixed prefix plus the class name.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeAppsSettings).Name;

        private ListView hiddenAppsListView;
        private IconizedSwitch lockWidgetsSwitch;
        private HiddenAppListAdapter hiddenAppListAdapter;
        private TextView hiddenAppsMessageView;
        private LinearLayout customizedLabelsAppManageHeaderLayout;
        private TextView customizedLabelsAppNotFoundMessageTextView;
        private LinearLayout appLabelCustomizationsListLayout;
        private LinearLayout customizedIconPacksAppManageHeaderLayout;
        private TextView customizedIconPacksAppNotFoundMessageTextView;
        private LinearLayout appIconPackCustomizationsListLayout;

        /// <summary>
        /// Running count of checked rows in the custom-label list. Checkbox events move it up and
        /// down, and labelResetAllButton is enabled only while it is above zero. It is set back to
        /// 0 when the list is rebuilt, on unselect-all and after a reset.
        /// </summary>
        private int customLabelAppCheckedCount;
        /// <summary>
        /// Same role as customLabelAppCheckedCount, but for the icon-pack list and
        /// iconPacksResetAllButton.
        /// </summary>
        private int customIconPackAppCheckedCount;
        private ExpandableControl appLabelsCustomizationsExpandableControl;
        private CustomFontTextView unSelectAllLabeledAppsButton;
        private CustomFontTextView selectAllLabeledAppsButton;
        private ExpandableControl appIconPacksCustomizationsExpandableControl;
        private CustomFontTextView unSelectAllIconPacksAppsButton;
        private CustomFontTextView selectAllIconPacksAppsButton;
        private IconizedSwitch enableFingerprintProtectionSwitch;
        private IconizedButton showHiddenAppsButton;
        private IconizedButton labelResetAllButton;
        private IconizedButton iconPacksResetAllButton;


        /// <summary>
        /// Values stored in each button's Tag and matched in OnButtonClicked. All six must stay
        /// distinct, because a shared value would send two buttons to the same case.
        /// </summary>
        private const int ButtonId_unselectAllCustomLabeledApps = 1;
        private const int ButtonId_selectAllCustomLabeledApps = 2;
        private const int ButtonId_resetSelectedCustomLabeledApps = 3;

        private const int ButtonId_unselectAllCustomIconPackedApps = 4;
        private const int ButtonId_selectAllCustomIconPackedApps = 5;
        private const int ButtonId_resetSelectedCustomIconPackedApps = 6;

        public PersonalizeAppsSettings(Context context) : base(context)
        {

        }

        public PersonalizeAppsSettings(Context context, IAttributeSet? attrs) : base(context, attrs)
        {

        }

        public PersonalizeAppsSettings(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

        }

        /// <summary>
        /// JNI constructor that the .NET Android runtime uses when it wraps an existing Java peer.
        /// It only forwards to the base class.
        /// </summary>
        protected PersonalizeAppsSettings(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            
        }

        /// <summary>
        /// Builds the view tree. The layout is inflated into this view, then the view is made to
        /// fill its parent with a vertical orientation.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);

            LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflate with this as the root attaches the layout's children directly to this
            // LinearLayout, so FindViewById on this view can reach them later.
            layoutInflater.Inflate(Resource.Layout.personalize_apps_settings, this);

            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Depends on the layout inflated in DrawViews, because every control is located by
        /// resource id and a missing id would leave a field null.
        /// </summary>
        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");

            this.hiddenAppsMessageView = this.FindViewById<TextView>(Resource.Id.hiddenAppsMessageView);
            this.hiddenAppsListView = this.FindViewById<ListView>(Resource.Id.hiddenAppsListView);
            this.lockWidgetsSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.lockWidgetsSwitch);
            // The switch takes its state from the settings before its handler is attached, so this
            // assignment does not write the value straight back to the settings.
            this.lockWidgetsSwitch.Checked = LauncherSettings.LockWidgets;
            this.lockWidgetsSwitch.CheckedChange += LockWidgetsSwitch_CheckedChange;
            this.enableFingerprintProtectionSwitch = this.FindViewById<IconizedSwitch>(Resource.Id.enableFingerprintProtectionSwitch);
            this.showHiddenAppsButton = this.FindViewById<IconizedButton>(Resource.Id.showHiddenAppsButton);
            // Builds the hidden-app adapter before UpdateControlsBasedOnLauncherSetting decides
            // which of the list, the message and the button are visible.
            RefreshHiddenAppListView();
            BaseUtilities.ConfigureAsyncButtonHandlers(showHiddenAppsButton, ShowHiddenAppsButton_Click);
            // The fingerprint handler is attached before UpdateControlsBasedOnLauncherSetting sets
            // Checked, so it can fire then. Because that call sets the switch to match
            // ProtectHiddenApps, the handler's comparison finds no difference and does nothing.
            this.enableFingerprintProtectionSwitch.CheckedChange += EnableFingerprintProtectionSwitch_CheckedChange;
            UpdateControlsBasedOnLauncherSetting();

            this.customizedLabelsAppManageHeaderLayout = this.FindViewById<LinearLayout>(Resource.Id.customizedLabelsAppManageHeaderLayout);
            this.customizedLabelsAppNotFoundMessageTextView = this.FindViewById<TextView>(Resource.Id.customizedLabelsAppNotFoundMessageTextView);
            this.appLabelCustomizationsListLayout = this.FindViewById<LinearLayout>(Resource.Id.appLabelCustomizationsListLayout);

            this.customizedIconPacksAppManageHeaderLayout = this.FindViewById<LinearLayout>(Resource.Id.customizedIconPacksAppManageHeaderLayout);
            this.customizedIconPacksAppNotFoundMessageTextView = this.FindViewById<TextView>(Resource.Id.customizedIconPacksAppNotFoundMessageTextView);
            this.appIconPackCustomizationsListLayout = this.FindViewById<LinearLayout>(Resource.Id.appIconPackCustomizationsListLayout);

            // Header colours are applied first, then both lists are built. Service events are
            // subscribed last, so a change event cannot rebuild a list whose controls have not
            // been looked up yet.
            ChangeBackgroundColorForHeaderRows();
            InitializeAppWithCustomizedLabelsList();
            InitializeAppWithCustomizedIconPacksList();
            RegisterOrUnRegisterEvents(true);
        }

        private void LockWidgetsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Saves the switch's current state to the settings, whichever direction it moved.
            LauncherSettings.UpdateLockWidgetsSetting(this.lockWidgetsSwitch.Checked);
        }

        private void ShowHiddenAppsButton_Click(object sender, EventArgs e)
        {
            // Opens the security dialog with OnShowAppsButtonCallBack as its callback, which
            // reveals the hidden-app list and message.
            MainActivity.FingerPrintService.ShowSecurityDialog(OnShowAppsButtonCallBack);
        }

        /// <summary>
        /// Also runs on theme-colour changes. The null-conditional calls skip a header whose field
        /// has not been assigned.
        /// </summary>
        private void ChangeBackgroundColorForHeaderRows()
        {
            customizedLabelsAppManageHeaderLayout?.SetBackgroundColor(ThemeUtilities.WindowColorGradient2);
            customizedIconPacksAppManageHeaderLayout?.SetBackgroundColor(ThemeUtilities.WindowColorGradient2);
        }

        /// <summary>
        /// Rebuilds the custom-label list from the app service's metadata. It runs from
        /// InitializeView and again on every AppLabelChanged event.
        /// </summary>
        private void InitializeAppWithCustomizedLabelsList()
        {
            try
            {
                appLabelsCustomizationsExpandableControl = this.FindViewById<ExpandableControl>(Resource.Id.lblAppsExpandableControl);
                unSelectAllLabeledAppsButton = this.FindViewById<CustomFontTextView>(Resource.Id.ctlUnSlctAllAppsButton);
                unSelectAllLabeledAppsButton.Tag = ButtonId_unselectAllCustomLabeledApps;
                this.unSelectAllLabeledAppsButton.ConfigureAsyncButtonHandlers(OnButtonClicked);

                selectAllLabeledAppsButton = this.FindViewById<CustomFontTextView>(Resource.Id.ctlSlctAllAppsButton);
                selectAllLabeledAppsButton.Tag = ButtonId_selectAllCustomLabeledApps;
                this.selectAllLabeledAppsButton.ConfigureAsyncButtonHandlers(OnButtonClicked);

                labelResetAllButton = this.FindViewById<IconizedButton>(Resource.Id.labelResetAllButton);
                // The counter restarts at zero and the reset button is disabled, because the rows
                // that held the old check states are removed below.
                customLabelAppCheckedCount = 0;
                this.labelResetAllButton.Enabled = false;
                labelResetAllButton.Tag = ButtonId_resetSelectedCustomLabeledApps;
                this.labelResetAllButton.ConfigureAsyncButtonHandlers(OnButtonClicked);

                // Removes every row from the previous build before the rows are added again.
                appLabelCustomizationsListLayout.RemoveAllViews();

                // Keeps only entries with a non-empty custom label.
                IEnumerable<AppCustomMetadata> appCustomMetadata = MainActivity.AppService.GetAppsCustomMetadata().AppCustomMetadataDictionary.Values.Where(t => !string.IsNullOrEmpty(t.Label));
                if (appCustomMetadata.Count() > 0)
                {
                    foreach (AppCustomMetadata metadata in appCustomMetadata)
                    {
                        // Entries without a LauncherActivityInfo are skipped, so only entries that
                        // resolve to a launcher activity get a row.
                        if (metadata.LauncherActivityInfo == null)
                        {
                            continue;
                        }
                        string customLabel = string.IsNullOrEmpty(metadata.Label) ? metadata.LauncherActivityInfo.Label : metadata.Label;
                        // Wraps the metadata in an App of type App, carrying the label and
                        // activity info, for PreviewAppControl to display.
                        App app = new App()
                        {
                            PackageName = metadata.PackageName,
                            AppType = AppType.App,
                            Name = metadata.Name,
                            Label = customLabel,
                            LauncherActivityInfo = metadata.LauncherActivityInfo
                        };

                        // One PreviewAppControl per entry. Its checkbox event feeds
                        // customLabelAppCheckedCount.
                        PreviewAppControl previewAppControl = new PreviewAppControl(MainActivity);
                        previewAppControl.Initialize(app, true);
                        this.appLabelCustomizationsListLayout.AddView(previewAppControl);
                        previewAppControl.CheckBoxCheckedStateChanged += AppLabelCustomizationControl_CheckBoxCheckedStateChanged;
                    }
                }
                // Visibility is decided from every entry with a label, including those skipped
                // above. For example, one labeled entry with no LauncherActivityInfo makes the
                // header and the list visible even though the list has no rows.
                UpdateCustomizedLabelOfAppControlVisibility();
            }
            catch { }
        }

        /// <summary>
        /// Shows the header and the list when any custom label exists, and shows only the not-found
        /// message when none does.
        /// </summary>
        private void UpdateCustomizedLabelOfAppControlVisibility()
        {
            bool customizedLabelsAppsExist = MainActivity.AppService.GetAppsCustomMetadata().AppCustomMetadataDictionary.Values.Any(t => !string.IsNullOrEmpty(t.Label));
            if (customizedLabelsAppsExist)
            {
                customizedLabelsAppManageHeaderLayout.Visibility = ViewStates.Visible;
                customizedLabelsAppNotFoundMessageTextView.Visibility = ViewStates.Gone;
                appLabelCustomizationsListLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                customizedLabelsAppManageHeaderLayout.Visibility = ViewStates.Gone;
                customizedLabelsAppNotFoundMessageTextView.Visibility = ViewStates.Visible;
                appLabelCustomizationsListLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Same rebuild as InitializeAppWithCustomizedLabelsList, but for entries with an icon
        /// pack. It runs from InitializeView and on both AppLabelChanged and AppIconPackChanged.
        /// </summary>
        private void InitializeAppWithCustomizedIconPacksList()
        {
            try
            {
                appIconPacksCustomizationsExpandableControl = this.FindViewById<ExpandableControl>(Resource.Id.iconAppsExpandableControl);
                unSelectAllIconPacksAppsButton = this.FindViewById<CustomFontTextView>(Resource.Id.ctiUnSlctAllAppsButton);
                unSelectAllIconPacksAppsButton.Tag = ButtonId_unselectAllCustomIconPackedApps;
                this.unSelectAllIconPacksAppsButton.ConfigureAsyncButtonHandlers(OnButtonClicked);

                selectAllIconPacksAppsButton = this.FindViewById<CustomFontTextView>(Resource.Id.ctiSlctAllAppsButton);
                selectAllIconPacksAppsButton.Tag = ButtonId_selectAllCustomIconPackedApps;
                this.selectAllIconPacksAppsButton.ConfigureAsyncButtonHandlers(OnButtonClicked);

                iconPacksResetAllButton = this.FindViewById<IconizedButton>(Resource.Id.iconPacksResetAllButton);
                customIconPackAppCheckedCount = 0;
                this.iconPacksResetAllButton.Enabled = false;
                iconPacksResetAllButton.Tag = ButtonId_resetSelectedCustomIconPackedApps;
                this.iconPacksResetAllButton.ConfigureAsyncButtonHandlers(OnButtonClicked);

                appIconPackCustomizationsListLayout.RemoveAllViews();
                IEnumerable<AppCustomMetadata> appCustomMetadata = MainActivity.AppService.GetAppsCustomMetadata().AppCustomMetadataDictionary.Values.Where(t => !string.IsNullOrEmpty(t.IconPackPackageName));
                if (appCustomMetadata.Count() > 0)
                {
                    foreach (AppCustomMetadata metadata in appCustomMetadata)
                    {
                        // An entry is skipped only when it has neither a custom label nor activity
                        // info, because one of the two is needed for the row's label.
                        if (string.IsNullOrEmpty(metadata.Label) && metadata.LauncherActivityInfo == null)
                        {
                            continue;
                        }

                        // The custom label is used if it is set, otherwise the activity's label.
                        // For example, an entry with Label "" and activity info present shows the
                        // activity's label. The check at 224 guarantees LauncherActivityInfo is
                        // not null when the fallback is taken.
                        string label = string.IsNullOrEmpty(metadata.Label) ? metadata.LauncherActivityInfo.Label : metadata.Label;
                        // The type becomes Shortcut when there is no LauncherActivityInfo. By the
                        // check at 224, such an entry always has a custom label.
                        App app = new App()
                        {
                            PackageName = metadata.PackageName,
                            AppType = metadata.LauncherActivityInfo == null ? AppType.Shortcut : AppType.App,
                            Name = metadata.Name,
                            Label = label,
                            LauncherActivityInfo = metadata.LauncherActivityInfo
                        };

                        PreviewAppControl previewAppControl = new PreviewAppControl(MainActivity);
                        previewAppControl.Initialize(app, true);
                        this.appIconPackCustomizationsListLayout.AddView(previewAppControl);
                        previewAppControl.CheckBoxCheckedStateChanged += AppIconCustomizationControl_CheckBoxCheckedStateChanged;
                    }
                }
                UpdateCustomizedIconPacksOfAppControlVisibility();
            }
            catch { }
        }

        private void AppLabelCustomizationControl_CheckBoxCheckedStateChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Adds one on check and subtracts one on uncheck. For example, checking two rows gives
            // 2, unchecking one leaves 1 with reset still enabled, and unchecking the last gives 0
            // and disables reset.
            customLabelAppCheckedCount += e.IsChecked ? 1 : -1;
            this.labelResetAllButton.Enabled = customLabelAppCheckedCount > 0;
        }

        private void AppIconCustomizationControl_CheckBoxCheckedStateChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Same counting as the label list, driving iconPacksResetAllButton instead.
            customIconPackAppCheckedCount += e.IsChecked ? 1 : -1;
            this.iconPacksResetAllButton.Enabled = customIconPackAppCheckedCount > 0;
        }

        /// <summary>
        /// Shows the icon-pack header and list when any metadata entry has an icon pack, and
        /// otherwise shows only the not-found message.
        /// </summary>
        private void UpdateCustomizedIconPacksOfAppControlVisibility()
        {
            bool customizedIconPacksAppsExist = MainActivity.AppService.GetAppsCustomMetadata().AppCustomMetadataDictionary.Values.Any(t => !string.IsNullOrEmpty(t.IconPackPackageName));
            if (customizedIconPacksAppsExist)
            {
                customizedIconPacksAppManageHeaderLayout.Visibility = ViewStates.Visible;
                customizedIconPacksAppNotFoundMessageTextView.Visibility = ViewStates.Gone;
                appIconPackCustomizationsListLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                customizedIconPacksAppManageHeaderLayout.Visibility = ViewStates.Gone;
                customizedIconPacksAppNotFoundMessageTextView.Visibility = ViewStates.Visible;
                appIconPackCustomizationsListLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Parameterless wrapper so the reset can be passed as an Action to the confirmation
        /// dialog.
        /// </summary>
        private void ResetLabelCustomizationHandler()
        {
            ResetCustomizationHandler(false);
        }

        /// <summary>
        /// Parameterless wrapper for the icon-pack reset, passed as the dialog's Action.
        /// </summary>
        private void ResetIconPackCustomizationHandler()
        {
            ResetCustomizationHandler(true);
        }

        /// <summary>
        /// Removes the checked rows from one list and clears their customization in the app
        /// service. iconPack selects which list is handled.
        /// </summary>
        private void ResetCustomizationHandler(bool iconPack)
        {
            // The counter is zeroed because every checked row is removed below, which leaves
            // nothing checked.
            if (iconPack)
            {
                customIconPackAppCheckedCount = 0;
            }
            else
            {
                customLabelAppCheckedCount = 0;
            }

            // Looks the layout up by the same resource ids that the
            // appIconPackCustomizationsListLayout and appLabelCustomizationsListLayout fields were
            // assigned from.
            LinearLayout appCustomizationsListLayout = iconPack ? this.FindViewById<LinearLayout>(Resource.Id.appIconPackCustomizationsListLayout) : this.FindViewById<LinearLayout>(Resource.Id.appLabelCustomizationsListLayout);



            int count = appCustomizationsListLayout.ChildCount;
            List<PreviewAppControl> appCustomizationControls = new List<PreviewAppControl>();

            // Checked rows are collected first and removed in a second pass, so removing children
            // does not shift indices while GetChildAt is still walking the layout.
            for (int i = count - 1; i >= 0; i--)
            {
                PreviewAppControl appCustomizationControl = (PreviewAppControl)appCustomizationsListLayout.GetChildAt(i);

                if (appCustomizationControl.Checked)
                {
                    appCustomizationControls.Add(appCustomizationControl);
                }

            }
            // Each removed row has its checkbox handler detached first, so it can no longer change
            // the counter. Its customization is then cleared through the service before the view
            // is removed and disposed.
            appCustomizationControls.ForEach(t =>
            {
                if (iconPack)
                {
                    t.CheckBoxCheckedStateChanged -= AppIconCustomizationControl_CheckBoxCheckedStateChanged;
                    MainActivity.AppService.RemoveIconFromCustomMetadata(t);
                }
                else
                {
                    t.CheckBoxCheckedStateChanged -= AppLabelCustomizationControl_CheckBoxCheckedStateChanged;
                    MainActivity.AppService.RemoveLabelFromCustomMetadata(t);
                }
                appCustomizationsListLayout.RemoveView(t);
                t.Dispose();
            });

            // An icon-pack reset flags both services to be disposed before restart and asks the
            // user to restart the launcher. A label reset only refreshes the visibility of the
            // section.
            if (iconPack)
            {
                UpdateCustomizedIconPacksOfAppControlVisibility();
                MainActivity.AppServiceNeedsDisposingBeforeRestart = true;
                MainActivity.IconPackServiceNeedsDisposingBeforeRestart = true;
                BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivity, Resource.String.msg_RestartLauncher_RequiredOnLabelChangeOrReset);
            }
            else
            {
                UpdateCustomizedLabelOfAppControlVisibility();
            }
        }

        /// <summary>
        /// async void handler shared by all six buttons. It awaits the press effect before acting,
        /// so the action follows the visual feedback.
        /// </summary>
        private async void OnButtonClicked(object sender, EventArgs e)
        {
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            // Tag holds one of the ButtonId constants assigned in the two list-initialize methods.
            int currentViewId = (int)button.Tag;
            switch (currentViewId)
            {
                case ButtonId_unselectAllCustomLabeledApps:
                case ButtonId_selectAllCustomLabeledApps:
                    // Select-all and unselect-all share one loop: every row's Checked is set to
                    // true for select and false for unselect.
                    LinearLayout appLabelCustomizationsListLayout = this.FindViewById<LinearLayout>(Resource.Id.appLabelCustomizationsListLayout);
                    int childCount = appLabelCustomizationsListLayout.ChildCount;
                    for (int i = 0; i < childCount; i++)
                    {
                        PreviewAppControl appCustomizationControl = (PreviewAppControl)appLabelCustomizationsListLayout.GetChildAt(i);
                        appCustomizationControl.Checked = (currentViewId == ButtonId_selectAllCustomLabeledApps) ? true : false;
                    }
                    // Only unselect forces the counter to zero. Select-all leaves the counter to
                    // the rows' checkbox events.
                    if (currentViewId == ButtonId_unselectAllCustomLabeledApps)
                    {
                        customLabelAppCheckedCount = 0;
                    }
                    break;
                case ButtonId_resetSelectedCustomLabeledApps:
                    int messageResource = Resource.String.msg_ResetSelectedAppsOnLabelResetConfirmation;
                    // ResetLabelCustomizationHandler is passed to the confirmation dialog as its
                    // confirm action, so nothing is removed here directly.
                    BaseUtilities.ShowDialogForConfirmation(this.MainActivity, new Action(ResetLabelCustomizationHandler), null, Resource.String.dialog_title_reset_app_label, messageResource,
                        0, 0, "");
                    break;
                case ButtonId_unselectAllCustomIconPackedApps:
                case ButtonId_selectAllCustomIconPackedApps:
                    LinearLayout appIconPackCustomizationsListLayout = this.FindViewById<LinearLayout>(Resource.Id.appIconPackCustomizationsListLayout);
                    childCount = appIconPackCustomizationsListLayout.ChildCount;
                    for (int i = 0; i < childCount; i++)
                    {
                        PreviewAppControl appCustomizationControl = (PreviewAppControl)appIconPackCustomizationsListLayout.GetChildAt(i);
                        appCustomizationControl.Checked = (currentViewId == ButtonId_selectAllCustomIconPackedApps) ? true : false;
                    }
                    if (currentViewId == ButtonId_unselectAllCustomIconPackedApps)
                    {
                        customIconPackAppCheckedCount = 0;
                    }
                    break;
                case ButtonId_resetSelectedCustomIconPackedApps:
                    messageResource = Resource.String.msg_ResetSelectedAppsOnIconPackResetConfirmation;
                    // The app-service disposal flag is set before the dialog is shown, so it is
                    // set whether or not the reset is confirmed.
                    MainActivity.AppServiceNeedsDisposingBeforeRestart = true;
                    BaseUtilities.ShowDialogForConfirmation(this.MainActivity, new Action(ResetIconPackCustomizationHandler), null, Resource.String.dialog_title_reset_app_label, messageResource,
                        0, 0, "");
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the hidden-app adapter from the service's current list and picks the tip
        /// message by whether any app is hidden.
        /// </summary>
        private void RefreshHiddenAppListView()
        {
            try
            {
                List<App> hiddenApps = MainActivity.AppService.GetAllHiddenApps();
                int messageResourceId = hiddenApps.Count > 0 ? Resource.String.ctl_ShowOrUnhideAppsSettingsControl_HiddenApps_Tip : Resource.String.ctl_ShowOrUnhideAppsSettingsControl_HiddenApps_Tip_No_All_Hidden_App;
                hiddenAppsMessageView.Text = MainActivity.GetString(messageResourceId);
                // The old adapter is disposed only after the new one is attached, so the ListView
                // never holds a disposed adapter. The first call has no old adapter, and ?. skips
                // the disposal.
                var oldAdapter = hiddenAppListAdapter;
                hiddenAppListAdapter = new HiddenAppListAdapter(MainActivity, Resource.Layout.hidden_app_listview_item, hiddenApps);
                hiddenAppsListView.Adapter = hiddenAppListAdapter;
                oldAdapter?.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Handles the unhide and uninstall events. The refresh is posted through RunOnUiThread
        /// because it replaces the adapter and sets view text.
        /// </summary>
        private void AppService_HiddenAppsStatusChanged(object sender, EventArgs e)
        {
            try
            {
                MainActivity.RunOnUiThread(delegate ()
                {
                    RefreshHiddenAppListView();
                });
            }
            catch { }
        }

        /// <summary>
        /// Shows the hidden-app list and message and hides the show button that triggered the
        /// security dialog.
        /// </summary>
        private void OnShowAppsButtonCallBack()
        {
            this.showHiddenAppsButton.Visibility = ViewStates.Gone;
            this.hiddenAppsMessageView.Visibility = ViewStates.Visible;
            this.hiddenAppsListView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Subscribes (true) or unsubscribes (false) the same five handlers. It is called with true
        /// in InitializeView and with false in Dispose, and the two branches must stay in step.
        /// </summary>
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                MainActivity.AppService.AppUnhiddenOnBackgroundThread += AppService_HiddenAppsStatusChanged;
                MainActivity.AppService.AppUninstalledBackgroundThread += AppService_HiddenAppsStatusChanged;
                MainActivity.AppService.AppLabelChanged += AppService_AppLabelChanged;
                MainActivity.IconPackService.AppIconPackChanged += IconPackService_AppIconPackChanged;
                MainActivity.LauncherSettings.ThemeColorChanged += LauncherSettings_ThemeColorChanged;
            }
            else
            {
                MainActivity.AppService.AppUnhiddenOnBackgroundThread -= AppService_HiddenAppsStatusChanged;
                MainActivity.AppService.AppUninstalledBackgroundThread -= AppService_HiddenAppsStatusChanged;
                MainActivity.AppService.AppLabelChanged -= AppService_AppLabelChanged;
                MainActivity.IconPackService.AppIconPackChanged -= IconPackService_AppIconPackChanged;
                MainActivity.LauncherSettings.ThemeColorChanged -= LauncherSettings_ThemeColorChanged;
            }
        }

        private void LauncherSettings_ThemeColorChanged(object sender, EventArgs e)
        {
            ChangeBackgroundColorForHeaderRows();
        }

        /// <summary>
        /// A label change rebuilds both lists, because icon-pack rows show labels too.
        /// </summary>
        private void AppService_AppLabelChanged(object sender, EventArgs e)
        {
            InitializeAppWithCustomizedLabelsList();
            InitializeAppWithCustomizedIconPacksList();
        }

        private void IconPackService_AppIconPackChanged(object sender, EventArgs e)
        {
            InitializeAppWithCustomizedIconPacksList();
        }

        /// <summary>
        /// oldValue holds the switch's state after the user's change. When that state differs from
        /// the setting, the security dialog is shown and the switch is put back at once, so the
        /// setting changes only in ToggleFingerprintProtectionCallBack. For example, with the
        /// setting false, turning the switch on opens the dialog and sets it back to false. That
        /// assignment fires this handler again, now equal to the setting, so nothing more happens.
        /// </summary>
        private void EnableFingerprintProtectionSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var oldValue = this.enableFingerprintProtectionSwitch.Checked;
            if (!(LauncherSettings.ProtectHiddenApps == oldValue))
            {
                MainActivity.FingerPrintService.ShowSecurityDialog(ToggleFingerprintProtectionCallBack);
                this.enableFingerprintProtectionSwitch.Checked = !oldValue;
            }
        }

        /// <summary>
        /// Flips the stored setting, then brings the switch and the hidden-app views into line with
        /// it. The resulting CheckedChange matches the setting and is ignored.
        /// </summary>
        private void ToggleFingerprintProtectionCallBack()
        {
            LauncherSettings.UpdateProtectHiddenAppsSetting(!LauncherSettings.ProtectHiddenApps);
            UpdateControlsBasedOnLauncherSetting();
        }

        /// <summary>
        /// With protection on, the list is Invisible, which keeps its space, the message is hidden
        /// and the show button appears. With protection off, the list and the message are shown and
        /// the button is gone.
        /// </summary>
        private void UpdateControlsBasedOnLauncherSetting()
        {
            if (LauncherSettings.ProtectHiddenApps)
            {
                this.enableFingerprintProtectionSwitch.Checked = true;
                showHiddenAppsButton.Visibility = ViewStates.Visible;
                hiddenAppsMessageView.Visibility = ViewStates.Gone;
                hiddenAppsListView.Visibility = ViewStates.Invisible;
            }
            else
            {
                this.enableFingerprintProtectionSwitch.Checked = false;
                showHiddenAppsButton.Visibility = ViewStates.Gone;
                hiddenAppsMessageView.Visibility = ViewStates.Visible;
                hiddenAppsListView.Visibility = ViewStates.Visible;
            }
        }

        public override void OnViewClosed()
        {
            // Closing the view disposes it, which runs the cleanup in Dispose(bool).
            Dispose();
        }

        /// <summary>
        /// Cleanup first removes button and switch handlers and the rows' checkbox handlers, then
        /// service subscriptions, and disposes the views last. base.Dispose runs at the end in
        /// every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                this.unSelectAllLabeledAppsButton.RemoveButtonHandlers(this.OnButtonClicked);
                this.selectAllLabeledAppsButton.RemoveButtonHandlers(this.OnButtonClicked);
                this.labelResetAllButton.RemoveButtonHandlers(this.OnButtonClicked);
                this.unSelectAllIconPacksAppsButton.RemoveButtonHandlers(this.OnButtonClicked);
                this.selectAllIconPacksAppsButton.RemoveButtonHandlers(this.OnButtonClicked);
                this.iconPacksResetAllButton.RemoveButtonHandlers(this.OnButtonClicked);

                this.enableFingerprintProtectionSwitch.CheckedChange -= EnableFingerprintProtectionSwitch_CheckedChange;
                this.lockWidgetsSwitch.CheckedChange -= LockWidgetsSwitch_CheckedChange;
                this.showHiddenAppsButton.RemoveButtonHandlers(ShowHiddenAppsButton_Click);

                // Clears and disposes the rows and layouts of both customization lists.
                RemoveCustomizationAppsHandlersOnDispose(true);
                RemoveCustomizationAppsHandlersOnDispose(false);
                // Unsubscribes from the services and settings so that their events stop reaching
                // this view once it is disposed.
                RegisterOrUnRegisterEvents(false);

                unSelectAllLabeledAppsButton?.Dispose();
                selectAllLabeledAppsButton?.Dispose();
                unSelectAllIconPacksAppsButton?.Dispose();
                selectAllIconPacksAppsButton?.Dispose();
                labelResetAllButton?.Dispose();
                iconPacksResetAllButton?.Dispose();
                showHiddenAppsButton?.Dispose();
                enableFingerprintProtectionSwitch?.Dispose();
                lockWidgetsSwitch?.Dispose();
                hiddenAppsListView?.DisposeAndRemoveChildren(false);
                this.hiddenAppsListView.Adapter = null;
                hiddenAppListAdapter?.Dispose();
                hiddenAppsListView?.Dispose();
                appLabelsCustomizationsExpandableControl?.Dispose();
                appIconPacksCustomizationsExpandableControl?.Dispose();

                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches each row's checkbox handler, then removes and disposes the row. It walks from
        /// the last child down so that removing a child does not shift the indices still to be
        /// visited. The list layout itself is disposed at the end.
        /// </summary>
        private void RemoveCustomizationAppsHandlersOnDispose(bool iconPack)
        {
            LinearLayout appCustomizationsListLayout = iconPack ? this.FindViewById<LinearLayout>(Resource.Id.appIconPackCustomizationsListLayout) : this.FindViewById<LinearLayout>(Resource.Id.appLabelCustomizationsListLayout);



            int count = appCustomizationsListLayout.ChildCount;
            List<PreviewAppControl> appCustomizationControls = new List<PreviewAppControl>();

            for (int i = count - 1; i >= 0; i--)
            {
                PreviewAppControl appCustomizationControl = (PreviewAppControl)appCustomizationsListLayout.GetChildAt(i);
                appCustomizationControl.CheckBoxCheckedStateChanged -= iconPack ? AppIconCustomizationControl_CheckBoxCheckedStateChanged : AppLabelCustomizationControl_CheckBoxCheckedStateChanged;
                appCustomizationsListLayout.RemoveView(appCustomizationControl);
                appCustomizationControl.Dispose();
            }
            appCustomizationsListLayout.Dispose();
        }


    }
}
