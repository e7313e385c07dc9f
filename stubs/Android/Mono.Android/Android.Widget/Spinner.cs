// Stand-in of Mono.Android: Android.Widget.Spinner (and AbsSpinner), a drop-down choice. Its one child is the view
// of the selected item; SetSelection tells the item-selected listener, as the user's choice would.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract partial class AbsSpinner : AdapterView
    {
        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual ISpinnerAdapter Adapter
        {
            get => RawAdapter as ISpinnerAdapter;
            set
            {
                AttachAdapter(value);
                // A selection already made is kept when a new adapter is set, and a null or empty
                // adapter leaves it as it was; Android resets the selection to the first item, or
                // to none when the adapter is empty.
                if (value != null && value.Count > 0 && SelectedItemPosition < 0)
                    SetSelection(0);
            }
        }

        /// <summary>Only the selected item is shown.</summary>
        internal override void RebuildItems()
        {
            RemoveAllViews();
            var adapter = RawAdapter;
            int position = SelectedItemPosition;
            if (adapter == null || position < 0 || position >= adapter.Count)
                return;
            View item = adapter.GetView(position, null, this);
            if (item == null)
                return;
            if (item.Parent is ViewGroup old)
                old.RemoveView(item);
            item.SetTag(ItemPositionKey, new Java.Lang.Integer(position));
            AddView(item);
        }

        public override void SetSelection(int position)
        {
            base.SetSelection(position);
            RebuildItems();
        }
    }

    public partial class Spinner : AbsSpinner
    {
        public Spinner(Context context) : this(context, null, 0)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected Spinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
