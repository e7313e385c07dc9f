// Stand-in of Mono.Android: Android.App.Activity. Its lifecycle is driven by Android.Stub.ActivityThread on
// the main thread; what it starts for other apps is recorded on the device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Activity : ContextThemeWrapper
    {
        Window window;
        View contentView;
        Intent intent;

        public Activity() : base(null)
        {
        }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Stand-in: the view given to SetContentView.</summary>
        internal View ContentView => contentView;

        /// <summary>Stand-in: the request code of the last StartActivityForResult still waiting for its answer.</summary>
        internal int PendingRequestCode { get; set; } = -1;

        /// <summary>Stand-in: the intent of that request.</summary>
        internal Intent PendingRequestIntent { get; set; }

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        public Intent Intent
        {
            get => intent;
            set => intent = value;
        }

        public Window Window => window ??= (Window)Android.Stub.Instances.Create(typeof(Window), this);

        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        FragmentManager fragmentManager;

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

        public ComponentName ComponentName => new ComponentName(this, GetType());

        public ComponentName CallingActivity { get; internal set; }

        public string Title { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; internal set; }

        public bool IsChangingConfigurations { get; internal set; }

        public View CurrentFocus => Window?.CurrentFocus;

        public bool HasWindowFocus { get; internal set; }

        /// <summary>
        /// The file is named after the C# type's short name; Android names it after
        /// getLocalClassName, which comes from the Java class name.
        /// </summary>
        public ISharedPreferences GetPreferences(FileCreationMode mode) => GetSharedPreferences(GetType().Name, mode);

        public virtual void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));
        }

        public virtual void SetContentView(View view)
        {
            contentView = view;
            Window?.SetContentView(view);
        }

        public virtual View FindViewById(int id) => Window?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window?.FindViewById<T>(id);

        /// <summary>Stand-in: whether the window is on the screen (added to the host's view tree).</summary>
        internal bool WindowShown { get; set; }

        public void RunOnUiThread(Action action)
        {
            if (Android.Stub.MainThread.IsCurrent)
                action();
            else
                Android.Stub.MainThread.Post(action);
        }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Android.Stub.ActivityThread.Finished(this);
        }

        public virtual void Recreate() => Android.Stub.ActivityThread.Recreate(this);

        public override void StartActivity(Intent intent) => StartActivity(intent, null);

        public override void StartActivity(Intent intent, Bundle options) => Android.Stub.ActivityThread.StartActivityFromApp(intent, -1, this);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartActivityForResult(intent, requestCode, null);

        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options) =>
            Android.Stub.ActivityThread.StartActivityFromApp(intent, requestCode, this);

        /// <summary>
        /// Nothing is launched, and the fill-in intent, flags and options are ignored; Android
        /// starts the sender's activity and returns its result.
        /// </summary>
        public void StartIntentSenderForResult(IntentSender intent, int requestCode, Intent fillInIntent, ActivityFlags flagsMask, ActivityFlags flagsValues, int extraFlags, Bundle options)
        {
            Android.Stub.Device.Send("intent", "intentSender " + intent);
            PendingRequestCode = requestCode;
        }

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Android.Stub.Device.Send("intent", "requestPermissions " + string.Join(",", permissions));
            // Each result is the permission's current state, so a request never grants anything;
            // Android shows the system dialog and reports what the user chose.
            var results = new Permission[permissions.Length];
            for (int i = 0; i < permissions.Length; i++)
                results[i] = CheckSelfPermission(permissions[i]);
            Android.Stub.MainThread.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>
        /// Always false here; Android returns true after the user has denied the permission without
        /// choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        /// <summary>
        /// Empty, so an override that skips base.OnCreate goes unnoticed; Android throws
        /// SuperNotCalledException for that, as for the other lifecycle callbacks.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnUserLeaveHint()
        {
        }

        /// <summary>
        /// Empty here, as is OnRestoreInstanceState; on Android they save and restore the window's
        /// view hierarchy state.
        /// </summary>
        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        /// <summary>Finishes the activity; a root launcher activity is only moved back (not finished), as since Android 12.</summary>
        public virtual void OnBackPressed()
        {
            if (Android.Stub.ActivityThread.IsRootLauncher(this))
                return;
            Finish();
        }

        bool backTracking;

        /// <summary>BACK starts being tracked (handled); its key-up then calls OnBackPressed, as on Android.</summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                backTracking = true;
                return true;
            }
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // A canceled key event still calls OnBackPressed here; Android skips it when the event
            // is canceled.
            if (keyCode == Keycode.Back && backTracking)
            {
                backTracking = false;
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual bool DispatchKeyEvent(KeyEvent e) => Android.Stub.ActivityThread.DispatchKey(this, e);

        // The stand-in's ActivityThread calls the protected lifecycle through these.
        internal void PerformCreate(Bundle state) => OnCreate(state);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume()
        {
            OnResume();
            OnPostResume();
        }

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
        }

        internal void PerformNewIntent(Intent newIntent) => OnNewIntent(newIntent);

        internal void PerformUserLeaveHint() => OnUserLeaveHint();

        internal void PerformSaveInstanceState(Bundle state) => OnSaveInstanceState(state);

        internal void PerformRestoreInstanceState(Bundle state) => OnRestoreInstanceState(state);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void AttachBase(Context baseContext) => AttachBaseContext(baseContext);
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }
}
