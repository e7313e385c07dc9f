/*
 * Builds the gestures settings page: a master switch shows or hides the gesture details, and five
 * spinners each let the user pick an action for one gesture motion. Each spinner carries its
 * motion as an integer Tag, and this class is the item-selected listener for all of them. One
 * callback therefore reads the Tag to find which motion to update and casts the picked position to
 * the action. InitializeView wires everything and selects each spinner's stored action. Dispose,
 * reached when the page is closed, clears the listeners and releases the controls.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Java.Lang;
using System;

namespace Com.TalmeRex.Launcher.WinX.Views
{
	public class PersonalizeGesturesSettings : PersonalizeSettingsBase, AdapterView.IOnItemSelectedListener
	{
        private static readonly string TAG = "TalmeRexWinX_" + typeof(PersonalizeGesturesSettings).Name;

        private IconizedSwitch enableGesturesSwitch;
        /// <summary>
        /// Container for the per-gesture controls; it is visible only while gestures are enabled.
        /// </summary>
        private LinearLayout gesturesDetails;

        /// <summary>
        /// Each spinner's Tag holds the GestureMotion it edits. InitializeView sets it before
        /// InitializeSpinner reads it.
        /// </summary>
        private CustomSpinner rightSwipeUpGestureSpinner;
        private CustomSpinner leftSwipeUpGestureSpinner;
        private CustomSpinner leftSwipeDownGestureSpinner;
        private CustomSpinner rightSwipeDownGestureSpinner;
        private CustomSpinner doubleTapGestureSpinner;
        private DemoAppControl dragAndDropSupportVideo;

        public PersonalizeGesturesSettings(Context context) : base(context)
		{
		}

		public PersonalizeGesturesSettings(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PersonalizeGesturesSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected PersonalizeGesturesSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override void DrawViews(Context context)
		{
			base.DrawViews(context);

			LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.personalize_gestures, this);

			LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			Orientation = Orientation.Vertical;
		}

		protected override void InitializeView()
		{
			Log.Info(TAG, "Inside InitializeView");

            dragAndDropSupportVideo = FindViewById<DemoAppControl>(Resource.Id.drag_and_drop_support_video);
            dragAndDropSupportVideo.Initialize(MainActivity.AppService.WelcomeVideoApps[(int)WelcomeVideoActionEnum.DragDrop], true);

            gesturesDetails = FindViewById<LinearLayout>(Resource.Id.gestures_details);
            // The details start hidden when gestures are off, matching the stored setting.
            gesturesDetails.Visibility = MainActivity.LauncherSettings.EnableGestures ? ViewStates.Visible : ViewStates.Gone;

            enableGesturesSwitch = FindViewById<IconizedSwitch>(Resource.Id.enable_gestures_switch);
            // Checked is set before the handler is attached, so this seeding does not write the
            // setting back.
            enableGesturesSwitch.Checked = LauncherSettings.EnableGestures;
            enableGesturesSwitch.CheckedChange += EnableGesturesSwitch_CheckedChange;


            leftSwipeUpGestureSpinner = FindViewById<CustomSpinner>(Resource.Id.left_SwipeUp_gesture_spinner);
            // The Tag must be set before InitializeSpinner, which casts it back to int to look up
            // the stored action.
            leftSwipeUpGestureSpinner.Tag = (int)GestureMotion.SwipeUpFromLeft;
            InitializeSpinner(leftSwipeUpGestureSpinner);

            rightSwipeUpGestureSpinner = FindViewById<CustomSpinner>(Resource.Id.right_SwipeUp_gesture_spinner);
            rightSwipeUpGestureSpinner.Tag = (int)GestureMotion.SwipeUpFromRight;
            InitializeSpinner(rightSwipeUpGestureSpinner);

            leftSwipeDownGestureSpinner = FindViewById<CustomSpinner>(Resource.Id.left_SwipeDown_gesture_spinner);
            leftSwipeDownGestureSpinner.Tag = (int)GestureMotion.SwipeDownFromLeft;
            InitializeSpinner(leftSwipeDownGestureSpinner);

            rightSwipeDownGestureSpinner = FindViewById<CustomSpinner>(Resource.Id.right_SwipeDown_gesture_spinner);
            rightSwipeDownGestureSpinner.Tag = (int)GestureMotion.SwipeDownFromRight;
            InitializeSpinner(rightSwipeDownGestureSpinner);

            doubleTapGestureSpinner = FindViewById<CustomSpinner>(Resource.Id.double_tap_gesture_spinner);
            doubleTapGestureSpinner.Tag = (int)GestureMotion.DoubleTap;
            InitializeSpinner(doubleTapGestureSpinner);
        }

        /// <summary>
        /// Fills the spinner from gesturePicker_array, routes its selections to this page and
        /// selects the action stored for the spinner's motion. The stored GestureAction is used
        /// directly as a list position, so the array's order must match the enum's order. For
        /// example, an action with value 2 selects the third entry.
        /// </summary>
        private void InitializeSpinner(CustomSpinner spinner)
        {
            spinner.Initialize(MainActivity, Resource.Array.gesturePicker_array);
            // The listener is attached before SetSelection, so a selection reported for the
            // initial value stores the same action again.
            spinner.OnItemSelectedListener = this;
            var tag = (int)spinner.Tag;
			spinner.SetSelection((int)MainActivity.LauncherSettings.SelectedGestures[tag]);
        }

        /// <summary>
        /// Saves the switch state, then reads the setting back to show or hide the gesture details.
        /// </summary>
        private void EnableGesturesSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            LauncherSettings.UpdateEnableGesturesSetting(enableGesturesSwitch.Checked);
            gesturesDetails.Visibility = MainActivity.LauncherSettings.EnableGestures ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Shared by all five spinners: the Tag identifies the motion and the position becomes the
        /// action. For example, position 0 on the double-tap spinner stores (GestureAction)0 for
        /// DoubleTap.
        /// </summary>
        void AdapterView.IOnItemSelectedListener.OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            var control = (CustomSpinner)parent;
            var gestureMotion = (GestureMotion)(int)control.Tag;
            MainActivity.LauncherSettings.UpdateSelectedGestures(gestureMotion, (GestureAction)position);
        }

        /// <summary>
        /// Nothing is stored when the selection clears, so the last chosen action for that motion
        /// stays.
        /// </summary>
        void AdapterView.IOnItemSelectedListener.OnNothingSelected(AdapterView parent)
        {
            
        }

        public override void OnViewClosed()
		{
			Dispose();
		}

		/// <summary>
		/// Listeners and the switch handler are cleared before the controls are disposed, so no
		/// handler of this page is still attached when they are released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                Log.Debug(TAG, "Disposing");

                enableGesturesSwitch.CheckedChange -= EnableGesturesSwitch_CheckedChange;
                leftSwipeUpGestureSpinner.OnItemSelectedListener = null;
                rightSwipeUpGestureSpinner.OnItemSelectedListener = null;
                leftSwipeDownGestureSpinner.OnItemSelectedListener = null;
                rightSwipeDownGestureSpinner.OnItemSelectedListener = null;
                doubleTapGestureSpinner.OnItemSelectedListener = null;
                enableGesturesSwitch?.Dispose();
                dragAndDropSupportVideo?.Dispose();

                leftSwipeUpGestureSpinner?.DisposeAndRemoveChildren();
                rightSwipeUpGestureSpinner?.DisposeAndRemoveChildren();
                leftSwipeDownGestureSpinner?.DisposeAndRemoveChildren();
                rightSwipeDownGestureSpinner?.DisposeAndRemoveChildren();
                doubleTapGestureSpinner?.DisposeAndRemoveChildren();
                // No field holds these orientation controls, so they are found by id to be
                // disposed.
                FindViewById<KeyboardSettingControl>(Resource.Id.left_SwipeUp_orientation_portrait).Dispose();
                FindViewById<KeyboardSettingControl>(Resource.Id.right_SwipeUp_orientation_portrait).Dispose();
                FindViewById<KeyboardSettingControl>(Resource.Id.left_SwipeDown_orientation_portrait).Dispose();
                FindViewById<KeyboardSettingControl>(Resource.Id.right_SwipeDown_orientation_portrait).Dispose();
                FindViewById<KeyboardSettingControl>(Resource.Id.double_tap_orientation_portrait).Dispose();

                Log.Debug(TAG, "Disposed");
            }

			base.Dispose(disposing);
		}
	}
}
