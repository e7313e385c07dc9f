/*
 * Lets the user pick a colour in three ways: a grid of predefined swatches, red/green/blue seek
 * bars and a hex text field. Initialize looks up the child views, registers itself with the three
 * bars, builds the swatch grid and then syncs everything to the starting colour. Every input path
 * ends in InitializeCustomColorSection, which repaints the preview, moves the bars, rewrites the
 * hex labels and text, and re-marks any matching swatch. The grid's column count is recomputed on
 * each draw once the control has a width.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Java.Lang;

using static _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class ColorPickerControl : LinearLayout, SeekBar.IOnSeekBarChangeListener
    {
        protected MainActivityBase mainActivity;
        private IList<string> colorList;
        /// <summary>
        /// Maps each swatch's hex string to its view, so a slider or typed colour finds its swatch
        /// only by an exact, case-sensitive string match.
        /// </summary>
        private Dictionary<string, ThumbnailColorControl> colorDictionary;
        private ThumbnailColorControl selectedColorView;
        private LinearLayout selectedColorPalatte;
        private SeekBar redColorBar;
        private TextView redColorView;
        private SeekBar greenColorBar;
        private TextView greenColorView;
        private TextView blueColorView;
        private EditableTextControl colorEditControl;
        private SeekBar blueColorBar;
        private GridLayout colorsContainer;
        public string SelectedColor { get; private set; }

        public ColorPickerControl(Context context) : base(context)
        {
            DrawViews(context);
        }
        public ColorPickerControl(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            DrawViews(context);
        }
        public ColorPickerControl(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }
        protected ColorPickerControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        private void DrawViews(Context context)
        {
            var activity = MainActivityBase.MainActivityInstance;
            var inflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.ColorPickerControl, this);
        }
        /// <summary>
        /// Must run before the control is drawn, because SetGridColumnCount, called from
        /// DispatchDraw, reads the mainActivity set here.
        /// </summary>
        public void Initialize(MainActivityBase mainActivity, IList<string> colorList, string selectedColorInHex)
        {
            this.mainActivity = mainActivity;
            colorDictionary = new Dictionary<string, ThumbnailColorControl>();
            this.colorList = colorList;
            this.SelectedColor = selectedColorInHex;
            selectedColorPalatte = FindViewById<LinearLayout>(Resource.Id.selectedColorPalatte1);
            redColorBar = FindViewById<SeekBar>(Resource.Id.redColorBar);
            redColorView = FindViewById<TextView>(Resource.Id.redColor);
            greenColorBar = FindViewById<SeekBar>(Resource.Id.greenColorBar);
            greenColorView = FindViewById<TextView>(Resource.Id.greenColor);
            blueColorBar = FindViewById<SeekBar>(Resource.Id.blueColorBar);
            blueColorView = FindViewById<TextView>(Resource.Id.blueColor);
            colorEditControl = FindViewById<EditableTextControl>(Resource.Id.colorEditControl);
            colorEditControl.CallbackOnEditComplete = ColorChangeCallBack;
            redColorBar.SetOnSeekBarChangeListener(this);
            greenColorBar.SetOnSeekBarChangeListener(this);
            blueColorBar.SetOnSeekBarChangeListener(this);

            PopulatePredefinedColors();
            InitializeCustomColorSection(SelectedColor);
        }
        /// <summary>
        /// Central sync point for every input path. It does not assign SelectedColor itself, but
        /// the Progress assignments below can raise the seek-bar callback, and that callback does.
        /// </summary>
        private void InitializeCustomColorSection(string colorString)
        {
            try
            {
                // If Color.ParseColor rejects the string, the empty catch swallows the exception
                // before any view has changed.
                Color selectedColor = Color.ParseColor(colorString);
                selectedColorPalatte.SetBackgroundColor(selectedColor);
                // Assigning Progress raises OnProgressChanged, which re-enters this method, so
                // each bar is only assigned when its value actually differs.
                if (redColorBar.Progress != selectedColor.R)
                {
                    redColorBar.Progress = selectedColor.R;
                }
                if (greenColorBar.Progress != selectedColor.G)
                {
                    greenColorBar.Progress = selectedColor.G;
                }
                if (blueColorBar.Progress != selectedColor.B)
                {
                    blueColorBar.Progress = selectedColor.B;
                }

                // Each channel is shown as two upper-case hex digits inside the localized format;
                // for example, a red of 255 gives "FF" and 10 gives "0A".
                redColorView.Text = string.Format(mainActivity.GetString(Resource.String.colorPickerDialog_redTintFormat), $"{(int)selectedColor.R:X2}");
                greenColorView.Text = string.Format(mainActivity.GetString(Resource.String.colorPickerDialog_greenTintFormat), $"{(int)selectedColor.G:X2}");
                blueColorView.Text = string.Format(mainActivity.GetString(Resource.String.colorPickerDialog_blueTintFormat), $"{(int)selectedColor.B:X2}");
                colorEditControl.CurrentValue = colorString;
                MarkMatchingPredefinedColorPaletteSelected();
            }
            catch
            {
            }
        }
        private void PopulatePredefinedColors()
        {
            colorDictionary.Clear();
            colorsContainer = FindViewById<GridLayout>(Resource.Id.colorsGridLayout);
            // Builds one swatch per list entry, in list order; the swatch whose hex equals the
            // starting colour exactly is marked selected.
            for (int i = 0, l = colorList.Count; i < l; i++)
            {
                var view = new ThumbnailColorControl(mainActivity);
                string colorHex = colorList[i];
                view.Initialize(colorHex);
                colorsContainer.AddView(view);
                view.Click += ColorView_Click;
                if (this.SelectedColor == colorHex)
                {
                    view.Selected = true;
                    selectedColorView = view;
                }
                // colorList must not repeat a hex string, since each one becomes a dictionary key
                // and Add throws on a duplicate.
                colorDictionary.Add(colorHex, view);
            }
            SetGridColumnCount();
        }
        private void ColorView_Click(object sender, EventArgs e)
        {
            var viewSelected = (ThumbnailColorControl)sender;
            if (selectedColorView != null)
            {
                selectedColorView.Selected = false;
            }
            selectedColorView = viewSelected;
            selectedColorView.Selected = true;
            SelectedColor = viewSelected.ThemeColor;
            InitializeCustomColorSection(SelectedColor);
        }

        /// <summary>
        /// The column count depends on the measured width, which is only known after layout, so it
        /// is refreshed on every draw.
        /// </summary>
        protected override void DispatchDraw(global::Android.Graphics.Canvas canvas)
        {
            base.DispatchDraw(canvas);
            SetGridColumnCount();
        }
        /// <summary>
        /// Clears the old highlight first so at most one swatch is marked; if SelectedColor matches
        /// no key, none is.
        /// </summary>
        private void MarkMatchingPredefinedColorPaletteSelected()
        {
            if (selectedColorView != null)
            {
                selectedColorView.Selected = false;
                selectedColorView = null;
            }
            if (colorDictionary.TryGetValue(this.SelectedColor, out var colorView))
            {
                colorView.Selected = true;
                selectedColorView = colorView;
            }
        }
        protected void SetGridColumnCount()
        {
            // Before the first measure pass the width is 0, so there is nothing to fit columns to.
            if (this.MeasuredWidth == 0) return;
            // Usable width leaves out a wide margin on each side; for example, 1000 px measured
            // with a 24 px margin leaves 952 px.
            int fullWidthOfGrid = this.MeasuredWidth - (2 * mainActivity.DeviceConstants.WideMargin);
            int actualItemWidth = mainActivity.DeviceConstants.ThumbnailPalatteSize;
            var colorsContainer = this.FindViewById<GridLayout>(Resource.Id.colorsGridLayout);
            BaseUtilities.OrganizeGridLayoutColumns(colorsContainer, fullWidthOfGrid, actualItemWidth);
        }
        /// <summary>
        /// Returns true when the text parses and the section has been synced, and false after
        /// showing the invalid-colour toast.
        /// </summary>
        private bool ColorChangeCallBack(string newColorValue)
        {
            try
            {
                newColorValue = newColorValue.Trim();
                // A missing '#' is prepended, so "ff8800" becomes "#ff8800"; text that already
                // holds a '#' anywhere is left as it is and must parse on its own.
                if (!newColorValue.Contains('#'))
                {
                    newColorValue = "#" + newColorValue;
                }
                // Parsed here, outside InitializeCustomColorSection's silent catch, so bad input
                // reaches the toast below.
                var clr = Color.ParseColor(newColorValue);
                InitializeCustomColorSection(newColorValue);
                return true;
            }
            catch
            {
                BaseUtilities.ShowToast(mainActivity, Resource.String.colorPickerDialog_editColorInvalid, ToastLength.Long);
                return false;
            }
        }
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar? seekBar, int progress, bool fromUser)
        {
            // Rebuilds the colour from all three bars, whichever one moved and whether the change
            // came from the user or from code.
            Color clr = Color.Rgb(redColorBar.Progress, greenColorBar.Progress, blueColorBar.Progress);
            this.SelectedColor = BaseUtilities.GetHexString(clr, true);
            InitializeCustomColorSection(SelectedColor);
        }
        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar? seekBar)
        {
        }
        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar? seekBar)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                colorEditControl?.Dispose();
                // Listeners are detached before the bars are disposed so no progress callback runs
                // on a half-released control.
                redColorBar.SetOnSeekBarChangeListener(null);
                greenColorBar.SetOnSeekBarChangeListener(null);
                blueColorBar.SetOnSeekBarChangeListener(null);
                RemovePredefinedColorsEventHandlers();
                redColorBar?.Dispose();
                greenColorBar?.Dispose();
                blueColorBar?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches and disposes every swatch, then empties the dictionary and the grid before
        /// releasing the grid itself.
        /// </summary>
        private void RemovePredefinedColorsEventHandlers()
        {
            foreach (var view in colorDictionary.Values)
            {
                view.Click -= ColorView_Click;
                view.Dispose();
            }
            this.colorDictionary.Clear();
            this.colorsContainer?.RemoveAllViews();
            colorsContainer?.Dispose();
        }
    }
}
