// Stand-in of Mono.Android: Android.App.AlertDialog and its Builder. The buttons are kept (Android.Stub.Dialogs)
// so that the host can press them.
using System;
using Android.Content;

namespace Android.App
{
    public partial class AlertDialog : Dialog
    {
        string message;

        protected AlertDialog(Context context) : base(context)
        {
        }

        protected AlertDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected internal override string MessageText => message;

        public void SetMessage(string message) => this.message = message;

        /// <summary>Sets a button (DialogInterface.ButtonPositive/Negative/Neutral); pressing it calls the handler, then dismisses.</summary>
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) =>
            Android.Stub.Dialogs.SetButton(this, whichButton, text, () => handler?.Invoke(this, new DialogClickEventArgs(whichButton)));

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title;
            string message;
            bool cancelable = true;
            EventHandler<DialogClickEventArgs> positive, negative;
            string positiveText, negativeText;

            /// <summary>
            /// A null context is accepted, leaving titles and button texts null; Android's Builder
            /// fails at once on a null context.
            /// </summary>
            public Builder(Context context)
            {
                this.context = context;
            }

            public Context Context => context;

            public Builder SetTitle(int titleId)
            {
                title = context?.GetString(titleId);
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                positiveText = context?.GetString(textId);
                positive = handler;
                return this;
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                negativeText = context?.GetString(textId);
                negative = handler;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                dialog.SetCancelable(cancelable);
                if (positiveText != null || positive != null)
                    dialog.SetButton(DialogInterface.ButtonPositive, positiveText, positive);
                if (negativeText != null || negative != null)
                    dialog.SetButton(DialogInterface.ButtonNegative, negativeText, negative);
                return dialog;
            }
        }
    }
}
