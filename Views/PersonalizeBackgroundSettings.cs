/*
 * A settings panel for the desktop background, with four sources: a bundled wallpaper picked from
 * a thumbnail strip, a solid color, the system wallpaper, or the Bing image. DrawViews inflates
 * the layout first, then InitializeView finds each control, seeds it from the stored settings and
 * wires handlers. OnRadioButtonClicked shows only the section for the checked source, and it
 * writes the choice back only when a real click event arrives. The class also listens to its own
 * seek bar for the slideshow interval and subscribes to BingWallpaperChanged to refresh the Bing
 * labels. Dispose, reached through OnViewClosed, removes every subscription and disposes the
 * controls.
 */
using Android.Content;
using Android.Content.Res;
using Orientation = Android.Widget.Orientation;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Implements the seek bar listener itself so the slideshow timer bar can report progress
    /// without a separate listener object.
    /// </summary>
    public class PersonalizeBackgroundSettings : PersonalizeSettingsBase, SeekBar.IOnSeekBarChangeListener
    {
        private RadioButton radioWinXWallpaper;
        private RadioButton radioColor;
        private RadioButton radioSystemWallpaper;
        private RadioButton radioBingWallpaper;
        private LinearLayout winXWallpapersContainer;
        private LinearLayout bingWallpapersContainer;
        private ColorSettingControl desktopColorSettingControl;
        private TextView slideshowTimerHoursLabel;
        private AndroidX.AppCompat.Widget.AppCompatSeekBar slideshowTimerHoursBar;
        /// <summary>
        /// The thumbnail currently shown as the chosen wallpaper; it stays null when the stored
        /// wallpaper index matches no thumbnail.
        /// </summary>
        private ThumbnailImageControl selectedWallpaperThumbnailView;
        private TextView bingWallPaperTitle;
        private TextView bingWallPaperCopyright;
        private TextView bingWallpaperChangeTimeLabel;
        private IconizedSwitch startSlideshowSwitch;
        private IconizedSwitch alignWallpaperAspectRatioSwitch;
        private IconizedSwitch changeBingWallpaperDailySwitch;
        private IconizedButton selectWallpaperButton;
        private IconizedButton configureWallpaperButton;
        private IconizedSwitch useHighResolutoinBingImageSwitch;

        /// <summary>
        /// Log tag shared by every Log call in this class.
        /// </summary>
        private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeBackgroundSettings).Name;

        public PersonalizeBackgroundSettings(Context context) : base(context) { }
        public PersonalizeBackgroundSettings(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PersonalizeBackgroundSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        /// <summary>
        /// Constructor used by the Xamarin runtime when it wraps a Java object that already exists.
        /// </summary>
        protected PersonalizeBackgroundSettings(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as the root attaches the inflated children directly to this view.
            inflater.Inflate(Resource.Layout.personalize_back_layout, this);
            // -1 for both width and height is MATCH_PARENT, so the panel fills its parent.
            LayoutParameters = new LinearLayout.LayoutParams(-1, -1);
            Orientation = Orientation.Vertical;
        }

        protected override void InitializeView()
        {
            Log.Info(TAG, $"Inside {nameof(InitializeView)}");
            radioWinXWallpaper = FindViewById<RadioButton>(Resource.Id.radioWinXWallpaper);
            radioColor = FindViewById<RadioButton>(Resource.Id.radioColor);
            radioSystemWallpaper = FindViewById<RadioButton>(Resource.Id.radioSystemWallpaper);
            radioBingWallpaper = FindViewById<RadioButton>(Resource.Id.radioBingWallpaper);

            radioWinXWallpaper.SetTextColor(ThemeUtilities.MyTextColor);
            radioSystemWallpaper.SetTextColor(ThemeUtilities.MyTextColor);
            radioBingWallpaper.SetTextColor(ThemeUtilities.MyTextColor);
            radioColor.SetTextColor(ThemeUtilities.MyTextColor);

            alignWallpaperAspectRatioSwitch = FindViewById<IconizedSwitch>(Resource.Id.alignWallpaperAspectRatioSwitch);
            // The stored flag is negative ("don't align"), so the switch shows its inverse; the
            // handler negates it back before saving.
            alignWallpaperAspectRatioSwitch.Checked = !LauncherSettings.DontAlignWallpaperAspectRatio;
            alignWallpaperAspectRatioSwitch.CheckedChange += AlignWallpaperAspectRatioSwitch_CheckedChange;

            useHighResolutoinBingImageSwitch = FindViewById<IconizedSwitch>(Resource.Id.useHighResolutoinBingImage);
            // The Bing options are read and written through MainActivity.LauncherSettings rather
            // than the LauncherSettings used for the other options.
            useHighResolutoinBingImageSwitch.Checked = MainActivity.LauncherSettings.UseHighResolutoinBingImage;
            useHighResolutoinBingImageSwitch.CheckedChange += UseHighResolutoinBingImageSwitch_CheckedChange;

            changeBingWallpaperDailySwitch = FindViewById<IconizedSwitch>(Resource.Id.changeBingWallpaperDailySwitch);
            changeBingWallpaperDailySwitch.Checked = MainActivity.LauncherSettings.ChangeBingWallpaperDaily;
            changeBingWallpaperDailySwitch.CheckedChange += ChangeBingWallpaperDailySwitch_CheckedChange;

            bingWallPaperTitle = FindViewById<TextView>(Resource.Id.bingWallPaperTitle);
            bingWallPaperCopyright = FindViewById<TextView>(Resource.Id.bingWallPaperCopyright);
            bingWallpaperChangeTimeLabel = FindViewById<TextView>(Resource.Id.bingWallpaperChangeTimeLabel);

            winXWallpapersContainer = FindViewById<LinearLayout>(Resource.Id.winXWallpapersContainer);
            bingWallpapersContainer = FindViewById<LinearLayout>(Resource.Id.bingWallpapersContainer);

            desktopColorSettingControl = FindViewById<ColorSettingControl>(Resource.Id.desktopColorSettingControl);
            // The color control reports picks through DesktopColorSelectionChangeCallBack, which
            // saves the color.
            desktopColorSettingControl.Initialize(new Data.ColorSettingData()
            {
                InitialColorList = PersonalizeSettingsData.DesktopColors,
                SelectedColor = LauncherSettings.DesktopColor,
                CallbackFunction = DesktopColorSelectionChangeCallBack
            });

            // Any background type other than the three wallpaper kinds checks the color radio.
            switch (LauncherSettings.DesktopBackgroundType)
            {
                case DesktopBackgroundType.WinXWallpaper:
                    radioWinXWallpaper.Checked = true;
                    break;
                case DesktopBackgroundType.SystemWallpaper:
                    radioSystemWallpaper.Checked = true;
                    break;
                case DesktopBackgroundType.BingWallPaper:
                    radioBingWallpaper.Checked = true;
                    break;
                default:
                    radioColor.Checked = true;
                    break;
            }

            // Null sender and null event mean this pass only sets section visibility and saves
            // nothing; for the Bing source it also fills the labels from stored values. It runs
            // after the radio is checked and before click handlers are attached, so it cannot
            // trigger a save.
            OnRadioButtonClicked(null, null);

            BaseUtilities.ConfigureAsyncButtonHandlers(radioWinXWallpaper, OnRadioButtonClicked);
            BaseUtilities.ConfigureAsyncButtonHandlers(radioColor, OnRadioButtonClicked);
            BaseUtilities.ConfigureAsyncButtonHandlers(radioSystemWallpaper, OnRadioButtonClicked);
            BaseUtilities.ConfigureAsyncButtonHandlers(radioBingWallpaper, OnRadioButtonClicked);

            // On the first call selectedWallpaperThumbnailView is still null, so this does
            // nothing; PopulateWallPaperThumbnails sets the initial highlight itself.
            ConfigureWallpaperSelectionSettingBasedOnSlideShowSetting();

            // Builds the thumbnail strip and returns, through the out parameter, the thumbnail at
            // the stored WinX wallpaper index.
            PopulateWallPaperThumbnails(Resource.Id.winXWallpapersListContainer, PersonalizeSettingsData.WallPaperDrawables, PersonalizeSettingsData.WallPaperThumbnails, LauncherSettings.WinXWallpaperIndex, WallPaperThumbnailView_Click, out selectedWallpaperThumbnailView);
            selectWallpaperButton = FindViewById<IconizedButton>(Resource.Id.selectWallpaperButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(selectWallpaperButton, SelectWallpaperButton_Click);
            configureWallpaperButton = FindViewById<IconizedButton>(Resource.Id.configureWallpaperButton);
            BaseUtilities.ConfigureAsyncButtonHandlers(configureWallpaperButton, ConfigureWallpaperButton_Click);


            startSlideshowSwitch = FindViewById<IconizedSwitch>(Resource.Id.startSlideshowSwitch);
            startSlideshowSwitch.Checked = LauncherSettings.StartSlideshow;
            startSlideshowSwitch.CheckedChange += StartSlideshowSwitch_CheckedChange;

            slideshowTimerHoursLabel = FindViewById<TextView>(Resource.Id.slideshowTimerHoursLabel);
            slideshowTimerHoursBar = FindViewById<AndroidX.AppCompat.Widget.AppCompatSeekBar>(Resource.Id.slideshowTimerHoursBar);

            SetSlideshowTimerHoursLabel(LauncherSettings.SlideshowTimerHours);
            // The bar runs 0–23 and stands for 1–24 hours, so a stored value of 6 hours gives
            // progress 5.
            slideshowTimerHoursBar.Max = 23;
            // The progress is set before the listener is attached, so loading the stored value
            // does not fire OnProgressChanged and save it again.
            slideshowTimerHoursBar.Progress = LauncherSettings.SlideshowTimerHours - 1;
            slideshowTimerHoursBar.SetOnSeekBarChangeListener(this);
            // Subscribes to Bing updates; Dispose must remove this subscription.
            RegisterOrUnRegisterEvents(true);
            SetSlideshowTimerHoursVisibility();
        }

        private void StartSlideshowSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The setting is saved first because
            // ConfigureWallpaperSelectionSettingBasedOnSlideShowSetting reads
            // LauncherSettings.StartSlideshow.
            LauncherSettings.UpdateStartSlideshowSetting(startSlideshowSwitch.Checked);
            SetSlideshowTimerHoursVisibility();
            ConfigureWallpaperSelectionSettingBasedOnSlideShowSetting();
        }

        private void SelectWallpaperButton_Click(object sender, EventArgs e)
        {
            // The request code lets the activity recognize the picked image when the result comes
            // back.
            MainActivity.WinXWallpaperService.SelectImage(ActivityRequestCodes.PICK_IMAGE_FOR_WALLPAPER);
        }

        private void UseHighResolutoinBingImageSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            MainActivity.LauncherSettings.UpdateUseHighResolutoinBingImageSetting(useHighResolutoinBingImageSwitch.Checked);
        }

        private void ChangeBingWallpaperDailySwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            MainActivity.LauncherSettings.UpdateChangeBingWallpaperDailySetting(changeBingWallpaperDailySwitch.Checked);
        }

        private void AlignWallpaperAspectRatioSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Negated because the stored setting is the inverse of what the switch shows.
            LauncherSettings.UpdateDontAlignWallpaperAspectRatioSetting(!alignWallpaperAspectRatioSwitch.Checked);
        }

        private void LauncherSettings_BingWallpaperChanged(object sender, EventArgs e)
        {
            // When the title is empty the line is hidden; otherwise the title is inserted into a
            // localized format string.
            if (string.IsNullOrEmpty(MainActivity.LauncherSettings.BingWallpaperTitle))
            {
                bingWallPaperTitle.Visibility = ViewStates.Gone;
            }else
            {
                bingWallPaperTitle.Visibility = ViewStates.Visible;
                var text = string.Format(MainActivity.GetString(Resource.String.imageStory_someMessage), MainActivity.LauncherSettings.BingWallpaperTitle);
                bingWallPaperTitle.Text = text;
            }

            if (string.IsNullOrEmpty(MainActivity.LauncherSettings.BingCopyright))
            {
                bingWallPaperCopyright.Visibility = ViewStates.Gone;
            }else
            {
                bingWallPaperCopyright.Visibility = ViewStates.Visible;
                var text = MainActivity.LauncherSettings.BingCopyright;
                bingWallPaperCopyright.Text = text;
            }

            // The next change time is stored in UTC and shown in device-local time. This label is
            // always shown, unlike the two above.
            var changeAtDateTime = ConvertUtcDateTimeToLocalString(MainActivity.LauncherSettings.BingWallpaperToChangeAtDateTimeUtc);
            var labelText = string.Format(MainActivity.GetString(Resource.String.bingWallpaper_changeTime), changeAtDateTime);

            bingWallpaperChangeTimeLabel.Visibility = ViewStates.Visible;
            bingWallpaperChangeTimeLabel.Text = labelText;
        }

        private void SetSlideshowTimerHoursLabel(int hours)
        {
            // The hour count is inserted into a localized format string.
            slideshowTimerHoursLabel.Text = string.Format(Context.GetString(Resource.String.personalisation_picture_timer_hours), hours);
        }

        private void DesktopColorSelectionChangeCallBack(int id, string selectedColor)
        {
            // The id argument is not used; only the chosen color string is saved.
            LauncherSettings.SetDesktopColor(selectedColor);
        }

        private void OnRadioButtonClicked(object sender, EventArgs e)
        {
            // The sender is null on the initial call from InitializeView; on a real click the
            // tapped button is checked explicitly.
            var radioButtonClicked = sender;

            if (radioButtonClicked != null)
            {
                ((RadioButton)radioButtonClicked).Checked = true;
            }

            // The system wallpaper section is looked up on each call and is not cached in a field.
            LinearLayout selectSystemwallpaperContainer = FindViewById<LinearLayout>(Resource.Id.selectSystemWallpaperContainer);
            // Each branch makes exactly one of the four sections visible and hides the other
            // three.
            if (radioWinXWallpaper.Checked)
            {
                winXWallpapersContainer.Visibility = ViewStates.Visible;
                desktopColorSettingControl.Visibility = ViewStates.Gone;
                selectSystemwallpaperContainer.Visibility = ViewStates.Gone;
                bingWallpapersContainer.Visibility = ViewStates.Gone;

                // A non-null event marks a user click; only then is the chosen source saved.
                if (e != null)
                {
                    LauncherSettings.SetBackgroundWallpaper(DesktopBackgroundType.WinXWallpaper, true);
                }
            }

            if (radioColor.Checked)
            {
                winXWallpapersContainer.Visibility = ViewStates.Gone;
                desktopColorSettingControl.Visibility = ViewStates.Visible;
                selectSystemwallpaperContainer.Visibility = ViewStates.Gone;
                bingWallpapersContainer.Visibility = ViewStates.Gone;

                if (e != null)
                {
                    // Saves the current color again through SetDesktopColor, the same call the
                    // color picker uses.
                    LauncherSettings.SetDesktopColor(LauncherSettings.DesktopColor);
                }
            }
            else if (radioSystemWallpaper.Checked)
            {
                winXWallpapersContainer.Visibility = ViewStates.Gone;
                desktopColorSettingControl.Visibility = ViewStates.Gone;
                selectSystemwallpaperContainer.Visibility = ViewStates.Visible;
                bingWallpapersContainer.Visibility = ViewStates.Gone;

                if (e != null)
                {
                    LauncherSettings.SetBackgroundWallpaper(DesktopBackgroundType.SystemWallpaper, true);
                }
            }
            else if (radioBingWallpaper.Checked)
            {
                winXWallpapersContainer.Visibility = ViewStates.Gone;
                desktopColorSettingControl.Visibility = ViewStates.Gone;
                selectSystemwallpaperContainer.Visibility = ViewStates.Gone;
                bingWallpapersContainer.Visibility = ViewStates.Visible;

                if (e != null)
                {
                    LauncherSettings.SetBackgroundWallpaper(DesktopBackgroundType.BingWallPaper, true);
                }else
                {
                    // With no click event, the Bing labels are filled from stored values by
                    // calling the change handler directly.
                    LauncherSettings_BingWallpaperChanged(null, null);
                }
            }
        }

        private void ConfigureWallpaperSelectionSettingBasedOnSlideShowSetting()
        {
            if (selectedWallpaperThumbnailView is not null)
            {
                // The chosen thumbnail is highlighted only while the slideshow is off.
                selectedWallpaperThumbnailView.Selected = !LauncherSettings.StartSlideshow;
            }
        }

        private void ConfigureWallpaperButton_Click(object sender, EventArgs e)
        {
            // Opens the system Settings screen with request code 0 and shows the given message
            // resource if the activity cannot start.
            var intent = new Intent(Android.Provider.Settings.ActionSettings);
            ((MainActivity)Context).TryStartActivityForResult(intent, 0, Resource.String.message_failedToAddOrRemoveWidget, nameof(ConfigureWallpaperButton_Click), true);
        }

        private void WallPaperThumbnailView_Click(object sender, EventArgs e)
        {
            // Each thumbnail's click handler is wired in PopulateWallPaperThumbnails, so the
            // sender is always a ThumbnailImageControl.
            var clicked = (ThumbnailImageControl)sender;

            // Moves the highlight from the previous thumbnail to the clicked one.
            if (selectedWallpaperThumbnailView is not null)
            {
                selectedWallpaperThumbnailView.Selected = false;
                selectedWallpaperThumbnailView = clicked;
                selectedWallpaperThumbnailView.Selected = true;
            }

            // Choosing one wallpaper turns the slideshow off. If the switch was on, unchecking it
            // also fires StartSlideshowSwitch_CheckedChange, which hides the timer controls.
            startSlideshowSwitch.Checked = false;
            LauncherSettings.UpdateStartSlideshowSetting(startSlideshowSwitch.Checked);
            // Saves the clicked thumbnail's id as the wallpaper index.
            LauncherSettings.SetDefaultWallpaperIndex(clicked.WallpaperThumbnail.Id, true);
        }

        /// <summary>
        /// Convert the UTC datetime to local date
        /// and get the corresponding string
        /// </summary>
        /// <param name="utcDateTime">Datetime to be converted</param>
        /// <returns>Returns the local datetime</returns>
        private string ConvertUtcDateTimeToLocalString(DateTime utcDateTime)
        {
            // ToLocalTime moves the value from UTC to the device time zone before the shared
            // utility formats it with this two-part pattern.
            string format = "{0} {1}";
            return BaseUtilities.DateTimeToLocalString(MainActivity, utcDateTime.ToLocalTime(), format);
        }

        private void SetSlideshowTimerHoursVisibility()
        {
            // The timer label and bar are shown only while the slideshow switch is on.
            slideshowTimerHoursLabel.Visibility = startSlideshowSwitch.Checked ? ViewStates.Visible : ViewStates.Gone;
            slideshowTimerHoursBar.Visibility = startSlideshowSwitch.Checked ? ViewStates.Visible : ViewStates.Gone;
        }

        private void PopulateWallPaperThumbnails(int containerId, IList<int> wallPapersDrawableList, IList<int> wallPapersThumbnailList, int selectedWallpaperPosition, EventHandler eventHandler, out ThumbnailImageControl selectedWallpaperView)
        {
            // An out parameter must be assigned; it stays null when the selected position is
            // negative or not less than the count.
            selectedWallpaperView = null;

            var container = FindViewById<LinearLayout>(containerId);
            // The count comes from the drawable list, so the thumbnail list needs at least as many
            // entries or the indexing below throws.
            var count = wallPapersDrawableList.Count;
            for (int i = 0; i < count; i++)
            {
                // Each thumbnail is created in code and given its index i along with its full
                // image and its thumbnail image.
                var thumbnailView = new ThumbnailImageControl(MainActivity);
                thumbnailView.Initialize(i, wallPapersDrawableList[i], wallPapersThumbnailList[i]);
                container.AddView(thumbnailView);

                BaseUtilities.ConfigureAsyncButtonHandlers(thumbnailView, eventHandler);
                if (selectedWallpaperPosition == i)
                {
                    // The matching thumbnail is kept even while the slideshow hides its highlight,
                    // so the highlight can be turned back on later.
                    thumbnailView.Selected = !LauncherSettings.StartSlideshow;
                    selectedWallpaperView = thumbnailView;
                }
            }
        }

        private void RegisterOrUnRegisterEvents(bool register)
        {
            if (register)
            {
                // The settings object holds a reference to this handler. Without the matching
                // removal it would keep calling this view after disposal.
                MainActivity.LauncherSettings.BingWallpaperChanged += LauncherSettings_BingWallpaperChanged;
            }
            else
            {
                MainActivity.LauncherSettings.BingWallpaperChanged -= LauncherSettings_BingWallpaperChanged;
            }
        }

        public override void OnViewClosed()
        {
            // The parameterless Dispose calls Dispose(true), which runs the override below.
            base.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are released only on explicit disposal, not when a finalizer runs.
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                alignWallpaperAspectRatioSwitch.CheckedChange -= AlignWallpaperAspectRatioSwitch_CheckedChange;
                changeBingWallpaperDailySwitch.CheckedChange -= ChangeBingWallpaperDailySwitch_CheckedChange;
                useHighResolutoinBingImageSwitch.CheckedChange -= UseHighResolutoinBingImageSwitch_CheckedChange;

                BaseUtilities.RemoveButtonHandlers(radioWinXWallpaper, OnRadioButtonClicked);
                BaseUtilities.RemoveButtonHandlers(radioColor, OnRadioButtonClicked);
                BaseUtilities.RemoveButtonHandlers(radioSystemWallpaper, OnRadioButtonClicked);
                BaseUtilities.RemoveButtonHandlers(radioBingWallpaper, OnRadioButtonClicked);

                BaseUtilities.RemoveButtonHandlers(selectWallpaperButton, SelectWallpaperButton_Click);
                BaseUtilities.RemoveButtonHandlers(configureWallpaperButton, ConfigureWallpaperButton_Click);


                startSlideshowSwitch.CheckedChange -= StartSlideshowSwitch_CheckedChange;
                // The listener is cleared before the bar is disposed further down.
                slideshowTimerHoursBar.SetOnSeekBarChangeListener(null);
                // Removes each thumbnail's click handler and disposes the thumbnail views.
                RemoveThumbnailsEventHandlers(Resource.Id.winXWallpapersListContainer, WallPaperThumbnailView_Click);

                RegisterOrUnRegisterEvents(false);

                desktopColorSettingControl?.Dispose();
                startSlideshowSwitch?.Dispose();
                slideshowTimerHoursBar?.Dispose();
                useHighResolutoinBingImageSwitch?.Dispose();
                selectedWallpaperThumbnailView?.Dispose();
                alignWallpaperAspectRatioSwitch?.Dispose();
                changeBingWallpaperDailySwitch?.Dispose();
                selectWallpaperButton?.Dispose();
                configureWallpaperButton?.Dispose();

                Log.Debug(TAG, "Disposed");
            }
            // The base class releases its own resources last.
            base.Dispose(disposing);
        }

        private void RemoveThumbnailsEventHandlers(int containerId, EventHandler eventHandler)
        {
            var container = FindViewById<LinearLayout>(containerId);
            // Views are not removed from the container here, so the count and indices stay stable
            // during the loop.
            var count = container.ChildCount;
            for (int i = 0; i < count; i++)
            {
                var view = container.GetChildAt(i);
                BaseUtilities.RemoveButtonHandlers(view, eventHandler);
                view.Dispose();
            }
        }
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // Progress 0–23 maps to 1–24 hours; for example, progress 11 saves 12 hours. The value
            // is saved whether or not the user made the change.
            var slideShowTimerHours = progress + 1;
            LauncherSettings.SetSlideshowTimerHours(slideShowTimerHours);
            SetSlideshowTimerHoursLabel(slideShowTimerHours);
        }

        /// <summary>
        /// Required by the interface; nothing is done when a drag starts.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Required by the interface; the value is already saved in OnProgressChanged.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar seekBar)
        {
        }
    }
}
