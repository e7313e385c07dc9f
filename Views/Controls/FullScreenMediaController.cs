/*
 * Extends the platform media controller with an extra button that reopens
 * FullScreenVideoViewActivity in the opposite full-screen mode. The button is added when the
 * controller is anchored, and its icon reflects the "fullScreenInd" extra of the intent that
 * opened the hosting activity. Clicking the button starts a new activity with the toggled flag.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;

using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    // Full Screen MediaController class
    public class FullScreenMediaController : MediaController
    {
        bool isDisposed = false;

        private IconizedButton? fullScreenButton;
        /// <summary>
        /// Holds the "fullScreenInd" extra read in SetAnchorView; only the exact value "Yes" counts
        /// as full screen.
        /// </summary>
        private string? isFullScreen;

        public FullScreenMediaController(Context context) : base(context)
        {

        }

        public FullScreenMediaController(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected FullScreenMediaController(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void SetAnchorView(View? view)
        {
            base.SetAnchorView(view);

            fullScreenButton = new IconizedButton(Context);

            // Places the button at the right of the controller's frame. The margin of 80 is in
            // pixels, as layout parameter margins are.
            FrameLayout.LayoutParams params1 = new(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Gravity = GravityFlags.Right,
                RightMargin = 80
            };

            AddView(fullScreenButton, params1);

            // Reads the flag from the intent of the hosting activity. A missing extra gives null,
            // which then selects the play icon.
            isFullScreen = ((Android.App.Activity?)Context)?.Intent?.GetStringExtra("fullScreenInd");

            // "Yes" shows icon_mediaPause; null, empty or any other value shows icon_mediaPlay.
            int iconResourceId = isFullScreen == "Yes" ? Resource.String.icon_mediaPause : Resource.String.icon_mediaPlay;

            // The icon is a string resource assigned as the button's text icon.
            fullScreenButton!.ButtonIcon = Context.GetString(iconResourceId);

            BaseUtilities.ConfigureAsyncButtonHandlers(fullScreenButton, OnFullScreenButtonClick);
        }

        private async void OnFullScreenButtonClick(object? sender, EventArgs e)
        {
            var button = (View)sender!;

            // The press effect is awaited, so it finishes before the new activity is started.
            await button.ShowPressEffectAsync();

            var intent = new Intent(Context, typeof(FullScreenVideoViewActivity));
            // Passes "Yes" on only when the current screen was not opened with "Yes". Otherwise
            // an empty string is passed, so the mode is toggled.
            string fullScreenInd = isFullScreen == "Yes" ? string.Empty : "Yes";

            intent.PutExtra("fullScreenInd", fullScreenInd);

            ((Android.App.Activity)Context!).StartActivity(intent);
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            if (disposing)
            {
                // Click handlers are detached before the button itself is disposed.
                BaseUtilities.RemoveButtonHandlers(fullScreenButton, OnFullScreenButtonClick);
                fullScreenButton?.Dispose();
                isDisposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
