// Stand-in of Mono.Android: Android.Widget.SearchView, a query box. SetQuery (and the host typing into it) tells
// the query text listener; submitting tells it too.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class SearchView : LinearLayout
    {
        public SearchView(Context context) : this(context, null, 0)
        {
        }

        public SearchView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SearchView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
        }

        protected SearchView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        string query = "";

        public virtual string Query => query;

        /// <summary>Sets the text (telling the listener when it changes) and submits it when asked.</summary>
        public virtual void SetQuery(string query, bool submit)
        {
            query ??= "";
            if (query != this.query)
            {
                this.query = query;
                onQueryText?.OnQueryTextChange(query);
            }
            // An empty query is submitted here too; Android submits only a query with non-blank
            // text.
            if (submit)
                Submit();
        }

        /// <summary>Stand-in: what the keyboard's search key does.</summary>
        public void Submit() => onQueryText?.OnQueryTextSubmit(query);

        IOnQueryTextListener onQueryText;

        public virtual void SetOnQueryTextListener(IOnQueryTextListener listener) => onQueryText = listener;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange
        {
            add => Adapter().Change += value;
            remove => Adapter().Change -= value;
        }

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit
        {
            add => Adapter().Submit += value;
            remove => Adapter().Submit -= value;
        }

        QueryTextAdapter Adapter()
        {
            if (!(onQueryText is QueryTextAdapter adapter))
                onQueryText = adapter = new QueryTextAdapter();
            return adapter;
        }

        public override string ToString() => base.ToString() + " \"" + query + "\"";

        public partial interface IOnQueryTextListener
        {
            bool OnQueryTextChange(string newText);

            bool OnQueryTextSubmit(string query);
        }

        public partial class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; private set; }
        }

        public partial class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }

            public string Query { get; private set; }
        }

        sealed class QueryTextAdapter : Java.Lang.Object, IOnQueryTextListener
        {
            public EventHandler<QueryTextChangeEventArgs> Change;
            public EventHandler<QueryTextSubmitEventArgs> Submit;

            public bool OnQueryTextChange(string newText)
            {
                if (Change == null)
                    return false;
                var args = new QueryTextChangeEventArgs(true, newText);
                Change(this, args);
                return args.Handled;
            }

            public bool OnQueryTextSubmit(string query)
            {
                if (Submit == null)
                    return false;
                var args = new QueryTextSubmitEventArgs(true, query);
                Submit(this, args);
                return args.Handled;
            }
        }
    }
}
