// Stand-in of Mono.Android: Android.Widget.GridView, adapter items in columns.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class GridView : AbsListView
    {
        public GridView(Context context) : this(context, null, 0)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        /// <summary>
        /// Attributes such as android:numColumns are not read here, unlike Android's GridView.
        /// </summary>
        public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected GridView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual IListAdapter Adapter
        {
            get => RawAdapter as IListAdapter;
            set => AttachAdapter(value);
        }
    }
}
