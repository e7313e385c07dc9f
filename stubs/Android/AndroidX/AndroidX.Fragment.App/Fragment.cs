// Stand-in of AndroidX: AndroidX.Fragment.App.Fragment. Its lifecycle is driven by its host (here the
// FragmentStateAdapter of a ViewPager2): created, its view made by OnCreateView, destroyed.
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.StandIn;

namespace AndroidX.Fragment.App
{
    public partial class Fragment : Java.Lang.Object
    {
        bool created;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The activity the fragment is added to, or null.</summary>
        public FragmentActivity Activity => FragmentManager?.Host;

        public Android.Content.Context Context => FragmentManager?.Host;

        /// <summary>The manager the fragment is added to, or null.</summary>
        public FragmentManager FragmentManager { get; internal set; }

        public bool IsAdded => FragmentManager != null;

        /// <summary>The view made by OnCreateView, until OnDestroyView.</summary>
        public View View { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        internal View PerformCreateView(ViewGroup container)
        {
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            var context = Context ?? container?.Context;
            View = OnCreateView(LayoutInflater.From(context), container, null);
            return View;
        }

        internal void PerformViewCreated(View view)
        {
            if (view != null)
                OnViewCreated(view, null);
        }

        internal void PerformDestroyView()
        {
            if (View == null && !created)
                return;
            OnDestroyView();
            View = null;
        }

        internal void PerformDestroy()
        {
            if (!created)
                return;
            created = false;
            OnDestroy();
        }
    }
}
