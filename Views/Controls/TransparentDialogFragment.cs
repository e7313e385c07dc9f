using Android.App;
using Android.OS;
using Android.Views;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    /// <summary>
    /// Class which allows to create a transparent view.
    /// </summary>
    public class TransparentDialogFragment : LauncherDialogBase
    {
        /// <summary>
        /// CustomView to be added in the transparent dialog.
        /// </summary>
        private IDialogInnerControl? innerControl;

        /// <summary>
        /// To use the just the layout.
        /// </summary>
        private Android.Widget.RelativeLayout? startViewResizeDialogView;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransparentDialogFragment"/> class.
        /// </summary>
        public TransparentDialogFragment()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransparentDialogFragment"/> class with
        /// </summary>
        /// <param name="innerControl">custom view</param>
        public TransparentDialogFragment(IDialogInnerControl innerControl)
        {
            this.innerControl = innerControl;
        }

        protected TransparentDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The title is still set even though the dialog is meant to be transparent.
            this.Dialog.SetTitle("Resize");

            try
            {
                this.startViewResizeDialogView = (Android.Widget.RelativeLayout)inflater.Inflate(Resource.Layout.TransparentDialogFragment, container, false);

                // Without an inner control there is nothing to show, so the dialog closes straight
                // away but still returns the empty layout.
                if (this.innerControl != null)
                {
                    this.startViewResizeDialogView.AddView((View)this.innerControl);
                }
                else
                {
                    this.Dismiss();
                }

                return this.startViewResizeDialogView;
            }
            catch
            {
                // An inflation failure returns no view, although the signature is non-nullable.
                return null!;
            }
        }

        public override void OnDestroyView()
        {
            // Drop references to the inner control and the layout before the base teardown, so
            // they are not held past the view's lifetime.
            this.innerControl = null;
            this.startViewResizeDialogView?.Dispose();
            this.startViewResizeDialogView = null;
            base.OnDestroyView();
        }
    }
}
