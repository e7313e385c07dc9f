// Stand-in of AQuery (Com.Androidquery.AQuery): a query object over a root view. Nothing is loaded
// lazily here, so no item ever needs to wait (ShouldDelay is false).
using Android.Views;

namespace Com.Androidquery
{
    public partial class AQuery : Java.Lang.Object
    {
        public AQuery(View root)
        {
            Root = root;
        }

        internal View Root { get; }

        /// <summary>Whether loading the item's image should wait until the list stops flinging; the
        /// stand-in loads nothing lazily, so never.</summary>
        public bool ShouldDelay(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent, string url)
        {
            return false;
        }
    }
}
