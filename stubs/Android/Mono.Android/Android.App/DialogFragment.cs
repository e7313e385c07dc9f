// Stand-in of Mono.Android: Android.App.DialogFragment (with the members of its Fragment base that the code
// calls; Fragment itself is left out so that it does not clash with AndroidX.Fragment.App.Fragment) and FragmentManager.
// DialogFragment.Show runs the fragment's lifecycle at once on the main thread and shows its dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class DialogFragment : Java.Lang.Object, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        bool shown;
        bool dismissing;

        public DialogFragment()
        {
        }

        protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Dialog Dialog { get; private set; }

        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public FragmentManager FragmentManager { get; internal set; }

        public string Tag { get; internal set; }

        public View View { get; internal set; }

        public bool RetainInstance { get; set; }

        public bool IsAdded { get; internal set; }

        public Android.Content.Res.Resources Resources => Activity?.Resources;

        public string GetString(int resId) => Activity?.GetString(resId);

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public bool Cancelable { get; set; } = true;

        public DialogFragmentStyle Style { get; private set; }

        public int Theme { get; private set; }

        public void SetStyle(DialogFragmentStyle style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        public virtual void Show(FragmentManager manager, string tag)
        {
            // The shown flag is never reset, so each instance shows once, and a later Show, even
            // after Dismiss, does nothing; on Android a dismissed DialogFragment can be shown
            // again.
            if (shown)
                return;
            shown = true;
            var activity = manager?.Activity ?? Android.Stub.ActivityThread.Current;
            Android.Stub.ActivityThread.OnMain(() =>
            {
                Activity = activity;
                FragmentManager = manager;
                Tag = tag;
                IsAdded = true;
                manager?.Added(this);
                OnAttach(activity);
                OnCreate(null);
                Dialog = OnCreateDialog(null);
                var inflater = LayoutInflater.From(activity);
                View = OnCreateView(inflater, null, null);
                if (View != null)
                {
                    OnViewCreated(View, null);
                    Dialog?.SetContentView(View);
                }
                Dialog?.SetCancelable(Cancelable);
                if (Dialog != null)
                {
                    Dialog.SetOnDismissListener(this);
                    Dialog.SetOnCancelListener(this);
                }
                OnActivityCreated(null);
                OnStart();
                if (Dialog != null)
                {
                    // A dialog without a title gets the fragment's class name as its title here,
                    // so the device's record has a label; on Android the dialog keeps no title.
                    if (Dialog.TitleText == null)
                        Dialog.TitleText = GetType().Name;
                    Dialog.Show();
                }
                OnResume();
            });
        }

        public virtual void Dismiss()
        {
            if (!IsAdded || dismissing)
                return;
            dismissing = true;
            Dialog?.Dismiss();
            // As on a device, removing the fragment is a transaction that runs after the current message: the code
            // that called Dismiss finishes before the fragment's view is destroyed.
            Android.Stub.MainThread.Post(() =>
            {
                try
                {
                    OnPause();
                    OnStop();
                    OnDestroyView();
                    OnDestroy();
                    OnDetach();
                    IsAdded = false;
                    FragmentManager?.Removed(this);
                }
                finally
                {
                    dismissing = false;
                }
            });
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!dismissing)
                Dismiss();
        }
    }

    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        readonly List<DialogFragment> fragments = new List<DialogFragment>();

        internal FragmentManager(Activity activity = null)
        {
            Activity = activity;
        }

        internal Activity Activity { get; set; }

        internal void Added(DialogFragment fragment)
        {
            if (!fragments.Contains(fragment))
                fragments.Add(fragment);
        }

        internal void Removed(DialogFragment fragment) => fragments.Remove(fragment);
    }
}
