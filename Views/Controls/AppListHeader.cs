/*
 * Header row for one app-list group. Initialize fills in the label and uses the group id to decide
 * whether the dismiss button is shown and wired. Each button plays a press effect, then raises
 * OnLabelButtonClicked or OnClearButtonPressed for the owner to handle. Dispose detaches those
 * handlers and drops all subscribers.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;

using static _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class AppListHeader : LinearLayout
    {
        private static readonly string TAG = $"TalmeRexWinX_{nameof(AppListHeader)}";
        private IconizedButton dismissbutton;
        private TextView labelId;
        public int GroupId { get; private set; }
        public event EventHandler OnClearButtonPressed;
        public event EventHandler OnLabelButtonClicked;
        public AppListHeader(Context context) : base(context)
        {
        }

        public AppListHeader(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public AppListHeader(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppListHeader(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Looks up labelId and dismissButton among this view's existing children, so the layout
        /// holding them must already be in place before this is called.
        /// </summary>
        public void Initialize(string label, int groupId)
        {
            var mainActivity = (MainActivityBase)Context;
            labelId = FindViewById<TextView>(Resource.Id.labelId);
            labelId.Text = label;
            labelId.ConfigureAsyncButtonHandlers(OnLabelClickAsync);
            GroupId = groupId;
            dismissbutton = FindViewById<IconizedButton>(Resource.Id.dismissButton);
            // Only group 0 gets a visible, wired clear button; for any other id the button is
            // taken out of layout (Gone) and no handler is attached.
            if (GroupId == 0)
            {
                dismissbutton.Visibility = Android.Views.ViewStates.Visible;
                dismissbutton.ConfigureAsyncButtonHandlers(OnClearButtonClick);
            }
            else
            {
                dismissbutton.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// async void because it is a click handler; the press effect finishes before subscribers
        /// hear of the click, and they receive this header as sender rather than the label view.
        /// </summary>
        private async void OnLabelClickAsync(object sender, EventArgs e)
        {
            var button = (Android.Views.View)sender;
            await button.ShowPressEffectAsync();
            OnLabelButtonClicked?.Invoke(this, new EventArgs());
        }
        private async void OnClearButtonClick(object sender, EventArgs e)
        {
            var button = (Android.Views.View)sender;
            await button.ShowPressEffectAsync();
            OnClearButtonPressed?.Invoke(this, new EventArgs());
        }
        public bool ShowClearButton { set { } }
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached before the button is released so no click reaches a disposed
            // header; nulling the events drops the references to subscribers.
            if (disposing)
            {
                Android.Util.Log.Debug(TAG, "Disposing");
                // Get rid of managed resources
                labelId.RemoveButtonHandlers(OnLabelClickAsync);
                dismissbutton.RemoveButtonHandlers(OnClearButtonClick);
                dismissbutton?.Dispose();
                OnClearButtonPressed = null;
                OnLabelButtonClicked = null;
                Android.Util.Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }
    }

}
