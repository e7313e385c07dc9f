// Stand-in of Mono.Android: Android.App.AlertDialog and its Builder. Buttons are kept so the host can press them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public partial class AlertDialog : Dialog
    {
        readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        string message;

        protected AlertDialog(Context context) : base(context)
        {
        }

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }

        protected AlertDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected internal override string MessageText => message;

        /// <summary>Stand-in: the custom view set by the builder.</summary>
        public View CustomView { get; private set; }

        public void SetMessage(string message) => this.message = message;

        public void SetMessage(Java.Lang.ICharSequence message) => this.message = message?.ToString();

        public void SetView(View view)
        {
            CustomView = view;
            SetContentView(view);
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons[whichButton] = (text, handler);
            Android.Stub.Dialogs.SetButton(this, whichButton, text, () => handler?.Invoke(this, new DialogClickEventArgs(whichButton)));
        }

        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) =>
            SetButton(whichButton, text, listener == null ? null : (EventHandler<DialogClickEventArgs>)((s, e) => listener.OnClick(this, e.Which)));

        /// <summary>Stand-in: the text of a button, or null when it is not set.</summary>
        public string ButtonText(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b.Text : null;

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly int themeResId;
            string title;
            string message;
            View view;
            bool cancelable = true;
            string[] items;
            EventHandler<DialogClickEventArgs> itemsHandler;
            readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> buttonList = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            IDialogInterfaceOnDismissListener dismissListener;
            IDialogInterfaceOnCancelListener cancelListener;
            EventHandler dismissHandler;
            EventHandler cancelHandler;

            public Builder(Context context) : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                this.context = context;
                this.themeResId = themeResId;
            }

            public Context Context => context;

            string Text(int resId) => context?.GetString(resId);

            public Builder SetTitle(string title) { this.title = title; return this; }

            public Builder SetTitle(int titleId) { title = Text(titleId); return this; }

            public Builder SetTitle(Java.Lang.ICharSequence title) { this.title = title?.ToString(); return this; }

            public Builder SetMessage(string message) { this.message = message; return this; }

            public Builder SetMessage(int messageId) { message = Text(messageId); return this; }

            public Builder SetMessage(Java.Lang.ICharSequence message) { this.message = message?.ToString(); return this; }

            public Builder SetIcon(int iconId) => this;

            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;

            public Builder SetView(View view) { this.view = view; return this; }

            public Builder SetView(int layoutResId) { view = LayoutInflater.From(context).Inflate(layoutResId, null); return this; }

            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttonList.RemoveAll(b => b.Which == which);
                buttonList.Add((which, text, handler));
                return this;
            }

            static EventHandler<DialogClickEventArgs> Wrap(IDialogInterfaceOnClickListener listener) =>
                listener == null ? null : (s, e) => listener.OnClick(s as IDialogInterface, e.Which);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, handler);

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, Text(textId), handler);

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonPositive, text, Wrap(listener));

            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonPositive, Text(textId), Wrap(listener));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, handler);

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, Text(textId), handler);

            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNegative, text, Wrap(listener));

            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNegative, Text(textId), Wrap(listener));

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, text, handler);

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, Text(textId), handler);

            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNeutral, text, Wrap(listener));

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                this.items = items;
                itemsHandler = handler;
                return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissListener = listener; return this; }

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelListener = listener; return this; }

            public Builder SetOnDismissListener(EventHandler handler) { dismissHandler = handler; return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context, themeResId);
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                dialog.SetCancelable(cancelable);
                if (view != null)
                    dialog.SetView(view);
                foreach (var (which, text, handler) in buttonList)
                    dialog.SetButton(which, text, handler);
                if (items != null)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        int index = i;
                        Android.Stub.Dialogs.SetButton(dialog, index, items[i], () =>
                        {
                            itemsHandler?.Invoke(dialog, new DialogClickEventArgs(index));
                            dialog.Dismiss();
                        });
                    }
                }
                if (dismissListener != null)
                    dialog.SetOnDismissListener(dismissListener);
                if (cancelListener != null)
                    dialog.SetOnCancelListener(cancelListener);
                if (dismissHandler != null)
                    dialog.DismissEvent += dismissHandler;
                if (cancelHandler != null)
                    dialog.CancelEvent += cancelHandler;
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
