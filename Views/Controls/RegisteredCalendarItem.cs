/*
 * A horizontal row that shows one calendar's name and account with a checkbox, and reports when
 * the checkbox changes. Each constructor inflates the layout and sets padding, but the child views
 * are only looked up in Initialize. Initialize must therefore run before IsChecked is read or
 * CheckedChange can fire. A checkbox toggle is passed on through CheckedChange with this row as
 * sender, so listeners can read CalendarId. Dispose unhooks the checkbox and releases the child
 * views, and after that the IsChecked setter does nothing.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Net;
using System;
using Com.TalmeRex.Launcher.WinX.Utility;
using static Android.Widget.CompoundButton;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class RegisteredCalendarItem : LinearLayout
    {
        #region Events

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        #endregion

        #region Properties and Fields
        private MainActivityBase mainActivity;
        private string accountType;
        private TextView calAccountName;
        private CheckBox calendarCheckBox;
        private CustomFontTextView calendarItemIcon;
        private TextView calDisplayName;

        private bool isDisposed;

        public long CalendarId { get; private set; }
        public bool IsChecked
        {
            // Reads the live checkbox, so this only works once Initialize has assigned
            // calendarCheckBox.
            get => calendarCheckBox.Checked;
            set
            {
                // Dispose sets calendarCheckBox to null, so writes after disposal are dropped
                // instead of reaching it.
                if (isDisposed)
                {
                    return;
                }

                calendarCheckBox.Checked = value;
            }
        }
        #endregion

        #region Construction and Initialization

        public RegisteredCalendarItem(Context context)
            : base(context)
        {
            DrawViews(context);
        }

        public RegisteredCalendarItem(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            DrawViews(context);
        }

        public RegisteredCalendarItem(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        protected RegisteredCalendarItem(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private void DrawViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.RegisteredCalendarItem, this);
            Focusable = true;
            Orientation = Android.Widget.Orientation.Horizontal;
            // The context is cast to MainActivityBase, so this row can only be built with that
            // activity as its context. Its WideMargin becomes the bottom padding that separates
            // rows.
            mainActivity = (MainActivityBase)context;
            SetPaddingRelative(0, 0, 0, mainActivity.DeviceConstants.WideMargin);
        }

        public void Initialize(long id, string calendarDisplayName, string accountName, string accountType, bool selected)
        {
            CalendarId = id;

            calDisplayName = FindViewById<TextView>(Resource.Id.calDisplayName);
            calDisplayName.Text = calendarDisplayName;

            this.accountType = accountType;
            calAccountName = FindViewById<TextView>(Resource.Id.calAccountName);
            calAccountName.Text = accountName;

            calendarCheckBox = FindViewById<CheckBox>(Resource.Id.calendarCheckBox);
            // The handler is attached before IsChecked = selected at the end of this method. So if
            // selected differs from the checkbox's inflated state, that first assignment already
            // raises CheckedChange.
            calendarCheckBox.CheckedChange += CalendarCheckBox_CheckedChange;
            calendarCheckBox.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(ThemeUtilities.MyTextColor);

            calendarItemIcon = FindViewById<CustomFontTextView>(Resource.Id.calendarItemIcon);
            IsChecked = selected;
        }


        /// <summary>
        /// Passes the same event args on but swaps the sender for this row, so subscribers get the
        /// CalendarId along with the new checked state.
        /// </summary>
        private void CalendarCheckBox_CheckedChange(object sender, CheckedChangeEventArgs e)
        {
            CheckedChange?.Invoke(this, e);
        }
        #endregion

        #region Dispose

        /// <summary>
        /// The isDisposed flag makes repeated calls a no-op. The checkbox handler is removed before
        /// the checkbox is disposed, so a later change on it cannot reach this item.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                mainActivity = null;
                calDisplayName?.Dispose();
                calDisplayName = null;

                calAccountName?.Dispose();
                calAccountName = null;

                calendarItemIcon?.Dispose();
                calendarItemIcon = null;

                if (calendarCheckBox != null)
                {
                    calendarCheckBox.CheckedChange -= CalendarCheckBox_CheckedChange;
                }
                calendarCheckBox?.Dispose();
                calendarCheckBox = null;

                mainActivity = null;
                CheckedChange = null;
            }

            isDisposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
