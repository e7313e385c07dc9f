/*
 * Shows the device's supported-language list and a button that opens the system language settings.
 * Initialize builds the list from a string array resource, sorts it, and wires the button, hiding
 * it when the language-settings intent is not available on the device. The population hooks do no
 * work. Disposal removes the click handler before it releases the button.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public class LanguagesViewLayout : DynamicViewLayoutBase
    {
        private static readonly string TAG = "TalmeRexWinX_" + nameof(LanguagesViewLayout);

        public LanguagesViewLayout(Context context) : base(context) { }
        public LanguagesViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LanguagesViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected LanguagesViewLayout(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private CompoundButtonControl changeLanguageSettings;

        protected override void Initialize()
        {
            Log.Info(TAG, "Inside Initialize");
            base.Initialize();

            // Looked up after base.Initialize has run.
            changeLanguageSettings = FindViewById<CompoundButtonControl>(Resource.Id.changeLanguageSettings);

            // Hidden when the device lacks the language-settings intent, though the handler is
            // still attached below.
            if (!MainActivityBase.PermissionsManager.DoesLanguageSettingsIntentExistOnDevice())
            {
                changeLanguageSettings.Visibility = ViewStates.Gone;
            }

            changeLanguageSettings.ConfigureAsyncButtonHandlers(OnButtonClick);

            var supportedLanguagesContainer = FindViewById<LinearLayout>(Resource.Id.supportedLanguagesContainer);
            // Sorted with the default string comparer, so the displayed order follows the current
            // culture rather than the order in the resource.
            var supportedLanguages = MainActivityBase.Resources.GetTextArray(Resource.Array.supportedLanguages).OrderBy(t => t);

            int controlMargin = (int)Context.Resources.GetDimension(Resource.Dimension.controlMargin);

            foreach (var supportedLanguage in supportedLanguages)
            {
                var supportedLanguageTextView = new TextView(MainActivityBase)
                {
                    Text = supportedLanguage,
                    TextAlignment = TextAlignment.ViewStart,
                    TextSize = MainActivityBase.DeviceConstants.TextSize
                };

                // Only top padding is applied, so each row sits one control margin below the
                // previous one and the last row has none beneath it.
                supportedLanguageTextView.SetPaddingRelative(controlMargin, controlMargin, controlMargin, 0);

                supportedLanguagesContainer.AddView(supportedLanguageTextView);
            }
        }

        /// <summary>
        /// Awaits the press effect to completion, then starts the locale settings activity with
        /// request code 0. A message resource, a description string and true are passed along with
        /// it.
        /// </summary>
        private async void OnButtonClick(object sender, EventArgs e)
        {
            var button = (View)sender;

            await BaseUtilities.ShowPressEffectAsync(button);

            Intent languagesSetting = new Intent(Android.Provider.Settings.ActionLocaleSettings);
            MainActivityBase.TryStartActivityForResult(languagesSetting, 0, Resource.String.launchActivityExceptionMessage,
                    "Displaying languages setting", true);
        }

        /// <summary>
        /// Set to 0; the recurring hook below does no work either way.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => 0;

        protected override async Task OneTimePopulationWorkAsync()
        {
            Log.Info(TAG, "Inside OneTimePopulationWorkAsync");
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            // Nothing to do here as we don't need recurring data.          
            await Task.Delay(0);

            // Returns false because there is no recurring data for this view.
            return false;
        }

        protected override void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            // Bottom-justified alignment is applied before the base handler processes the settings
            // change.
            AdjustLayoutAlignmentRules(DynamicViewAlignment.BottomJustified);
            base.WinXSettingsChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // The handler is detached while the button is still alive, before its disposal.
                changeLanguageSettings.RemoveButtonHandlers(OnButtonClick);
                changeLanguageSettings?.Dispose();
                Log.Debug(TAG, "Disposed");
            }

            base.Dispose(disposing);
        }
    }
}
