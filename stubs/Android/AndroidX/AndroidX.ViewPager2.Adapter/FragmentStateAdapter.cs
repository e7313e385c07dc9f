// Stand-in of AndroidX: AndroidX.ViewPager2.Adapter.FragmentStateAdapter. Each page is a fragment: the
// adapter creates it (CreateFragment), adds it to the fragment manager and puts its view into the
// page's container; when the page goes away the fragment's view and the fragment are destroyed.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.StandIn;

namespace AndroidX.ViewPager2.Adapter
{
    public abstract partial class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        readonly FragmentManager fragmentManager;
        readonly Dictionary<FragmentViewHolder, AndroidX.Fragment.App.Fragment> shown = new Dictionary<FragmentViewHolder, AndroidX.Fragment.App.Fragment>();

        public FragmentStateAdapter(FragmentManager fragmentManager, AndroidX.Lifecycle.Lifecycle lifecycle)
        {
            this.fragmentManager = fragmentManager;
            Lifecycle = lifecycle;
        }

        protected FragmentStateAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal AndroidX.Lifecycle.Lifecycle Lifecycle { get; }

        public abstract AndroidX.Fragment.App.Fragment CreateFragment(int position);

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // A page fills the pager, as ViewPager2 requires.
            var page = new Android.Widget.FrameLayout(parent.Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
            };
            return new FragmentViewHolder(page);
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var fragmentHolder = (FragmentViewHolder)holder;
            // Every bind here drops the holder's fragment and calls CreateFragment afresh, whereas
            // FragmentStateAdapter keeps a fragment per item id and creates one only when that
            // item has none.
            RemoveFragment(fragmentHolder);
            var fragment = CreateFragment(position);
            if (fragment == null)
                return;
            shown[fragmentHolder] = fragment;
            fragmentManager?.AddFragment(fragment);
            View view = fragment.PerformCreateView(fragmentHolder.Container);
            if (view != null)
                fragmentHolder.Container.AddView(view);
            fragment.PerformViewCreated(view);
        }

        public override void OnViewRecycled(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder)
        {
            if (holder is FragmentViewHolder fragmentHolder)
                RemoveFragment(fragmentHolder);
        }

        void RemoveFragment(FragmentViewHolder holder)
        {
            if (!shown.TryGetValue(holder, out var fragment))
                return;
            shown.Remove(holder);
            holder.Container.RemoveAllViews();
            // No state is saved, unlike FragmentStateAdapter, which saves a removed fragment's
            // state and restores it to the fragment later created for that item.
            fragment.PerformDestroyView();
            fragmentManager?.RemoveFragment(fragment);
        }

        /// <summary>The page container that holds a fragment's view.</summary>
        sealed class FragmentViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
        {
            public FragmentViewHolder(Android.Widget.FrameLayout container) : base(container)
            {
                Container = container;
            }

            public Android.Widget.FrameLayout Container { get; }
        }
    }
}
