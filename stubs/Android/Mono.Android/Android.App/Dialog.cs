// Stand-in of Mono.Android: Android.App.Dialog. Show() records the dialog on the device and keeps it as open.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;
        View contentView;
        bool created;
        Message dismissMessage;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnCancelListener cancelListener;

        public Dialog(Context context) : this(context, 0)
        {
        }

        /// <summary>
        /// The theme id is ignored here and Context is the context passed in; on Android the
        /// dialog's context is wrapped in a theme wrapper built from that id.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
        }

        protected Dialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }

        /// <summary>Stand-in: the view given to SetContentView.</summary>
        public View ContentView => contentView;

        /// <summary>Stand-in: the title set, for the device's record.</summary>
        protected internal string TitleText { get; set; }

        /// <summary>Stand-in: the message of the dialog, for the device's record.</summary>
        protected internal virtual string MessageText => null;

        public Window Window => window ??= (Window)Android.Stub.Instances.Create(typeof(Window), Context);

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public void SetTitle(string title) => TitleText = title;

        public virtual void SetTitle(int titleId) => TitleText = Context?.GetString(titleId);

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

        public void SetContentView(View view)
        {
            contentView = view;
            Window?.SetContentView(view);
        }

        public View FindViewById(int id) => Window?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window?.FindViewById<T>(id);

        public void SetDismissMessage(Message msg) => dismissMessage = msg;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;

        void EnsureCreated()
        {
            if (created)
                return;
            created = true;
            OnCreate(null);
        }

        public virtual void Create() => EnsureCreated();

        public virtual void Show()
        {
            if (IsShowing)
                return;
            EnsureCreated();
            OnStart();
            IsShowing = true;
            if (Window?.DecorView != null)
                Android.Stub.ViewTree.AddWindow(Window.DecorView, this);
            Android.Stub.Dialogs.Shown(this, TitleText, MessageText, Dismiss);
        }

        /// <summary>
        /// This stub removes the decor view from the view tree and leaves IsShowing true; on
        /// Android, Hide only makes the decor view invisible.
        /// </summary>
        public virtual void Hide()
        {
            if (Window?.DecorView != null)
                Android.Stub.ViewTree.RemoveWindow(Window.DecorView);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            bool wasShowing = IsShowing;
            IsShowing = false;
            Android.Stub.Dialogs.Closed(this);
            if (Window?.DecorView != null)
                Android.Stub.ViewTree.RemoveWindow(Window.DecorView);
            if (wasShowing)
                OnStop();
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            if (dismissMessage != null)
                dismissMessage.Target?.SendMessage(dismissMessage);
        }

        public virtual void Cancel()
        {
            cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }

        /// <summary>
        /// This stub returns false for every key, Back included; on Android, Dialog starts tracking
        /// Back here and returns true.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }
    }
}
