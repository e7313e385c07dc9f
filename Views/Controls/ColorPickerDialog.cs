/*
 * Dialog fragment hosting a ColorPickerControl with OK and Cancel buttons. The constructor stores
 * the swatch list, the starting colour and a callback. OnCreateView inflates the layout,
 * initializes the picker with those values and styles the outer frame. OK passes the picker's
 * SelectedColor to the callback and dismisses, Cancel only dismisses, and OnDestroyView detaches
 * and releases the views.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using static _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class ColorPickerDialog : LauncherDialogBase
    {
        private readonly IList<string> colorList;
        private readonly string selectedColor;
        private ScrollView colorPickerDialogView;
        private ColorPickerControl colorPickerControl;
        private Action<string> callBackActionOnSelectionChanged;
        private IconizedButton cancelButton;
        private IconizedButton okButton;
        private static readonly string TAG = $"X:{nameof(ColorPickerDialog)}";

        /// <summary>
        /// Parameterless form, which the fragment framework requires when it recreates a fragment;
        /// it yields an empty list, an empty starting colour and no callback.
        /// </summary>
        public ColorPickerDialog() : base()
        {
            this.colorList = new List<string>();
            this.selectedColor = string.Empty;
        }
        protected ColorPickerDialog(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        public ColorPickerDialog(IList<string> colorList, string selectedColorInHex, Action<string> callOnColorChange)
        {
            this.colorList = colorList;
            this.selectedColor = selectedColorInHex;
            callBackActionOnSelectionChanged = callOnColorChange;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            try
            {
                // Inflated with attachToRoot false because the fragment manager adds the returned
                // view to the container itself.
                colorPickerDialogView = (ScrollView)inflater.Inflate(Resource.Layout.ColorPickerDialog, container, false);
                colorPickerControl = colorPickerDialogView.FindViewById<ColorPickerControl>(Resource.Id.colorPickerControl);
                colorPickerControl.Initialize(MainActivity, colorList, this.selectedColor);

                cancelButton = colorPickerDialogView.FindViewById<IconizedButton>(Resource.Id.cancel_button);
                okButton = colorPickerDialogView.FindViewById<IconizedButton>(Resource.Id.ok_button);
                cancelButton.ConfigureAsyncButtonHandlers(CancelButton_Click);
                okButton.ConfigureAsyncButtonHandlers(OkButton_Click);
                var outerLayout = colorPickerDialogView.FindViewById<RelativeLayout>(Resource.Id.mainDialogLayout);
                // Corners are square when IsLegacyWindows10Mode is set and rounded by the device's
                // wide radius otherwise.
                int radius = MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : MainActivity.DeviceConstants.WideRadius;
                outerLayout.SetRoundedViewColorAndRadius(ThemeUtilities.WindowColor, radius, ThemeUtilities.OutlineColor1);
                return colorPickerDialogView;
            }
            catch
            {
                return null;
            }
        }
        private void OkButton_Click(object sender, EventArgs e)
        {
            // The colour is read only when OK is pressed, so it reflects the picker's state at
            // that moment.
            callBackActionOnSelectionChanged?.Invoke(colorPickerControl.SelectedColor);
            this.Dismiss();
        }
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Dismiss();
        }

        public override void OnDestroyView()
        {
            // Handlers are removed before each button is disposed, and fields are nulled so the
            // destroyed view and the callback's target are no longer referenced.
            cancelButton.RemoveButtonHandlers(CancelButton_Click);
            cancelButton?.Dispose();
            okButton.RemoveButtonHandlers(OkButton_Click);
            okButton?.Dispose();
            colorPickerControl?.Dispose();
            this.colorPickerControl = null;
            this.callBackActionOnSelectionChanged = null;
            this.colorPickerDialogView?.Dispose();
            this.colorPickerDialogView = null;
            base.OnDestroyView();
        }
    }
}
