// Stand-in of Mono.Android: Android.Widget.IAdapter and the adapter interfaces of lists and spinners.
using Android.Views;

namespace Android.Widget
{
    public partial interface IAdapter : System.IDisposable
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IListAdapter : IAdapter
    {
    }

    public partial interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IFilterable
    {
        Filter Filter { get; }
    }
}
