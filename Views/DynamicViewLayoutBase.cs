/*
 * Abstract base for panels that sit next to the taskbar: it styles and positions itself from
 * launcher settings and can refresh its content on a repeating timer. Android calls
 * OnFinishInflate, which runs Initialize. Initialize builds the timer handler when the interval is
 * positive, subscribes to settings events and applies colour, corner radius, position and margins.
 * PopulateViewAsync runs the subclass hooks and starts the timer chain. Each tick
 * (RecurringCallbackAsync) awaits the recurring work and posts the next tick only while the view
 * is live, visible and the work returned true; otherwise it clears timerStarted so a later
 * populate can restart it. Dispose sets IsDisposed, which every step of the chain checks, and
 * undoes the subscriptions.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.Settings;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    public abstract class DynamicViewLayoutBase : LinearLayout
    {
        /// <summary>
        /// A value of zero or less means Initialize creates no handler and PopulateViewAsync never
        /// starts the timer chain.
        /// </summary>
        protected abstract int RecurringIntervalInMilliSeconds { get; }
        /// <summary>
        /// PopulateViewAsync awaits this on every call made while the view is visible, before it
        /// checks whether to start the timer.
        /// </summary>
        protected abstract Task OneTimePopulationWorkAsync();
        /// <summary>
        /// The result controls the chain: true lets it post the next tick if the view is still
        /// visible; false ends it.
        /// </summary>
        protected abstract Task<bool> RecurringPopulationWorkAsync();

        private static readonly string TAG = "TalmeRexWinX_" + typeof(DynamicViewLayoutBase).Name;
        /// <summary>
        /// Built in Initialize only when the interval is positive, with RecurringCallbackAsync as
        /// its action; set to null in Dispose.
        /// </summary>
        private WeakHandler handler;
        /// <summary>
        /// True from the first post until a tick declines to reschedule, so repeated
        /// PopulateViewAsync calls cannot start a second chain.
        /// </summary>
        protected bool timerStarted;
        protected bool initialized;
        /// <summary>
        /// Reads the activity's static instance on every access, so it reflects whatever that
        /// instance is at call time.
        /// </summary>
        protected MainActivityBase MainActivityBase => MainActivityBase.MainActivityInstance;
        /// <summary>
        /// Set at the start of Dispose; the timer chain and Initialize read it to stop posting and
        /// subscribing.
        /// </summary>
        public bool IsDisposed { get; private set; }

        public DynamicViewLayoutBase(Context context) : base(context) { }
        public DynamicViewLayoutBase(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DynamicViewLayoutBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected DynamicViewLayoutBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Android calls this after inflating the layout from XML, and this is where Initialize is
        /// started. An exception is logged and does not propagate out of inflation.
        /// </summary>
        protected override void OnFinishInflate()
        {
            try
            {
                Initialize();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnFinishInflate. Exception: {ex}");
            }
        }
        protected virtual void Initialize()
        {
            Log.Info(TAG, $"Inside Initialize");

            initialized = true;

            if (RecurringIntervalInMilliSeconds > 0)
            {
                // The handler takes a plain Action, so the async lambda's task is never awaited by
                // the handler. Any awaiting happens inside RecurringCallbackAsync.
                Action runnable = new(async () => await RecurringCallbackAsync());
                handler = new WeakHandler(runnable);
            }

            // Current settings are applied once before subscribing. The four appearance events
            // share WinXSettingsChanged, and the position event goes to a handler that re-anchors
            // first. Dispose removes each of these subscriptions.
            if (!IsDisposed)
            {
                WinXSettingsChanged();
                MainActivityBase.LauncherSettings.TransparencyChanged += WinXSettingsChanged;
                MainActivityBase.LauncherSettings.ThemeColorChanged += WinXSettingsChanged;
                MainActivityBase.LauncherSettings.LauncherStyleChanged += WinXSettingsChanged;
                MainActivityBase.LauncherSettings.TaskbarThicknessChanged += WinXSettingsChanged;
                MainActivityBase.LauncherSettings.CurrentTaskbarPositionChanged += LauncherSettings_CurrentTaskbarPositionChanged;
            }

            // This runs outside the IsDisposed check. Because it also calls WinXSettingsChanged,
            // styling is applied twice on a normal first initialization.
            LauncherSettings_CurrentTaskbarPositionChanged();
        }

        private void LauncherSettings_CurrentTaskbarPositionChanged(object sender = null, EventArgs e = null)
        {
            // The layout position is set first, so WinXSettingsChanged then computes margins for
            // the new taskbar edge.
            BaseUtilities.SetLayoutPositionBasedOnTaskbarPosition(MainActivityBase, this);
            WinXSettingsChanged();
        }

        /// <summary>
        /// This is one tick of the timer chain. A disposed view ends the chain at once. After the
        /// awaited work, the tick posts again only if the view is not disposed, is visible and the
        /// work returned true.
        /// </summary>
        private async Task RecurringCallbackAsync()
        {
            if (IsDisposed)
            {
                timerStarted = false;
                return;
            }
            var post = await RecurringPopulationWorkAsync();
            // This second check is needed because Dispose may run during the await and set handler
            // to null; posting through it afterwards would fail.
            if (!IsDisposed)
            {
                if (Visibility == ViewStates.Visible &&
                    post)
                {
                    handler.PostDelayed(RecurringIntervalInMilliSeconds);
                    return;
                }

                // Clearing the flag lets the next PopulateViewAsync start a fresh chain, for
                // example after the view becomes visible again.
                timerStarted = false;
            }
        }

        protected virtual void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            // Legacy mode gives square corners (radius 0); otherwise the device's WideRadius is
            // used.
            var radius = MainActivityBase.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivityBase.DeviceConstants.WideRadius;
            Color themeColorWithTransparency = GetThemeColorWithTransparency();
            BaseUtilities.SetRoundedViewColorAndRadius(this, themeColorWithTransparency, radius, ThemeUtilities.DynamicViewOutlineColor);
            // Margins are recomputed here as well, so a thickness change moves the panel away from
            // the taskbar.
            UpdateMarginsBasedOnTaskbarPosition();
        }

        /// <summary>
        /// The edge facing the taskbar gets TaskbarThickness plus the side margin, and the other
        /// three edges get the side margin. Example with thickness 48, side margin 8 and the
        /// taskbar at the bottom: (8, 8, 8, 56). In legacy mode or with addSideMargin false: (0, 0,
        /// 0, 48).
        /// </summary>
        protected void UpdateMarginsBasedOnTaskbarPosition(bool addSideMargin = true)
        {
            var isSquare = MainActivityBase.LauncherSettings.IsLegacyWindows10Mode;
            var sideMargin = isSquare || addSideMargin == false ? 0 : MainActivityBase.DeviceConstants.SideMargin;
            var marginForActualWork = MainActivityBase.LauncherSettings.TaskbarThickness + sideMargin;
            // The cast requires the parent to be a RelativeLayout; any other parent throws
            // InvalidCastException.
            var param = (RelativeLayout.LayoutParams)LayoutParameters;

            switch (MainActivityBase.LauncherSettings.CurrentTaskbarPosition)
            {
                case TaskbarPosition.Bottom:
                    param.SetMargins(sideMargin, sideMargin, sideMargin, marginForActualWork);
                    break;
                case TaskbarPosition.Top:
                    param.SetMargins(sideMargin, marginForActualWork, sideMargin, sideMargin);
                    break;
                case TaskbarPosition.LeftVertical:
                    param.SetMargins(marginForActualWork, sideMargin, sideMargin, sideMargin);
                    break;
                case TaskbarPosition.RightVertical:
                    param.SetMargins(sideMargin, sideMargin, marginForActualWork, sideMargin);
                    break;
            }

            // Assigning LayoutParameters again requests a new layout, so the changed margins take
            // effect. Taskbar positions outside the four cases keep their old margins.
            LayoutParameters = param;
        }

        /// <summary>
        /// The default is the shared theme colour with transparency; subclasses can override it for
        /// a different tint.
        /// </summary>
        protected virtual Color GetThemeColorWithTransparency() => ThemeUtilities.ThemeColorWithTransparency;

        /// <summary>
        /// OnPopulateView always runs. The one-time work and the timer start (its first tick at once) only while the view is
        /// visible. The timerStarted check prevents a second timer chain when this method is called
        /// again.
        /// </summary>
        public async Task PopulateViewAsync()
        {
            // The catch is empty, so any exception here is swallowed, including one from subclass
            // work.
            try
            {
                OnPopulateView();
                if (Visibility == ViewStates.Visible)
                {
                    await OneTimePopulationWorkAsync();
                    if (!timerStarted &&
                        RecurringIntervalInMilliSeconds > 0 &&
                        !IsDisposed)
                    {
                        // The handler exists here because Initialize created it under the same
                        // condition, RecurringIntervalInMilliSeconds > 0.
                        handler.PostDelayed();
                        timerStarted = true;
                    }
                }
            }
            catch { }
        }

        protected virtual void OnPopulateView()
        {
        }

        /// <summary>
        /// The show and hide animations are picked to match the taskbar edge. For example, a top
        /// taskbar slides down from the top to show and collapses to the top to hide. Any other
        /// position shows with the bottom slide-up and also hides with it.
        /// </summary>
        public virtual void ChangeVisibilityWithAnimation(ViewStates visibilityState)
        {
            Animation showAnimation = MainActivityBase.SlideUpBottomAnimation;
            Animation hideAnimation = MainActivityBase.SlideUpBottomAnimation;
            switch (MainActivityBase.LauncherSettings.CurrentTaskbarPosition)
            {
                case TaskbarPosition.Bottom:
                    showAnimation = MainActivityBase.SlideUpBottomAnimation;
                    hideAnimation = MainActivityBase.CollapseToBottomAnimation;
                    break;
                case TaskbarPosition.Top:
                    showAnimation = MainActivityBase.SlideDownTopAnimation;
                    hideAnimation = MainActivityBase.CollapseToTopAnimation;
                    break;
                case TaskbarPosition.LeftVertical:
                    showAnimation = MainActivityBase.SlideRightAnimation;
                    hideAnimation = MainActivityBase.CollapseToLeftAnimation;
                    break;
                case TaskbarPosition.RightVertical:
                    showAnimation = MainActivityBase.SlideLeftAnimation;
                    hideAnimation = MainActivityBase.CollapseToRightAnimation;
                    break;
            }
            ChangeVisibilityWithAnimation(this, visibilityState, visibilityState == ViewStates.Visible ? showAnimation : hideAnimation);
        }

        /// <summary>
        /// This is static so subclasses can animate child views too. Invisible is treated as Gone.
        /// When the view is already in the target state nothing happens, so repeated calls do not
        /// replay the animation.
        /// </summary>
        protected static void ChangeVisibilityWithAnimation(View view, ViewStates visibilityState, Animation animation)
        {
            try
            {
                switch (visibilityState)
                {
                    case ViewStates.Invisible:
                    case ViewStates.Gone:
                        if (view.Visibility != ViewStates.Gone)
                        {
                            view.Visibility = ViewStates.Gone;
                            if (animation != null) view.StartAnimation(animation);
                        }
                        break;
                    case ViewStates.Visible:
                        if (view.Visibility != ViewStates.Visible)
                        {
                            view.Visibility = ViewStates.Visible;
                            // On show, the view is brought in front of its siblings before the
                            // animation starts.
                            view.BringToFront();
                            if (animation != null) view.StartAnimation(animation);
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// IsDisposed is set even when disposing is false, so a pending tick still stops. The
        /// unsubscribe steps are guarded because the static activity or its settings may already be
        /// gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            IsDisposed = true;
            if (disposing)
            {
                handler?.Dispose();
                handler = null;

                if (MainActivityBase != null &&
                    MainActivityBase.LauncherSettings != null)
                {
                    MainActivityBase.LauncherSettings.TransparencyChanged -= WinXSettingsChanged;
                    MainActivityBase.LauncherSettings.ThemeColorChanged -= WinXSettingsChanged;
                    MainActivityBase.LauncherSettings.LauncherStyleChanged -= WinXSettingsChanged;
                    MainActivityBase.LauncherSettings.TaskbarThicknessChanged -= WinXSettingsChanged;
                    MainActivityBase.LauncherSettings.CurrentTaskbarPositionChanged -= LauncherSettings_CurrentTaskbarPositionChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All eight parent-alignment and centring rules are removed first, so rules left from an
        /// earlier taskbar position do not combine with the new ones. Then one rule pins the panel
        /// to the taskbar edge, and one places it along that edge according to alignment.
        /// </summary>
        protected void AdjustLayoutAlignmentRules(DynamicViewAlignment alignment)
        {
            var param = (RelativeLayout.LayoutParams)LayoutParameters;
            param.RemoveRule(LayoutRules.AlignParentLeft);
            param.RemoveRule(LayoutRules.AlignParentRight);
            param.RemoveRule(LayoutRules.AlignParentStart);
            param.RemoveRule(LayoutRules.AlignParentEnd);
            param.RemoveRule(LayoutRules.AlignParentTop);
            param.RemoveRule(LayoutRules.AlignParentBottom);
            param.RemoveRule(LayoutRules.CenterHorizontal);
            param.RemoveRule(LayoutRules.CenterVertical);

            switch (MainActivityBase.LauncherSettings.CurrentTaskbarPosition)
            {
                case TaskbarPosition.Bottom:
                    param.AddRule(GetLeftRightOrCenterRule(alignment));
                    param.AddRule(LayoutRules.AlignParentBottom);
                    break;
                case TaskbarPosition.Top:
                    param.AddRule(GetLeftRightOrCenterRule(alignment));
                    param.AddRule(LayoutRules.AlignParentTop);
                    break;
                case TaskbarPosition.LeftVertical:
                    // In right-to-left layouts Start means the right side, so the physical left
                    // edge needs AlignParentEnd. The right edge below mirrors this.
                    var leftAlignment = MainActivityBase.DeviceConstants.IsRtl ? LayoutRules.AlignParentEnd : LayoutRules.AlignParentStart;
                    param.AddRule(leftAlignment);
                    param.AddRule(GetTopBottomOrCenterRule(alignment));
                    break;
                case TaskbarPosition.RightVertical:
                    var rightAlignment = MainActivityBase.DeviceConstants.IsRtl ? LayoutRules.AlignParentStart : LayoutRules.AlignParentEnd;
                    param.AddRule(rightAlignment);
                    param.AddRule(GetTopBottomOrCenterRule(alignment));
                    break;
            }

            LayoutParameters = param;
        }

        /// <summary>
        /// This places the panel along a horizontal taskbar. Start, Center and End map directly,
        /// and any other value falls back to AlignParentEnd.
        /// </summary>
        private LayoutRules GetLeftRightOrCenterRule(DynamicViewAlignment alignment)
        {
            return alignment switch
            {
                DynamicViewAlignment.Start => LayoutRules.AlignParentStart,
                DynamicViewAlignment.Center => LayoutRules.CenterHorizontal,
                DynamicViewAlignment.End => LayoutRules.AlignParentEnd,
                _ => LayoutRules.AlignParentEnd,
            };
        }
        /// <summary>
        /// This places the panel along a vertical taskbar, where Start means top and End means
        /// bottom. Any other value falls back to AlignParentTop, unlike the horizontal fallback.
        /// </summary>
        private LayoutRules GetTopBottomOrCenterRule(DynamicViewAlignment alignment)
        {
            return alignment switch
            {
                DynamicViewAlignment.Start => LayoutRules.AlignParentTop,
                DynamicViewAlignment.Center => LayoutRules.CenterVertical,
                DynamicViewAlignment.End => LayoutRules.AlignParentBottom,
                _ => LayoutRules.AlignParentTop,
            };
        }
    }
}
