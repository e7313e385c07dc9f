// Stand-in of Mono.Android: Android.Widget.Filter. InvokeFilter runs PerformFiltering on a worker thread and then
// PublishResults on the main looper, as Android does.
using System;
using System.Threading.Tasks;

namespace Android.Widget
{
    public abstract partial class Filter : Java.Lang.Object
    {
        protected Filter()
        {
        }

        protected Filter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

        readonly object gate = new object();
        int generation;

        public void InvokeFilter(Java.Lang.ICharSequence constraint)
        {
            int mine;
            lock (gate)
                mine = ++generation;
            Task.Run(() =>
            {
                FilterResults results;
                try
                {
                    results = PerformFiltering(constraint);
                }
                catch (Exception)
                {
                    results = new FilterResults();
                }
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
                {
                    // Only the latest request is published, as a newer one replaces an older one.
                    lock (gate)
                        if (mine != generation)
                            return;
                    PublishResults(constraint, results);
                });
            });
        }

        public void InvokeFilter(string constraint) => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint));

        /// <summary>What PerformFiltering hands to PublishResults.</summary>
        public partial class FilterResults : Java.Lang.Object
        {
            public FilterResults()
            {
            }

            public int Count { get; set; }

            public Java.Lang.Object Values { get; set; }
        }
    }
}
