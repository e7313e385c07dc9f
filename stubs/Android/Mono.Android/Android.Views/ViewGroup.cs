// Stand-in of Mono.Android: Android.Views.ViewGroup, a view that holds children. Children, their layout
// params and attachment to the window are kept; touches go to the child under the point.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public abstract partial class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // ---------------------------------------------------------------- children

        public virtual int ChildCount => children.Count;

        public virtual View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            var lp = child.LayoutParameters;
            if (lp == null)
                lp = GenerateDefaultLayoutParams() ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            AddView(child, index, lp);
        }

        public virtual void AddView(View child, int width, int height)
        {
            var lp = GenerateDefaultLayoutParams() ?? new LayoutParams(width, height);
            lp.Width = width;
            lp.Height = height;
            AddView(child, -1, lp);
        }

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            AddViewInner(child, index, @params);
            RequestLayout();
        }

        void AddViewInner(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (@params != null && !CheckLayoutParams(@params))
                @params = GenerateLayoutParams(@params);
            child.LayoutParameters = @params;
            if (index < 0 || index > children.Count)
                index = children.Count;
            children.Insert(index, child);
            child.Parent = this;
            if (IsAttachedToWindow)
                child.DispatchAttachedToWindow();
        }

        public virtual void RemoveView(View view)
        {
            int index = children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            if (index < 0 || index >= children.Count)
                return;
            View child = children[index];
            if (child.IsFocused || child.HasFocus)
                child.FindFocus()?.ClearFocus();
            children.RemoveAt(index);
            if (child.IsAttachedToWindow)
                child.DispatchDetachedFromWindow();
            child.Parent = null;
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            for (int i = children.Count - 1; i >= 0; i--)
                RemoveViewAt(i);
        }

        public virtual void BringChildToFront(View child)
        {
            int index = children.IndexOf(child);
            if (index < 0 || index == children.Count - 1)
                return;
            children.RemoveAt(index);
            children.Add(child);
            RequestLayout();
        }

        // ---------------------------------------------------------------- searching

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override IEnumerable<View> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in children.ToArray())
                foreach (var v in child.SelfAndDescendants())
                    yield return v;
        }

        // ---------------------------------------------------------------- attachment, selection, focus

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in children.ToArray())
                child.DispatchAttachedToWindow();
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in children.ToArray())
                child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        internal void DispatchSetSelected(bool selected)
        {
            foreach (var child in children.ToArray())
                child.Selected = selected;
        }

        internal View FocusedChild { get; private set; }

        internal void FocusedChildChanged()
        {
            FocusedChild = null;
            foreach (var child in children)
                if (child.HasFocus)
                    FocusedChild = child;
        }

        // ---------------------------------------------------------------- layout params

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;

        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;

        // ---------------------------------------------------------------- touch and keys

        View touchTarget;

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>Gives the event to the child under the point (last drawn first), unless this group intercepts it.</summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var action = ev.ActionMasked;
            if (action == MotionEventActions.Down)
                touchTarget = null;
            bool intercepted = (action == MotionEventActions.Down || touchTarget != null) && OnInterceptTouchEvent(ev);
            if (intercepted)
            {
                if (touchTarget != null)
                {
                    var cancel = MotionEvent.Obtain(ev);
                    cancel.Action = MotionEventActions.Cancel;
                    DispatchToChild(touchTarget, cancel);
                    touchTarget = null;
                }
                return base.DispatchTouchEvent(ev);
            }
            if (action == MotionEventActions.Down)
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    View child = children[i];
                    if (child.Visibility != ViewStates.Visible || !IsPointInChild(child, ev.GetX(), ev.GetY()))
                        continue;
                    if (DispatchToChild(child, ev))
                    {
                        touchTarget = child;
                        return true;
                    }
                }
                return base.DispatchTouchEvent(ev);
            }
            if (touchTarget != null)
            {
                bool handled = DispatchToChild(touchTarget, ev);
                if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                    touchTarget = null;
                return handled;
            }
            return base.DispatchTouchEvent(ev);
        }

        bool IsPointInChild(View child, float x, float y)
        {
            float localX = x + ScrollOffsetX - child.X;
            float localY = y + ScrollOffsetY - child.Y;
            return localX >= 0 && localY >= 0 && localX < child.Width && localY < child.Height;
        }

        bool DispatchToChild(View child, MotionEvent ev)
        {
            var local = MotionEvent.Obtain(ev);
            local.OffsetLocation(ScrollOffsetX - child.X, ScrollOffsetY - child.Y);
            return child.DispatchTouchEvent(local);
        }

        /// <summary>
        /// In this stub the focused child gets the key first and this group always gets it next,
        /// unlike Android, which gives the key to the group itself when the group has focus and
        /// otherwise only to the focused child.
        /// </summary>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            var focused = FocusedChild;
            if (focused != null && focused.DispatchKeyEvent(e))
                return true;
            return base.DispatchKeyEvent(e);
        }

        public override bool DispatchDragEvent(DragEvent e)
        {
            bool handled = false;
            // In this stub only the start and end of a drag reach the children, unlike Android,
            // which also routes location and drop events to the child under the drag point.
            if (e.Action == DragAction.Started || e.Action == DragAction.Ended)
            {
                foreach (var child in children.ToArray())
                    if (child.Visibility == ViewStates.Visible)
                        handled |= child.DispatchDragEvent(e);
            }
            return base.DispatchDragEvent(e) | handled;
        }

        // ---------------------------------------------------------------- nested types

        /// <summary>The size a parent gives a child: a number of pixels, MatchParent or WrapContent.</summary>
        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source)
            {
                // A null source leaves both sizes at 0 in this stub, unlike Android, which throws
                // on a null source.
                if (source == null)
                    return;
                Width = source.Width;
                Height = source.Height;
            }

            public LayoutParams(Context c, IAttributeSet attrs)
            {
                var set = attrs as XmlAttributeSet;
                // A missing layout_width or layout_height gives WrapContent in this stub, unlike
                // Android, which throws when either attribute is missing.
                Width = set?.GetLayoutSize("layout_width") ?? WrapContent;
                Height = set?.GetLayoutSize("layout_height") ?? WrapContent;
            }

            protected LayoutParams(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public virtual int Width { get; set; }

            public virtual int Height { get; set; }

            public override string ToString() => GetType().Name + "(" + SizeToString(Width) + ", " + SizeToString(Height) + ")";

            static string SizeToString(int size) => size == MatchParent ? "match-parent" : size == WrapContent ? "wrap-content" : size.ToString();
        }

        /// <summary>LayoutParams with margins.</summary>
        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                    CopyMargins(m);
            }

            public MarginLayoutParams(MarginLayoutParams source) : base(source)
            {
                if (source != null)
                    CopyMargins(source);
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (!(attrs is XmlAttributeSet set))
                    return;
                var res = Android.Content.Res.Resources.System;
                string all = set.GetFrameworkValue("layout_margin");
                if (all != null)
                    LeftMargin = TopMargin = RightMargin = BottomMargin = res.ResolveDimensionPixels(all);
                string h = set.GetFrameworkValue("layout_marginHorizontal");
                if (h != null)
                    LeftMargin = RightMargin = res.ResolveDimensionPixels(h);
                string v = set.GetFrameworkValue("layout_marginVertical");
                if (v != null)
                    TopMargin = BottomMargin = res.ResolveDimensionPixels(v);
                // In this stub a side-specific margin overrides layout_margin,
                // layout_marginHorizontal and layout_marginVertical, and left wins over start,
                // unlike Android, where a set layout_margin overrides every other margin and start
                // and end override left and right.
                LeftMargin = Margin(set, "layout_marginLeft", "layout_marginStart", LeftMargin);
                RightMargin = Margin(set, "layout_marginRight", "layout_marginEnd", RightMargin);
                TopMargin = Margin(set, "layout_marginTop", null, TopMargin);
                BottomMargin = Margin(set, "layout_marginBottom", null, BottomMargin);
            }

            protected MarginLayoutParams(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            static int Margin(XmlAttributeSet set, string name, string alias, int fallback)
            {
                string value = set.GetFrameworkValue(name) ?? (alias != null ? set.GetFrameworkValue(alias) : null);
                return value != null ? Android.Content.Res.Resources.System.ResolveDimensionPixels(value) : fallback;
            }

            void CopyMargins(MarginLayoutParams m)
            {
                LeftMargin = m.LeftMargin;
                TopMargin = m.TopMargin;
                RightMargin = m.RightMargin;
                BottomMargin = m.BottomMargin;
            }

            public virtual int LeftMargin { get; set; }

            public virtual int TopMargin { get; set; }

            public virtual int RightMargin { get; set; }

            public virtual int BottomMargin { get; set; }

            /// <summary>
            /// In this stub start is always left and end always right, unlike Android, which keeps
            /// start and end apart and maps them to sides by layout direction.
            /// </summary>
            public virtual int MarginStart
            {
                get => LeftMargin;
                set => LeftMargin = value;
            }

            public virtual int MarginEnd
            {
                get => RightMargin;
                set => RightMargin = value;
            }

            public virtual void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
