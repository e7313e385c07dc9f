/*
 * Draws a spinner's drop-down rows from a fixed string array. It inflates the CustomSpinnerItem
 * layout when no row can be reused, and it colours the background of the spinner's current
 * selection differently from the other rows.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using Com.TalmeRex.Launcher.WinX.Utility;

using AndroidLog = Android.Util.Log;

namespace Com.TalmeRex.Launcher.WinX.Views.Adapters
{
    public class CustomSpinnerArrayAdapter : ArrayAdapter<string>
    {
        bool isDisposed = false;

        private Context? context;
        private readonly string[]? entries;
        private static readonly string TAG = "TalmeRexWinX_" + nameof(CustomSpinnerArrayAdapter);
        private Spinner? spinner;

        public CustomSpinnerArrayAdapter (nint handle, Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
        {
            
        }

        public CustomSpinnerArrayAdapter (Context context, Spinner spinner, int textViewResourceId, string[] objects) : base(context, textViewResourceId, objects)
        {
            this.context = context;
            entries = objects;
            this.spinner = spinner;
        }

        public override View? GetDropDownView(int position, View? convertView, ViewGroup? parent)
        {
            // Uses the context kept by the constructor, so it depends on Dispose not having run
            // yet.
            LayoutInflater? layoutInflater = (LayoutInflater?)context!.GetSystemService(Context.LayoutInflaterService);

            TextView? dropDownText;

            if (convertView == null)
                dropDownText = (TextView?)layoutInflater?.Inflate(Resource.Layout.CustomSpinnerItem, null);
            else
                dropDownText = (TextView)convertView;

            // The text comes from the array given to the constructor, so position must lie within
            // that array.
            dropDownText!.Text = entries![position];

            // The row at the spinner's SelectedItemPosition gets MyLessDullTextContrastColor and
            // every other row gets MyDullTextContrastColor. For example, with item 2 selected,
            // only row 2 differs. The colour is applied as the background, not to the text.
            Color textColor = position == spinner!.SelectedItemPosition ?
                ThemeUtilities.MyLessDullTextContrastColor : ThemeUtilities.MyDullTextContrastColor;

            dropDownText.SetBackgroundColor(textColor);

            return dropDownText;
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;
            if (disposing)
            {
                AndroidLog.Debug(TAG, $"Disposing");

                // GetDropDownView needs both of these references, so it must not run after
                // disposal.
                spinner = null!;
                context = null!;

                AndroidLog.Debug(TAG, $"Disposed");
            }
            isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
