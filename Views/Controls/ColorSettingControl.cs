/*
 * Settings row that shows a header, a swatch of the current colour and a button that opens the
 * colour picker. Initialize binds a ColorSettingData and paints the swatch from its SelectedColor.
 * The button passes the data's colour list and colour to ColorPickerManager, and the chosen colour
 * comes back through ColorSelectionChangeCallBack. That callback writes the colour into the data,
 * repaints the swatch and forwards the colour, with the data Id, to the data's own callback.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;

using static _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class ColorSettingControl : LinearLayout
    {
        private static readonly string TAG = $"TalmeRexWinX_{nameof(ColorSettingControl)}";
        protected MainActivityBase mainActivity;
        private ColorPickerManager colorPickerManager;
        private ColorSettingData colorSettingData;
        private TextView headerTextView;
        private LinearLayout selectedColorPalatte;
        private IconizedButton changeColorButton;

        public string SelectedColor { get; private set; }
        public int DataId => this.colorSettingData.Id;
        public ColorSettingControl(Context context) : base(context)
        {
            DrawViews(context);
        }
        public ColorSettingControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }
        public ColorSettingControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }
        protected ColorSettingControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        /// <summary>
        /// Casts the context to MainActivityBase, so this control can only be created inside that
        /// activity; the vertical orientation is set in code after inflation.
        /// </summary>
        private void DrawViews(Context context)
        {
            this.mainActivity = (MainActivityBase)context;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.ColorSettingControl, this);
            this.Orientation = global::Android.Widget.Orientation.Vertical;
        }
        /// <summary>
        /// settingData.SelectedColor must be a string Color.ParseColor accepts, since the swatch is
        /// painted here outside any catch.
        /// </summary>
        public void Initialize(ColorSettingData settingData)
        {
            Log.Info(TAG, $"Inside Initialize");
            colorPickerManager = new ColorPickerManager();
            this.colorSettingData = settingData;
            headerTextView = this.FindViewById<TextView>(Resource.Id.HeaderTextView);
            selectedColorPalatte = this.FindViewById<LinearLayout>(Resource.Id.selectedColorPalatte2);
            changeColorButton = this.FindViewById<IconizedButton>(Resource.Id.changeColorButton);
            SetSelectedColorInView();
            // A header resource id of 0 means no header, so the text view is hidden instead of
            // filled in.
            if (settingData.HeaderTextResource == 0)
            {
                headerTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                headerTextView.Text = mainActivity.GetString(settingData.HeaderTextResource);
            }
            changeColorButton.ConfigureAsyncButtonHandlers(ChangeColorButton_Click);
        }

        private void ChangeColorButton_Click(object sender, EventArgs e)
        {
            // Always opens with the colour stored in the data, which the callback updates, so
            // reopening starts from the last choice.
            colorPickerManager.ShowColorPickerDialog(this.colorSettingData.InitialColorList, this.colorSettingData.SelectedColor, ColorSelectionChangeCallBack);
        }

        private void ColorSelectionChangeCallBack(string selectedColor)
        {
            // The data is updated before the swatch is repainted and the owner notified; any
            // exception from either step is swallowed, so a colour that fails to paint still
            // leaves the data changed.
            try
            {
                this.colorSettingData.SelectedColor = selectedColor;
                SetSelectedColorInView();
                this.colorSettingData?.CallbackFunction?.Invoke(this.colorSettingData.Id, selectedColor);
            }
            catch { }
        }
        private void SetSelectedColorInView()
        {
            this.selectedColorPalatte.SetBackgroundColor(Color.ParseColor(this.colorSettingData.SelectedColor));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Android.Util.Log.Debug(TAG, $"Disposing");
                // References to the activity, manager and data are dropped, and the button handler
                // is detached before the button is disposed.
                colorPickerManager = null;
                colorSettingData = null;
                mainActivity = null;
                changeColorButton.RemoveButtonHandlers(ChangeColorButton_Click);
                changeColorButton?.Dispose();
                Android.Util.Log.Debug(TAG, $"Disposed");
            }
            base.Dispose(disposing);
        }
    }

}
