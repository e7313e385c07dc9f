// Stand-in of AndroidX: AndroidX.ViewPager.Widget.PagerAdapter, which supplies the pages of a ViewPager.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        /// <summary>
        /// Several pagers can be attached here, while PagerAdapter keeps a single pager observer,
        /// so there the last pager set replaces any earlier one.
        /// </summary>
        readonly List<ViewPager> pagers = new List<ViewPager>();

        public PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new NotSupportedException("PagerAdapter.InstantiateItem must be overridden.");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new NotSupportedException("PagerAdapter.DestroyItem must be overridden.");
        }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }

        public virtual float GetPageWidth(int position)
        {
            return 1f;
        }

        public virtual void NotifyDataSetChanged()
        {
            foreach (var pager in pagers.ToArray())
                pager.DataSetChanged();
        }

        internal void Attach(ViewPager pager)
        {
            if (!pagers.Contains(pager))
                pagers.Add(pager);
        }

        internal void Detach(ViewPager pager)
        {
            pagers.Remove(pager);
        }
    }
}
