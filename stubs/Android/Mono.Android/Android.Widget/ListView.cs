// Stand-in of Mono.Android: Android.Widget.ListView, a vertical list of adapter items.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class ListView : AbsListView
    {
        public ListView(Context context) : this(context, null, 0)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        /// <summary>
        /// Attributes such as android:divider or android:entries are not read here, unlike
        /// Android's ListView.
        /// </summary>
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual IListAdapter Adapter
        {
            get => RawAdapter as IListAdapter;
            set => AttachAdapter(value);
        }
    }
}
