/*
 * Opens a color picker dialog fragment on the main activity, starting from a given color and
 * offering a list of choices, and passes the callback through so the dialog can report the picked
 * color back. When the starting hex value can't be parsed, the first list entry is used instead.
 * Any other failure is logged and shown as a long toast.
 */
using System.Collections.Generic;

using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.App;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class ColorPickerManager
    {
        /// <summary>
        /// This reads the static activity instance each time it is used, so the dialog attaches to
        /// whichever activity is current when it is shown.
        /// </summary>
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        /// <summary>
        /// Constructor
        /// </summary>
        public ColorPickerManager() { }

        /// <summary>
        /// show color picker dialog
        /// </summary>
        /// <param name="colorList"></param>
        /// <param name="selectedColorInHex"></param>
        /// <param name="callOnColorChange"></param>
        public void ShowColorPickerDialog(IList<string> colorList, string selectedColorInHex, System.Action<string> callOnColorChange)
        {
            try
            {
                Color selectedColor = Color.Aqua;
                try
                {
                    selectedColor = Color.ParseColor(selectedColorInHex);
                }
                catch
                {
                    // An unparsable value such as "abc" is replaced by colorList[0]. With an empty
                    // list, the original string is passed on unchanged. A null list throws here
                    // and ends in the outer catch.
                    if (colorList.Count > 0)
                        selectedColorInHex = colorList[0];
                }


                // initialize a color picker dialog  
                string tag = "colorpicker_fragment";
                var dialogView = new ColorPickerDialog(colorList, selectedColorInHex, callOnColorChange);
                dialogView.Show(MainActivity.FragmentManager, tag);
            }
            catch (System.Exception e)
            {
                Log.Error(TAG, $"ShowColorPickerDialog. Exception: {e}");
                BaseUtilities.ShowToast(MainActivity, Resource.String.colorPickerDialog_error, ToastLength.Long);
            }
        }

        /// <summary>
        /// This is the log tag used by the error path, made from a fixed prefix and the class name.
        /// </summary>
        static readonly string TAG = "TalmeRexWinX_" + typeof(ColorPickerManager).Name;
    }
}
