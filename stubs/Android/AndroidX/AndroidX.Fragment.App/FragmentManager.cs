// Stand-in of AndroidX: AndroidX.Fragment.App.FragmentManager. It holds the fragments added to its
// activity.
using System.Collections.Generic;

namespace AndroidX.Fragment.App
{
    public partial class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity host)
        {
            Host = host;
        }

        internal FragmentActivity Host { get; }

        /// <summary>The fragments currently added.</summary>
        public IList<Fragment> Fragments => fragments.AsReadOnly();

        internal void AddFragment(Fragment fragment)
        {
            if (fragments.Contains(fragment))
                return;
            fragments.Add(fragment);
            fragment.FragmentManager = this;
        }

        internal void RemoveFragment(Fragment fragment)
        {
            if (!fragments.Remove(fragment))
                return;
            // Removal here runs only PerformDestroy; AndroidX runs OnDestroyView before OnDestroy
            // for a fragment that has a view.
            fragment.PerformDestroy();
            fragment.FragmentManager = null;
        }
    }
}
