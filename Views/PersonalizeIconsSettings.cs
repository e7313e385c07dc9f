/*
 * Shows a settings panel where the user picks an icon pack from the installed packs or a default
 * entry whose package name is empty. InitializeView looks up the inflated child views and builds
 * one radio button per pack through RefreshIconPacksRadioButtonsView. It then subscribes to the
 * app-uninstalled event, so the list is rebuilt when a listed pack is removed. A tap stores the
 * chosen package and asks for a restart when it differs from the pack in use, and a long press
 * opens a per-app menu. Dispose detaches the button handlers and the uninstall subscription.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Views.ViewGroup;
using View = Android.Views.View;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class PersonalizeIconsSettings : PersonalizeSettingsBase
    {
        private TextView iconPacksMessageView;
        private RadioGroup iconPacksRadioGroup;
        private IconizedButton downloadIconPacksButton;
        /// <summary>
        /// Packs from the last refresh. The uninstall handler reads this list to decide whether a
        /// rebuild is needed.
        /// </summary>
        private IList<IconPackApp> iconPacks;
        private static readonly string TAG = TAG_PREFIX + typeof(PersonalizeIconsSettings).Name;
        public PersonalizeIconsSettings(Context context) : base(context) { }
        public PersonalizeIconsSettings(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PersonalizeIconsSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected PersonalizeIconsSettings(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Inflates the layout into this view itself, which supplies the children that
        /// InitializeView looks up with FindViewById.
        /// </summary>
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.layout_personalize_icons_settings, this);
            LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }
        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");
            iconPacksMessageView = FindViewById<TextView>(Resource.Id.textViewIconPacksMessage);
            iconPacksRadioGroup = FindViewById<RadioGroup>(Resource.Id.radioGroupIconPacks);
            downloadIconPacksButton = FindViewById<IconizedButton>(Resource.Id.downloadIconPacksButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(downloadIconPacksButton, DownloadIconPacksButton_Click);
            
            RefreshIconPacksRadioButtonsView();
            // Subscribing after the first refresh means iconPacks is already set by the time the
            // uninstall handler can read it.
            RegisterOrUnRegisterEvents(true);
        }
        private void DownloadIconPacksButton_Click(object sender, EventArgs e)
        {
            BaseUtilities.OpenBrowserAsync(MainActivity, "https://play.google.com/store/search?q=icon+packs");
        }
        /// <summary>
        /// Rebuilds the radio group from the service's current list, then checks the saved choice
        /// and highlights the pack the service has loaded. For example, with packs a and b
        /// installed, settings holding b and the service using a, the b button is checked and the a
        /// button gets the highlight. A saved name that matches no installed pack leaves the
        /// default entry checked.
        /// </summary>
        private void RefreshIconPacksRadioButtonsView()
        {
            iconPacks = MainActivity.IconPackService.LoadInstalledIconPacks();
            int msgResource = iconPacks.Count > 0 ? Resource.String.setting_choose_icon_pack_installed : Resource.String.setting_choose_icon_pack_not_installed;
            iconPacksMessageView.Text = MainActivity.GetString(msgResource);

            // Clearing first keeps a repeated refresh after an uninstall from stacking duplicate
            // buttons.
            iconPacksRadioGroup.RemoveAllViews(); //Remove all the radio buttons in the radiogroup
            LauncherSettings launcherSettings = MainActivity.LauncherSettings;
            // A null stored package is written back as empty, so it matches the default entry's
            // empty package name.
            string selectedPackage = launcherSettings.IconAppPackage ?? (launcherSettings.IconAppPackage = string.Empty);
            string packageNameInUse = MainActivity.IconPackService.IconPackPackageNameInUse;
            // The default entry is added first, so it sits at the top and is the fallback for both
            // the checked and the highlighted button when no installed pack matches.
            RadioButton selectedRadioButton = CreateRadioButtonAndAddToRadioGroup(new IconPackApp { PackageName = string.Empty, Label = MainActivity.GetString(Resource.String.setting_choose_icon_pack_default) });
            RadioButton radioButtonInUse = selectedRadioButton;
            foreach (IconPackApp iconPackApp in iconPacks)
            {
                RadioButton radioButton = CreateRadioButtonAndAddToRadioGroup(iconPackApp);
                if (iconPackApp.PackageName == selectedPackage)
                {
                    selectedRadioButton = radioButton;
                }
                if (iconPackApp.PackageName == packageNameInUse)
                {
                    radioButtonInUse = radioButton;
                }
            }
            selectedRadioButton.Checked = true;
            // Checked marks the saved choice, and the background marks the pack the icon service
            // has loaded. The two differ until the launcher restarts.
            radioButtonInUse.SetBackgroundColor(ThemeUtilities.WindowColorGradient2);
        }
        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                MainActivity.AppService.AppUninstalledBackgroundThread += AppService_AppUninstalled;
            }
            else
            {
                MainActivity.AppService.AppUninstalledBackgroundThread -= AppService_AppUninstalled;
            }
        }

        /// <summary>
        /// Only an uninstall of a package in the current list triggers a rebuild, and the rebuild
        /// is posted to the UI thread through RunOnUiThread. Any exception from the check or the
        /// posting is swallowed.
        /// </summary>
        private void AppService_AppUninstalled(object sender, AppPackageEventArgs e)
        {
            try
            {
                if (iconPacks.Any(t => (t.PackageName == e.PackageName)))
                {
                    MainActivity.RunOnUiThread(() =>
                    { RefreshIconPacksRadioButtonsView(); });
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Builds one radio button whose Tag holds the package name, which the tap and long-press
        /// handlers read back. When an icon exists, it is sized to a square of the device's app
        /// size and placed at the start side.
        /// </summary>
        private RadioButton CreateRadioButtonAndAddToRadioGroup(IconPackApp iconPackApp)
        {
            RadioButton radioButton = new RadioButton(MainActivity) { Text = iconPackApp.Label, LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent), Tag = iconPackApp.PackageName, TextAlignment = global::Android.Views.TextAlignment.ViewStart};
            radioButton.SetTextColor(ThemeUtilities.MyTextColor);
            Drawable iconDrawable = iconPackApp.Icon;
            if (iconDrawable != null)
            {
                int appSize = MainActivity.DeviceConstants.AppSize;
                // SetCompoundDrawablesRelative draws the drawable with the bounds it already has,
                // so without this call the icon would have no size.
                iconDrawable.SetBounds(0, 0, appSize, appSize);
                radioButton.SetCompoundDrawablesRelative(iconDrawable, null, null, null);
                radioButton.CompoundDrawablePadding = MainActivity.DeviceConstants.TinyMargin;
            }
            int verticalMargin = MainActivity.DeviceConstants.TinyMargin;
            radioButton.SetPaddingRelative(0, verticalMargin, 0, verticalMargin);
            // Both the tap handler and the long-press handler are removed again in
            // RemoveIconPacksEventHandlers.
            BaseUtilities.ConfigureAsyncButtonHandlers(radioButton, IconPackRadioButton_Click);
            radioButton.LongClick += IconPackRadioButton_LongClick;
            iconPacksRadioGroup.AddView(radioButton);
            return radioButton;
        }
        private void IconPackRadioButton_LongClick(object sender, View.LongClickEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            string packageName = (string)radioButton.Tag;
            if (String.IsNullOrEmpty(packageName)) return;//we don't maintain a menu for default icon pack
            IconizedMenu popupMenu = new IconizedMenu(MainActivity, radioButton);
            popupMenu.Inflate(Resource.Menu.menu_pa_launcher, null);
            // Uninstall is hidden for the pack the running icon service uses, but only while the
            // service reports itself operational.
            if (MainActivity.IconPackService.IsOperational && MainActivity.IconPackService.IconPackPackageNameInUse == packageName)
            {
                popupMenu.HideMenuItem(Resource.Id.menu_p_launcher_uninstall);
            }
            popupMenu.SetMenuItemClickedEventHandler((a, b) =>
            {
                PopupMenuItemControl view = (PopupMenuItemControl)a;
                switch (view.ItemId)
                {
                    case Resource.Id.menu_p_launcher_details:
                        MainActivity.AppService.DisplayAppDetails(packageName);
                        break;
                    case Resource.Id.menu_p_launcher_launch:
                        MainActivity.AppService.LaunchApp(null, packageName);
                        break;
                    case Resource.Id.menu_p_launcher_uninstall:
                        MainActivity.AppService.UninstallApp(packageName);
                        break;
                    case Resource.Id.menu_p_launcher_share:
                        // Sharing needs only a minimal App record built from the package name and
                        // type.
                        App app = new App { PackageName = packageName, AppType = Utility.AppType.App };
                        MainActivity.FileExplorerService.ShareAsync([app], StorageMediaType.FolderAppControl);
                        break;
                }
            });
            popupMenu.Show();
        }
        /// <summary>
        /// The tagged package is saved on every tap, even when it equals the stored one. The
        /// restart prompt appears only when the package differs from the one the service has
        /// loaded, so picking the in-use pack again after choosing another saves it without a
        /// prompt.
        /// </summary>
        private void IconPackRadioButton_Click(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            string packageName = (string)radioButton.Tag;
            radioButton.Checked = true;
            if (packageName != null)
            {
                MainActivity.LauncherSettings.SetIconAppPackage(packageName);
                string packageNameInUse = MainActivity.IconPackService.IconPackPackageNameInUse;
                if (packageNameInUse != packageName)
                {
                    // The flag is raised before the dialog appears, marking the icon pack service
                    // for disposal on restart.
                    MainActivity.IconPackServiceNeedsDisposingBeforeRestart = true;
                    BaseUtilities.ShowConfirmationDialogForRestartingLauncher(MainActivity, Resource.String.message_restart_required);
                }
            }
        }
        /// <summary>
        /// Closing the view disposes it, which runs the cleanup in Dispose(bool).
        /// </summary>
        public override void OnViewClosed()
        {
            Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                BaseUtilities.RemoveButtonHandlers(downloadIconPacksButton, DownloadIconPacksButton_Click);
                downloadIconPacksButton?.Dispose();
                RemoveIconPacksEventHandlers();
                RegisterOrUnRegisterEvents(false);
                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Walks every child of the radio group, the default entry included, and detaches both the
        /// tap handler and the long-press handler.
        /// </summary>
        private void RemoveIconPacksEventHandlers()
        {
            int count = iconPacksRadioGroup.ChildCount;
            for (int i = 0; i < count; i++)
            {
                View view = iconPacksRadioGroup.GetChildAt(i);
                BaseUtilities.RemoveButtonHandlers(view, IconPackRadioButton_Click);
                view.LongClick -= IconPackRadioButton_LongClick;
            }
        }
    }
}
