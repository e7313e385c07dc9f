/*
 * Builds a keyboard settings page and keeps its single switch in step with the launcher's setting
 * for reaching the context menu from the keyboard. DrawViews inflates the layout into this
 * vertical container first, so InitializeView can then find the switch, load the saved value and
 * attach the handler that writes every later toggle back through LauncherSettings. Closing the
 * page disposes it, which clears the layout's container, unhooks the handler and disposes the
 * switch before the base class finishes.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using static Android.Views.ViewGroup;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// Settings page holding a single switch for reaching the context menu from the keyboard.
    /// </summary>
    public class PersonalizeKeyboardSettings : PersonalizeSettingsBase
    {
        private IconizedSwitch makeContextMenuAccessibleViaKeyboardSwitch;
        private static readonly string TAG = TAG_PREFIX + typeof(PersonalizeKeyboardSettings).Name;
        public PersonalizeKeyboardSettings(Context context) : base(context) { }
        public PersonalizeKeyboardSettings(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PersonalizeKeyboardSettings(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected PersonalizeKeyboardSettings(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected override void DrawViews(Context context)
        {
            base.DrawViews(context);
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as the root attaches the inflated views as children of the page, which
            // is why FindViewById on the page can find the switch and the container later.
            inflater.Inflate(Resource.Layout.layout_personalize_keyboard_settings, this);
            LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
        }
        protected override void InitializeView()
        {
            Log.Info(TAG, "Inside InitializeView");
            makeContextMenuAccessibleViaKeyboardSwitch = FindViewById<IconizedSwitch>(Resource.Id.makeContextMenuSwitch);
            // The initial value is set before the handler is attached, so loading the page does
            // not write the setting back.
            makeContextMenuAccessibleViaKeyboardSwitch.Checked = LauncherSettings.MakeContextMenuAccessible;
            makeContextMenuAccessibleViaKeyboardSwitch.CheckedChange += MakeContextMenuAccessibleViaKeyboardSwitch_CheckedChange;
        }

        private void MakeContextMenuAccessibleViaKeyboardSwitch_CheckedChange(object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // Reads Checked from the field instead of e.IsChecked. By the time CheckedChange
            // fires, both already hold the new state, so either gives the same value.
            LauncherSettings.UpdateMakeContextMenuAccessibleSetting(makeContextMenuAccessibleViaKeyboardSwitch.Checked);
        }

        public override void OnViewClosed()
        {
            // Dispose() runs Dispose(true) below, so closing the page is what detaches the handler
            // and releases the controls.
            Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // Child controls are disposed while the switch field is still valid. The switch is
                // unhooked next.
                RemoveKeyboardButtons();
                makeContextMenuAccessibleViaKeyboardSwitch.CheckedChange -= MakeContextMenuAccessibleViaKeyboardSwitch_CheckedChange;
                makeContextMenuAccessibleViaKeyboardSwitch?.Dispose();
                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }
        private void RemoveKeyboardButtons()
        {
            // Found by id because no field keeps a reference to the container.
            LinearLayout controlTemplateLayout = FindViewById<LinearLayout>(Resource.Id.viewContainerKeyboardSettings);
            controlTemplateLayout.DisposeAndRemoveChildren(true);
        }
    }
}
