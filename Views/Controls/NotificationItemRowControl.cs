/*
 * Shows a single notification as a row inside an expanded NotificationItemControl group. Unlike
 * the group control, its public constructors inflate their own layout, so Initialize can look
 * views up straight away. Initialize fills the row using the group control's static helpers, with
 * the icon, label and hidden flag supplied by the parent. For hidden apps it sets only the time
 * and close button. Close queues removal of this one notification, and a tap sends its content
 * intent or launches the app.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class NotificationItemRowControl : LinearLayout
    {
        /// <summary>
        /// Reads the shared static activity instance on every access.
        /// </summary>
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;
        /// <summary>
        /// Set by Initialize; the close and tap handlers use it, so they must not run before
        /// initialization.
        /// </summary>
        private NotificationData notificationData;
        private CustomFontTextView closeButton;
        /// <summary>
        /// Checked by both handlers so events arriving after disposal do nothing.
        /// </summary>
        private bool isDisposed;

        public NotificationItemRowControl(Android.Content.Context context) : base(context)
        {
            DrawViews(context);
        }

        public NotificationItemRowControl(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public NotificationItemRowControl(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// This runtime wrapping constructor does not inflate the layout, so FindViewById in
        /// Initialize would find no views on an instance created this way.
        /// </summary>
        protected NotificationItemRowControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflates the layout with this control as its root, attaching the views directly, then
        /// stacks them vertically.
        /// </summary>
        private void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.NotificationItemRowControl, this);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Every container and the content label are cleared first so calling this again does not
        /// keep old views.
        /// </summary>
        public void Initialize(NotificationData notificationData, Bitmap bitmapIcon, string appLabel, bool isHiddenApp)
        {
            var format = "{1}";
            this.notificationData = notificationData;
            string displaybleDate = BaseUtilities.DisplayableDateLocalTime(MainActivity, notificationData.When, format);
            FindViewById<TextView>(Resource.Id.timeLabel2).Text = displaybleDate;
            LinearLayout actionButtonsContainer = FindViewById<LinearLayout>(Resource.Id.actionButtonsContainer2);
            actionButtonsContainer.RemoveAllViews();
            LinearLayout remoteViewContainer = FindViewById<LinearLayout>(Resource.Id.remoteViewContainer2);
            remoteViewContainer.RemoveAllViews();
            LinearLayout largeBitmapContainer = FindViewById<LinearLayout>(Resource.Id.largeBitmapContainer2);
            largeBitmapContainer.RemoveAllViews();
            TextView contentLabel = FindViewById<TextView>(Resource.Id.contentLabel2);
            contentLabel.Text = string.Empty;

            if (!isHiddenApp)
            {
                // Only non-hidden apps get a tap handler on the whole row; Dispose detaches it.
                Click += NotificationRowItemControl_Click;
                string content = NotificationItemControl.GetContent(notificationData);
                contentLabel.Text = content;

                // Image of app which posted the notification
                ImageView appIconView = FindViewById<ImageView>(Resource.Id.icon2);
                // As in the group header, the small icon wins over the shared app icon.
                NotificationItemControl.SetAppIcon(appIconView, bitmapIcon, notificationData.SmallIcon);
				FindViewById<TextView>(Resource.Id.appNameLabel2).Text = appLabel;

				{
                    // Notification remote view maybe assigned by the app localy
                    NotificationItemControl.ApplyRemoteViewToViewGroup(notificationData.ContentRemoteView, MainActivity, remoteViewContainer);

                    NotificationItemControl.AddContextualButtons(notificationData.ContextualActions, notificationData.PackageName, MainActivity, actionButtonsContainer);
                    // Display large bitmap image in the notification item control
                    if (notificationData.LargeIcon != null)
                    {
                        ImageView bm = new ImageView(MainActivity);
                        bm.SetScaleType(ImageView.ScaleType.FitXy);
                        bm.SetImageBitmap(notificationData.LargeIcon);
                        bm.SetPaddingRelative(MainActivity.DeviceConstants.ControlMargin, 0, 0, 0);
                        largeBitmapContainer.AddView(bm);
                    }
                }
            }

            closeButton = FindViewById<CustomFontTextView>(Resource.Id.closeButton2);
            BaseUtilities.ConfigureAsyncButtonHandlers(closeButton, OnCloseButtonClickedAsync);
        }

        private async void OnCloseButtonClickedAsync(object sender, EventArgs e)
        {
            if (isDisposed) return;
            View button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
			// Removes only this notification, whereas the group's close button removes every
			// notification of the package.
			MainActivity.NotificationDataList.ProcessNotificationDataInBackground([new NotificationDataAndAction()
			{
				NotificationData = notificationData,
				NotificationAction = NotificationAction.Removed
			}],
                true);
		}

		public void NotificationRowItemControl_Click(Object sender, EventArgs e)
        {
            if (isDisposed)
            {
                return;
            }

            // Throws InvalidCastException unless the row was created with a MainActivityBase as
            // its context.
            var _MainActivity = (MainActivityBase)Context;
            NotificationItemControl.OnNotificationClick(_MainActivity, notificationData);
        }

        /// <summary>
        /// A second call returns at once; the close and tap handlers are detached before the button
        /// is disposed, and the base dispose runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Remove event handlers
                BaseUtilities.RemoveButtonHandlers(closeButton, OnCloseButtonClickedAsync);
                Click -= NotificationRowItemControl_Click;

                // Dispose of managed resources
                closeButton?.Dispose();
            }
            isDisposed = true;
            base.Dispose(disposing); // Call the base class implementation
        }
    }
}
