/*
 * Abstract base for the personalization settings pages. The public constructors call the virtual
 * DrawViews, which caches the activity (taken from Context) and its LauncherSettings. Initialize
 * stores the ribbon button id and then calls the subclass's InitializeView. GetCancellationToken
 * keeps one live token at a time: each call cancels the previous one, and each token also expires
 * after 600 seconds. Dispose runs its cleanup once, cancelling the token and dropping the cached
 * references.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Threading;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public abstract class PersonalizeSettingsBase : LinearLayout
    {
        private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeSettingsBase).Name;

        /// <summary>
        /// Start of every log tag of the Personalize pages.
        /// </summary>
        protected const string TAG_PREFIX = "TalmeRexWinX_";
        public int AssociatedRibbonButtonId { get; set; }
        protected MainActivityBase MainActivity { get; private set; }
        protected LauncherSettings LauncherSettings { get; private set; }
        protected bool isDisposed;
        private CancellationTokenSource cts;

        public PersonalizeSettingsBase(Context context) : base(context) { DrawViews(context); }
        public PersonalizeSettingsBase(Context context, IAttributeSet attrs) : base(context, attrs) { DrawViews(context); }
        public PersonalizeSettingsBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { DrawViews(context); }

        /// <summary>
        /// This constructor does not call DrawViews, so MainActivity and LauncherSettings stay null
        /// when the view is created this way.
        /// </summary>
        protected PersonalizeSettingsBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// This runs inside the base constructor, so a subclass override executes before the
        /// subclass constructor body.
        /// </summary>
        protected virtual void DrawViews(Context context)
        {
            MainActivity = (MainActivityBase)Context;
            LauncherSettings = MainActivity.LauncherSettings;
        }

        public virtual void Initialize(int associatedRibbonButtonId)
        {
            AssociatedRibbonButtonId = associatedRibbonButtonId;
            InitializeView();
        }

        protected abstract void InitializeView();
        public abstract void OnViewClosed();

        /// <summary>
        /// Each call cancels the token handed out before, so starting a second load cancels the
        /// first. Example: a token from a call that is not followed by another is cancelled after
        /// ten minutes.
        /// </summary>
        protected CancellationToken GetCancellationToken()
        {
            cts?.Cancel();
            cts?.Dispose();
            cts = new CancellationTokenSource(TimeSpan.FromSeconds(600));
            return cts.Token;
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeat calls no-ops. It is set even when disposing is false.
            if (isDisposed) return;
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");

                cts?.Cancel();
                cts?.Dispose();
                MainActivity = null;
                LauncherSettings = null;

                Log.Debug(TAG, "Disposed");
            }

            isDisposed = true;
            base.Dispose(disposing);
        }

    }
}
