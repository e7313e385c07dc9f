// Stand-in of Mono.Android: Android.Widget.RemoteViews, a layout of some package to be built in this app. Only the
// app's own layouts exist here; another package's layout cannot be applied.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public partial class RemoteViews : Java.Lang.Object
    {
        public RemoteViews(string packageName, int layoutId)
        {
            Package = packageName;
            LayoutId = layoutId;
        }

        public virtual string Package { get; private set; }

        public virtual int LayoutId { get; private set; }

        public virtual View Apply(Context context, ViewGroup parent)
        {
            if (Android.Stub.ResourceTable.NameOf(LayoutId) == null)
                throw new InvalidOperationException("RemoteViews of " + Package + ": layout 0x" + LayoutId.ToString("x") + " is not in this app");
            return LayoutInflater.From(context).Inflate(LayoutId, parent, false);
        }
    }
}
