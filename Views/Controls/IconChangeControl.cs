/*
 * Lets the user choose a replacement icon for one app, either from an installed icon pack or from
 * an image the user selects, and shows a live preview of the result. Initialize must be called
 * once after the layout is inflated. It reads any icon data already stored for the app, builds one
 * radio button per installed pack, and starts a BackgroundWorker that resolves the bitmap for the
 * picked pack. The worker's completion handler puts the bitmap into a preview and re-enables the
 * buttons. The owning IconChangeDialog reads PickedIconPackPackageName and
 * IconBitmapForAppUsingNewIconPack when OK is pressed, and the control tells the dialog when OK
 * may be pressed. OnDismiss tears everything down through Dispose.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Android.Util;
using AndroidX.Palette.Graphics;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using View = Android.Views.View;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class IconChangeControl : LinearLayout
    {
        private IAppUniqueInfo appUniqueInfo;
        private AppType appType;
        private LauncherActivityInfo launcherActivityInfo;
        private IconChangeDialog iconChangeDialog;
        /// <summary>
        /// Pack and bitmap already stored in this app's custom metadata, or null when there are
        /// none. Comparing against them decides whether OK is enabled and whether the worker can
        /// reuse the stored bitmap instead of loading it again.
        /// </summary>
        private string initialIconPackPackageName;
        private Bitmap initialIconPackBitmap;
        private RadioGroup iconPacksRadioGroup;
        private TextView warningTextView;
        private LinearLayout previewIconContainer;
        private RadioGroup iconChangeOptionsRadioGroup;
        private LinearLayout iconPackIconChangeConfigContainer;
        private ProgressBar iconPackListLoadingProgress;
        private IconizedSwitch showAppIconPreviewSwitch;
        private IList<IconPackApp> iconPackApps;
        /// <summary>
        /// Button for the pack that starts out picked. It stays null when that pack is not
        /// installed.
        /// </summary>
        private RadioButton selectedRadioButton;
        private RadioButton manualIconChangeRadioButton;
        private RadioButton iconPackIconChangeRadioButton;
        private IconizedButton selectAppIconFromImage;
        private IconizedButton iconPackSettingsButton;
        private IconizedButton appsCustomizationSettingsButton;
        private PreviewAppControl previewAppView;
        /// <summary>
        /// Set by Dispose. The worker's completion handler checks it because the dialog can close
        /// before a background fetch finishes.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Every lookup goes through the static activity instance, not the Context passed to the
        /// constructor.
        /// </summary>
        protected MainActivityBase mainActivity
        {
            get => MainActivityBase.MainActivityInstance;
        }

        /// <summary>
        /// Starts as the pack stored for this app, or the launcher-wide pack in use when none is
        /// stored. It changes on each pack radio click and is passed to the worker and read by the
        /// dialog on OK.
        /// </summary>
        public string PickedIconPackPackageName
        {
            get;
            private set;
        }

        /// <summary>
        /// Bitmap currently shown in the preview. Clicking a new pack sets it to null until a fetch
        /// delivers one, so it stays null while previews are turned off.
        /// </summary>
        public Bitmap IconBitmapForAppUsingNewIconPack
        {
            get;
            private set;
        }

        public IconChangeControl(Context context) : base(context)
        {
            DrawViews();
        }

        public IconChangeControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews();
        }

        public IconChangeControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews();
        }

        /// <summary>
        /// Used when the Java peer already exists, so the layout is not inflated again here.
        /// </summary>
        protected IconChangeControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflates the layout with this control as the root, so the FindViewById calls in
        /// Initialize find its children.
        /// </summary>
        private void DrawViews()
        {
            var inflater = (LayoutInflater)mainActivity.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.IconChangeControl, this);
        }

        /// <summary>
        /// Stores the arguments and stored metadata first, because RefreshIconPacksRadioButtonsView
        /// and the worker depend on them. The owning dialog is kept so this control can enable or
        /// disable its OK button.
        /// </summary>
        public void Initialize(IAppUniqueInfo appUniqueInfo, AppType appType, LauncherActivityInfo launcherActivityInfo, IconChangeDialog iconChangeDialog)
        {
            this.appUniqueInfo = appUniqueInfo;
            this.appType = appType;
            this.launcherActivityInfo = launcherActivityInfo;
            this.iconChangeDialog = iconChangeDialog;

            var appCustomMetadata = mainActivity.AppService.GetAppsCustomMetadata().GetAppCustomMetadata(this.appUniqueInfo);
            this.initialIconPackPackageName = appCustomMetadata?.IconPackPackageName;
            this.initialIconPackBitmap = appCustomMetadata?.IconBitmap;

            iconPacksRadioGroup = FindViewById<RadioGroup>(Resource.Id.iconPacksRadioGroup);
            warningTextView = FindViewById<TextView>(Resource.Id.warningTextView);
            previewIconContainer = FindViewById<LinearLayout>(Resource.Id.previewIconContainer);
            // Legacy Windows 10 mode draws square corners; otherwise the device's narrow radius is
            // used.
            var radius = mainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : mainActivity.DeviceConstants.NarrowRadius;
            previewIconContainer.SetRoundedViewColorAndRadius(ThemeUtilities.WindowColorGradient2, radius, ThemeUtilities.OutlineColor1);
            iconChangeOptionsRadioGroup = FindViewById<RadioGroup>(Resource.Id.iconChangeOptionsRadioGroup);
            selectAppIconFromImage = FindViewById<IconizedButton>(Resource.Id.selectAppIconFromImage);
            iconPackSettingsButton = FindViewById<IconizedButton>(Resource.Id.iconPackSettingsButton);
            iconPackSettingsButton.ConfigureAsyncButtonHandlers(IconPackSettingsButton_Click);

            // Non-app entries, and apps whose icon pack service is working, get the option group
            // and a memory warning. An app without a working service instead gets a warning, a
            // shortcut to icon pack settings and a disabled OK button.
            if (appType != AppType.App || mainActivity.IconPackService.IsOperational)
            {
                warningTextView.Text = mainActivity.GetString(Resource.String.iconChangeControl_memoryWarningText);
                iconPackSettingsButton.Visibility = ViewStates.Gone;
                iconChangeOptionsRadioGroup.Visibility = ViewStates.Visible;
            }
            else
            {
                warningTextView.Text = mainActivity.GetString(Resource.String.iconChangeControl_noIconpackOperationalWarningText);
                iconPackSettingsButton.Visibility = ViewStates.Visible;
                iconChangeOptionsRadioGroup.Visibility = ViewStates.Gone;
                this.iconChangeDialog.DisableOKButton();
            }

            iconPackListLoadingProgress = FindViewById<ProgressBar>(Resource.Id.iconPackListLoadingProgress);
            showAppIconPreviewSwitch = FindViewById<IconizedSwitch>(Resource.Id.showAppIconPreviewSwitch);
            // The switch mirrors a launcher-wide setting, so toggling it here also affects
            // previews in later dialogs.
            showAppIconPreviewSwitch.Checked = mainActivity.LauncherSettings.ShowAppIconPreview;
            showAppIconPreviewSwitch.CheckedChange += ShowAppIconPreviewSwitch_CheckedChange;
            appsCustomizationSettingsButton = FindViewById<IconizedButton>(Resource.Id.appsCustomizationSettingsButton);
            appsCustomizationSettingsButton.ConfigureAsyncButtonHandlers(AppsCustomizationSettingsButton_Click);
            // Must come after the preview switch, progress bar and preview container are looked
            // up, because for non-app entries it hides them.
            InitializeTopRadioButtons();
            // Sets PickedIconPackPackageName, which the fetch below passes to the worker.
            RefreshIconPacksRadioButtonsView();
            RegisterOrUnRegisterEvents(true);
            FetchBitmapDetailsInBackground();
        }

        /// <summary>
        /// Turning previews off only hides the container. Turning them on starts a new fetch, which
        /// shows the progress bar and rebuilds the preview itself.
        /// </summary>
        private void ShowAppIconPreviewSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            mainActivity.LauncherSettings.UpdateShowAppIconPreviewSetting(showAppIconPreviewSwitch.Checked);

            if (!showAppIconPreviewSwitch.Checked)
            {
                previewIconContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                FetchBitmapDetailsInBackground();
            }
        }

        /// <summary>
        /// Dismisses the dialog first, then opens a Personalize window. The two settings buttons
        /// differ only in the final argument they pass.
        /// </summary>
        private void AppsCustomizationSettingsButton_Click(object sender, EventArgs e)
        {
            iconChangeDialog.Dismiss();
            mainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", DesktopAffiliation.None, 8);
        }

        private void IconPackSettingsButton_Click(object sender, EventArgs e)
        {
            iconChangeDialog.Dismiss();
            mainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", DesktopAffiliation.None, 17);
        }

        /// <summary>
        /// Apps default to the icon-pack option. Other entry types can only use a manual image, so
        /// the pack option, preview switch, progress bar and preview are all hidden.
        /// </summary>
        private void InitializeTopRadioButtons()
        {
            manualIconChangeRadioButton = FindViewById<RadioButton>(Resource.Id.manualIconChangeRadioButton);
            iconPackIconChangeRadioButton = FindViewById<RadioButton>(Resource.Id.iconPackIconChangeRadioButton);
            manualIconChangeRadioButton.SetTextColor(ThemeUtilities.MyTextColor);
            iconPackIconChangeRadioButton.SetTextColor(ThemeUtilities.MyTextColor);
            iconPackIconChangeConfigContainer = FindViewById<LinearLayout>(Resource.Id.iconPackIconChangeConfigContainer);

            if (appType == AppType.App)
            {
                iconPackIconChangeRadioButton.Checked = true;
            }
            else
            {
                manualIconChangeRadioButton.Checked = true;
                iconPackIconChangeRadioButton.Visibility = ViewStates.Gone;
                showAppIconPreviewSwitch.Visibility = ViewStates.Gone;
                iconPackListLoadingProgress.Visibility = ViewStates.Gone;
                previewIconContainer.Visibility = ViewStates.Gone;
            }

            // Called once with a null sender so the visibility matches whichever option was
            // checked above, before any click handler is attached.
            OnIconChangeRadioButtonClick(null, null);
            iconPackIconChangeRadioButton.ConfigureAsyncButtonHandlers(OnIconChangeRadioButtonClick);
            manualIconChangeRadioButton.ConfigureAsyncButtonHandlers(OnIconChangeRadioButtonClick);
            selectAppIconFromImage = FindViewById<IconizedButton>(Resource.Id.selectAppIconFromImage);
            selectAppIconFromImage.ConfigureAsyncButtonHandlers(SelectAppIconFromImage_Click);

        }

        /// <summary>
        /// Records the target app on the shared icon pack service before requesting an image, so
        /// the app is known when the PICK_IMAGE_FOR_ICON result is handled.
        /// </summary>
        private void SelectAppIconFromImage_Click(object sender, EventArgs e)
        {
            mainActivity.IconPackService.CurrentAppUniqueInfoForIconChange = appUniqueInfo;
            mainActivity.WinXWallpaperService.SelectImage(ActivityRequestCodes.PICK_IMAGE_FOR_ICON);
        }

        /// <summary>
        /// A non-null sender is the clicked option, which gets checked first; a null sender only
        /// re-applies visibility. The icon-pack option shows the pack list and hides the image
        /// button, and the manual option does the reverse.
        /// </summary>
        private void OnIconChangeRadioButtonClick(object sender, EventArgs e)
        {
            if (sender != null)
            {
                ((RadioButton)sender).Checked = true;
            }

            if (iconPackIconChangeRadioButton.Checked)
            {
                iconPackIconChangeConfigContainer.Visibility = ViewStates.Visible;
                selectAppIconFromImage.Visibility = ViewStates.Gone;
            }

            if (manualIconChangeRadioButton.Checked)
            {
                selectAppIconFromImage.Visibility = ViewStates.Visible;
                iconPackIconChangeConfigContainer.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Rebuilds the pack buttons from the installed packs. The picked pack is the stored one,
        /// falling back to the launcher-wide pack in use. For example, with no stored pack and pack
        /// P in use, P is both checked and highlighted. The pack in use gets a background tint
        /// whether or not it is picked.
        /// </summary>
        private void RefreshIconPacksRadioButtonsView()
        {
            iconPackApps = mainActivity.IconPackService.LoadInstalledIconPacks();
            iconPacksRadioGroup.RemoveAllViews();

            this.PickedIconPackPackageName = this.initialIconPackPackageName;

            // A null and an empty stored name both count as no stored pack.
            if (string.IsNullOrEmpty(this.PickedIconPackPackageName))
            {
                this.PickedIconPackPackageName = mainActivity.IconPackService.IconPackPackageNameInUse;
            }

            RadioButton radioButtonWithCurrentIconPackAppPackageName = null;
            foreach (var iconPackApp in iconPackApps)
            {
                var radioButton = CreateRadioButtonAndAddToRadioGroup(iconPackApp);

                if (iconPackApp.PackageName == this.PickedIconPackPackageName)
                {
                    selectedRadioButton = radioButton;
                }

                if (iconPackApp.PackageName == mainActivity.IconPackService.IconPackPackageNameInUse)
                {
                    radioButtonWithCurrentIconPackAppPackageName = radioButton;
                }
            }

            // If the picked pack is not installed, no button is checked, but
            // PickedIconPackPackageName keeps the name.
            if (selectedRadioButton != null)
            {
                selectedRadioButton.Checked = true;
            }

            if (radioButtonWithCurrentIconPackAppPackageName != null)
            {
                radioButtonWithCurrentIconPackAppPackageName.SetBackgroundColor(ThemeUtilities.WindowColorGradient2);
            }
        }

        /// <summary>
        /// Tag carries the package name, which IconPackRadioButton_Click reads back to learn which
        /// pack was chosen.
        /// </summary>
        private RadioButton CreateRadioButtonAndAddToRadioGroup(IconPackApp iconPackApp)
        {
            var radioButton = new RadioButton(mainActivity)
            {
                Text = iconPackApp.Label,
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent),
                Tag = iconPackApp.PackageName,
                TextAlignment = TextAlignment.ViewStart
            };

            radioButton.SetTextColor(ThemeUtilities.MyTextColor);
            

            var iconForIconPack = iconPackApp.Icon; // Fetch requested icon for the iconpack.
            if (iconForIconPack != null)
            {
                var appSize = mainActivity.DeviceConstants.AppSize;
                // Bounds must be set because SetCompoundDrawablesRelative, unlike the
                // WithIntrinsicBounds variant, draws the drawable at its existing bounds.
                iconForIconPack.SetBounds(0, 0, appSize, appSize);
                radioButton.SetCompoundDrawablesRelative(iconForIconPack, null, null, null);
                radioButton.CompoundDrawablePadding = mainActivity.DeviceConstants.TinyMargin;
            }

            var margin = mainActivity.DeviceConstants.TinyMargin;
            radioButton.SetPaddingRelative(0, margin, 0, margin);
            radioButton.ConfigureAsyncButtonHandlers(IconPackRadioButton_Click);
            iconPacksRadioGroup.AddView(radioButton);
            return radioButton;
        }

        /// <summary>
        /// OK is enabled only when the new pack differs from both the pack in use and the stored
        /// pack. For example, with stored A and in-use B, clicking C enables OK, while clicking A
        /// or B disables it.
        /// </summary>
        private void IconPackRadioButton_Click(object sender, EventArgs e)
        {
            var radioButton = ((RadioButton)sender);
            radioButton.Checked = true;
            this.PickedIconPackPackageName = (string)(radioButton.Tag);

            if (this.PickedIconPackPackageName != mainActivity.IconPackService.IconPackPackageNameInUse &&
                this.PickedIconPackPackageName != this.initialIconPackPackageName)
            {
                // The old preview bitmap is recycled unless it is the stored bitmap, which comes
                // from the app's metadata and is left alone here.
                if (this.IconBitmapForAppUsingNewIconPack != this.initialIconPackBitmap)
                {
                    this.IconBitmapForAppUsingNewIconPack?.Recycle();
                }
                this.IconBitmapForAppUsingNewIconPack = null;
                this.iconChangeDialog.EnableOKButton();
            }
            else
            {
                this.iconChangeDialog.DisableOKButton();
            }

            // Starts a fetch for the new pack. It does nothing while previews are off.
            FetchBitmapDetailsInBackground();
        }

        /// <summary>
        /// Runs only while previews are enabled. It shows the progress bar, clears the preview, and
        /// disables the pack buttons, option buttons and OK until the worker finishes, so the pick
        /// cannot change during a fetch.
        /// </summary>
        public void FetchBitmapDetailsInBackground()
        {

            if (mainActivity.LauncherSettings.ShowAppIconPreview)
            {
                iconPackListLoadingProgress.Visibility = ViewStates.Visible;
                previewIconContainer.Visibility = ViewStates.Gone;
                previewIconContainer.RemoveAllViews();

                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += BackgroundWorker_DoWork;
                backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
                ChangeActiveStateOfButtons(false);
                // The name is passed as the worker argument, so DoWork uses the pick as it was
                // when the fetch started.
                backgroundWorker.RunWorkerAsync(PickedIconPackPackageName);
            }
        }

        /// <summary>
        /// Runs on a background thread. When the requested pack is the stored one and a stored
        /// bitmap exists, that bitmap is reused; otherwise the icon pack service loads one. A null
        /// result is shown as error text by the completion handler.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var iconPackPackageName = (string)e.Argument;

            if (iconPackPackageName == this.initialIconPackPackageName && this.initialIconPackBitmap != null)
            {
                e.Result = this.initialIconPackBitmap;
            }
            else
            {
                e.Result = mainActivity.IconPackService.FetchBitmapFromIconPack(iconPackPackageName, appUniqueInfo, launcherActivityInfo);
            }
            
        }

        /// <summary>
        /// Returns early if the control was disposed while the worker ran. A cancelled or failed
        /// fetch shows a toast.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }

                iconPackListLoadingProgress.Visibility = ViewStates.Gone;

                if (e.Cancelled || e.Error != null)
                {
                    BaseUtilities.ShowToast(mainActivity, Resource.String.errorMessage_actionFailed, ToastLength.Long);
                }

                // Reading Result when Error is set throws, so after a failed fetch control jumps
                // to the catch and the preview stays empty.
                if (e.Result != null)
                {
                    SetIconBitmapAndSetPreviewFromNewBitmap((Bitmap)e.Result);
                }
                else
                {
                    // With no bitmap, a centered error message takes the place of the preview.
                    var textView = new TextView(mainActivity)
                    {
                        Text = mainActivity.GetString(Resource.String.iconChangeControl_errorFetchingBitmap)
                    };

                    var margin = mainActivity.DeviceConstants.ControlMargin;
                    textView.SetPaddingRelative(margin, margin, margin, margin);
                    textView.Gravity = GravityFlags.Center;
                    previewIconContainer.AddView(textView);
                }
            }
            catch
            {

            }
            finally
            {
                // The finally also runs after the early return above, so the disposed check must
                // be repeated here. Re-enabling the buttons also re-enables OK.
                if (!isDisposed)
                {
                    previewIconContainer.Visibility = ViewStates.Visible;
                    ChangeActiveStateOfButtons(true);
                }
            }
           
        }

        /// <summary>
        /// Disposes any earlier preview control and builds a new one. The preview entry is a plain
        /// app carrying this app's package, name and label, and its context menu is hidden.
        /// </summary>
        private void SetIconBitmapAndSetPreviewFromNewBitmap(Bitmap bitmap)
        {
            previewIconContainer.RemoveAllViews();
            this.IconBitmapForAppUsingNewIconPack = bitmap;
            previewAppView?.Dispose();
            previewAppView = new PreviewAppControl(mainActivity);

            var previewApp = new Data.App.App()
            {
                PackageName = appUniqueInfo.PackageName,
                Name = appUniqueInfo.Name,
                AppType = AppType.App,
                Label = launcherActivityInfo.Label,
            };

            previewAppView.Initialize(previewApp, this.IconBitmapForAppUsingNewIconPack, false);
            previewAppView.HideContextMenu = true;
            previewIconContainer.AddView(previewAppView);
        }

        /// <summary>
        /// Treats every child of the pack group as a RadioButton, which is all that
        /// CreateRadioButtonAndAddToRadioGroup adds. The OK button follows the same flag.
        /// </summary>
        private void ChangeActiveStateOfButtons(bool enabled)
        {
            int childCount = iconPacksRadioGroup.ChildCount;

            for (var index = 0; index < childCount; ++index)
            {
                var view = (RadioButton)iconPacksRadioGroup.GetChildAt(index);
                view.Enabled = enabled;
            }

            manualIconChangeRadioButton.Enabled = enabled;
            iconPackIconChangeRadioButton.Enabled = enabled;

            if (enabled)
            {
                this.iconChangeDialog.EnableOKButton();
            }
            else
            {
                this.iconChangeDialog.DisableOKButton();
            }
        }

        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
            }
            else
            {
            }
        }

        /// <summary>
        /// Called from the dialog's OnDestroyView and disposes this control right away.
        /// </summary>
        public void OnDismiss()
        {
            Dispose();
        }

        /// <summary>
        /// Detaches the click handler from each pack button built in
        /// RefreshIconPacksRadioButtonsView.
        /// </summary>
        private void RemoveIconPackRadioButtonsEventHandlers()
        {
            var radioButtonsCount = this.iconPacksRadioGroup.ChildCount;
            for (var index = 0; index < radioButtonsCount; ++index)
            {
                var child = this.iconPacksRadioGroup.GetChildAt(index);
                child.RemoveButtonHandlers(IconPackRadioButton_Click);
            }
        }

        /// <summary>
        /// Repeated calls do nothing because of the isDisposed guard. The dialog reference is
        /// dropped and handlers are detached before the child views are disposed. isDisposed is set
        /// on both the disposing and finalizer paths, which lets a pending worker completion skip
        /// its UI work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;
            if (disposing)
            {
                RegisterOrUnRegisterEvents(false);
                iconChangeDialog = null;
                iconPackSettingsButton.RemoveButtonHandlers(IconPackSettingsButton_Click);
                showAppIconPreviewSwitch.CheckedChange -= ShowAppIconPreviewSwitch_CheckedChange;
                appsCustomizationSettingsButton.RemoveButtonHandlers(AppsCustomizationSettingsButton_Click);
                iconPackIconChangeRadioButton.RemoveButtonHandlers(OnIconChangeRadioButtonClick);
                manualIconChangeRadioButton.RemoveButtonHandlers(OnIconChangeRadioButtonClick);
                selectAppIconFromImage.RemoveButtonHandlers(SelectAppIconFromImage_Click);
                RemoveIconPackRadioButtonsEventHandlers();
                iconPackSettingsButton?.Dispose();
                showAppIconPreviewSwitch?.Dispose();
                appsCustomizationSettingsButton?.Dispose();
                selectAppIconFromImage?.Dispose();
                previewAppView?.Dispose();
                previewIconContainer?.Dispose();

            }
            isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
