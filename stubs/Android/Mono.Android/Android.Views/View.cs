// Stand-in of Mono.Android: Android.Views.View, the base of every view. It keeps its state; nothing is drawn.
// Sizes: Layout() sets them; before that a view takes its size from its LayoutParameters (fixed size, or the
// parent's size for MatchParent), so code that reads Width/Height gets plausible numbers without a layout pass.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        static int nextGeneratedId = 1;

        public View(Context context) : this(context, null, 0)
        {
        }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr)
        {
            Context = context;
            // Only an XmlAttributeSet is read, and defStyleAttr and the theme are ignored; Android
            // also takes attribute values from styles and the theme.
            ApplyAttributes(attrs);
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr)
        {
        }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; private set; }

        /// <summary>
        /// Always the system resources; Android returns the resources of the view's Context.
        /// </summary>
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        /// <summary>
        /// The counter starts at 1 and is incremented before it is returned, so the first id is 2
        /// and it never wraps; Android hands out 1 first and wraps before reaching the range of
        /// resource ids.
        /// </summary>
        public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref nextGeneratedId);

        /// <summary>The common framework attributes of a layout element (id, visibility, tag, enabled, padding...).</summary>
        void ApplyAttributes(IAttributeSet attrs)
        {
            if (!(attrs is XmlAttributeSet set))
                return;
            var res = Android.Content.Res.Resources.System;
            int id = set.GetIdAttributeResourceValue(NoId);
            if (id != NoId)
                Id = id;
            string value = set.GetFrameworkValue("visibility");
            if (value != null)
                visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            value = set.GetFrameworkValue("tag");
            if (value != null)
                Tag = new Java.Lang.String(res.ResolveString(value));
            value = set.GetFrameworkValue("enabled");
            if (value != null)
                enabled = value != "false";
            value = set.GetFrameworkValue("clickable");
            if (value != null)
                Clickable = value == "true";
            value = set.GetFrameworkValue("focusable");
            if (value != null)
                Focusable = value == "true";
            value = set.GetFrameworkValue("alpha");
            if (value != null)
                Alpha = res.ResolveFloat(value);
            value = set.GetFrameworkValue("contentDescription");
            if (value != null)
                ContentDescription = res.ResolveString(value);
            value = set.GetFrameworkValue("tooltipText");
            if (value != null)
                TooltipText = res.ResolveString(value);
            value = set.GetFrameworkValue("padding");
            if (value != null)
                paddingLeft = paddingTop = paddingRight = paddingBottom = res.ResolveDimensionPixels(value);
            paddingLeft = PaddingOf(set, "paddingLeft", "paddingStart", "paddingHorizontal", paddingLeft);
            paddingRight = PaddingOf(set, "paddingRight", "paddingEnd", "paddingHorizontal", paddingRight);
            paddingTop = PaddingOf(set, "paddingTop", null, "paddingVertical", paddingTop);
            paddingBottom = PaddingOf(set, "paddingBottom", null, "paddingVertical", paddingBottom);
            value = set.GetFrameworkValue("background");
            if (value != null)
                background = res.ResolveDrawable(value);
        }

        static int PaddingOf(XmlAttributeSet set, string name, string alias, string both, int fallback)
        {
            string value = set.GetFrameworkValue(name) ?? (alias != null ? set.GetFrameworkValue(alias) : null) ?? set.GetFrameworkValue(both);
            return value != null ? Android.Content.Res.Resources.System.ResolveDimensionPixels(value) : fallback;
        }

        // ---------------------------------------------------------------- identity and tags

        public virtual int Id { get; set; } = NoId;

        public virtual int NextFocusForwardId { get; set; } = NoId;

        public virtual Java.Lang.Object Tag { get; set; }

        readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();

        /// <summary>
        /// Any key is kept; Android throws IllegalArgumentException when the key is not an
        /// application resource id.
        /// </summary>
        public virtual void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public virtual Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var tag) ? tag : null;

        public virtual string ContentDescription { get; set; }

        public virtual string TooltipText { get; set; }

        // ---------------------------------------------------------------- tree

        public virtual IViewParent Parent { get; internal set; }

        public virtual View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>This view and every descendant, depth first (for the stand-in's own searches).</summary>
        internal virtual IEnumerable<View> SelfAndDescendants()
        {
            yield return this;
        }

        public virtual void BringToFront()
        {
            if (Parent is ViewGroup group)
                group.BringChildToFront(this);
        }

        // ---------------------------------------------------------------- window attachment

        /// <summary>True while the view is in the tree of a shown window (the activity's content or a popup).</summary>
        public bool IsAttachedToWindow { get; private set; }

        internal virtual void DispatchAttachedToWindow()
        {
            if (IsAttachedToWindow)
                return;
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            if (!IsAttachedToWindow)
                return;
            IsAttachedToWindow = false;
            OnDetachedFromWindow();
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void CallOnFinishInflate() => OnFinishInflate();

        /// <summary>No window manager here: there is no token to hand out.</summary>
        public virtual Android.OS.IBinder WindowToken => null;

        // ---------------------------------------------------------------- visibility, enabled, selection, focus

        ViewStates visibility = ViewStates.Visible;

        public virtual ViewStates Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value)
                    return;
                visibility = value;
                if (value != ViewStates.Visible && HasFocus)
                    FindFocus()?.ClearFocus();
                OnVisibilityChanged(this, value);
            }
        }

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
        }

        bool enabled = true;

        public virtual bool Enabled
        {
            get => enabled;
            set => enabled = value;
        }

        bool selected;

        public virtual bool Selected
        {
            get => selected;
            set
            {
                selected = value;
                if (this is ViewGroup group)
                    group.DispatchSetSelected(value);
            }
        }

        public virtual bool Clickable { get; set; }

        public virtual bool Focusable { get; set; }

        bool focused;

        internal bool IsFocused => focused;

        public virtual bool HasFocus => focused || (this is ViewGroup g && g.FocusedChild != null);

        public bool RequestFocus()
        {
            // Focusable is not checked, so any visible, enabled view takes focus; Android refuses
            // focus to a view that is not focusable.
            if (Visibility != ViewStates.Visible || !Enabled)
                return false;
            if (focused)
                return true;
            RootView.FindFocus()?.SetFocused(false);
            SetFocused(true);
            return true;
        }

        public virtual void ClearFocus()
        {
            if (focused)
                SetFocused(false);
        }

        internal View FindFocus()
        {
            foreach (var v in SelfAndDescendants())
                if (v.focused)
                    return v;
            return null;
        }

        void SetFocused(bool value)
        {
            focused = value;
            for (var p = Parent as ViewGroup; p != null; p = p.Parent as ViewGroup)
                p.FocusedChildChanged();
            onFocusChange?.OnFocusChange(this, value);
        }

        public virtual void RefreshDrawableState()
        {
        }

        // ---------------------------------------------------------------- geometry

        int left, top, right, bottom;
        bool laidOut;
        int measuredWidth, measuredHeight;
        float translationX, translationY;

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int Left => laidOut ? left : UnlaidOffset(true);

        public int Top => laidOut ? top : UnlaidOffset(false);

        public int Right => laidOut ? right : Left + Width;

        public int Bottom => laidOut ? bottom : Top + Height;

        /// <summary>Where a view that was never laid out sits in its parent: at the far edge for a RelativeLayout
        /// child aligned to the parent's right or bottom, else at 0.</summary>
        int UnlaidOffset(bool horizontal)
        {
            if (!(LayoutParameters is Android.Widget.RelativeLayout.LayoutParams lp) || !(Parent is View parent)
                || lp.RuleOf(horizontal ? Android.Widget.LayoutRules.AlignParentRight : Android.Widget.LayoutRules.AlignParentBottom) == 0)
                return horizontal ? left : top;
            return horizontal ? parent.Width - lp.RightMargin - Width : parent.Height - lp.BottomMargin - Height;
        }

        /// <summary>
        /// Android reports 0 for Width and Height until the view is laid out.
        /// </summary>
        public int Width => laidOut ? right - left : SizeFromParams(true);

        public int Height => laidOut ? bottom - top : SizeFromParams(false);

        int SizeFromParams(bool horizontal)
        {
            int measured = horizontal ? measuredWidth : measuredHeight;
            if (measured > 0)
                return measured;
            var lp = LayoutParameters;
            if (lp == null)
                return Parent == null ? DisplaySize(horizontal) : 0;
            int size = horizontal ? lp.Width : lp.Height;
            if (size >= 0)
                return size;
            if (size != ViewGroup.LayoutParams.MatchParent)
                return 0;
            if (!(Parent is View parent))
                return DisplaySize(horizontal);
            int margins = 0;
            if (lp is ViewGroup.MarginLayoutParams m)
                margins = horizontal ? m.LeftMargin + m.RightMargin : m.TopMargin + m.BottomMargin;
            int padding = horizontal ? parent.paddingLeft + parent.paddingRight : parent.paddingTop + parent.paddingBottom;
            return Math.Max(0, (horizontal ? parent.Width : parent.Height) - margins - padding);
        }

        static int DisplaySize(bool horizontal)
        {
            var dm = Android.Content.Res.Resources.System.DisplayMetrics;
            return horizontal ? dm.WidthPixels : dm.HeightPixels;
        }

        public int MeasuredWidth => measuredWidth;

        public int MeasuredHeight => measuredHeight;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>Takes the size the spec offers (nothing has content to measure here).</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(SpecSize(widthMeasureSpec, true), SpecSize(heightMeasureSpec, false));

        int SpecSize(int spec, bool horizontal)
        {
            // An AtMost spec is negative because its mode sets the sign bit, so it takes the size
            // from the layout params instead of the offered size, as Android's default onMeasure
            // would use; Unspecified gives 0 where Android gives the suggested minimum size.
            if (spec < 0)
                return SizeFromParams(horizontal);
            var mode = MeasureSpec.GetMode(spec);
            return mode == MeasureSpecMode.Unspecified ? 0 : MeasureSpec.GetSize(spec);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            // Only the bounds are stored; Android also calls onSizeChanged when the size changes,
            // and onLayout.
            left = l;
            top = t;
            right = r;
            bottom = b;
            laidOut = true;
        }

        /// <summary>
        /// Empty here: nothing is measured or drawn again, whereas on Android these schedule a
        /// layout pass or a redraw.
        /// </summary>
        public virtual void RequestLayout()
        {
        }

        public virtual void Invalidate()
        {
        }

        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        public virtual float X
        {
            get => Left + translationX;
            set => translationX = value - Left;
        }

        public virtual float Y
        {
            get => Top + translationY;
            set => translationY = value - Top;
        }

        public virtual float GetX() => X;

        public virtual float GetY() => Y;

        public virtual void SetX(float x) => X = x;

        public virtual void SetY(float y) => Y = y;

        public virtual float Alpha { get; set; } = 1f;

        /// <summary>Stand-in: how far the content is scrolled (scrolling containers set it).</summary>
        internal int ScrollOffsetX, ScrollOffsetY;

        /// <summary>
        /// Android starts the rectangle at the scroll position; here it always starts at 0,0, and
        /// ScrollOffsetX and ScrollOffsetY are not used.
        /// </summary>
        public virtual void GetDrawingRect(Rect outRect) => outRect.Set(0, 0, Width, Height);

        // ---------------------------------------------------------------- padding

        int paddingLeft, paddingTop, paddingRight, paddingBottom;

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            paddingLeft = left;
            paddingTop = top;
            paddingRight = right;
            paddingBottom = bottom;
        }

        /// <summary>
        /// Start always maps to left and end to right; Android swaps them when the resolved layout
        /// direction is right to left.
        /// </summary>
        public virtual void SetPaddingRelative(int start, int top, int end, int bottom) => SetPadding(start, top, end, bottom);

        public virtual LayoutDirection LayoutDirection { get; set; }

        public virtual TextAlignment TextAlignment { get; set; } = TextAlignment.Gravity;

        // ---------------------------------------------------------------- background and look

        Drawable background;

        public virtual Drawable Background
        {
            get => background;
            set => background = value;
        }

        [Obsolete]
        public virtual void SetBackgroundDrawable(Drawable background) => Background = background;

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            Background = new Android.Graphics.Drawables.ColorDrawable(color);
        }

        /// <summary>Stand-in: the last color given to SetBackgroundColor (what its ColorDrawable holds).</summary>
        public Color? BackgroundColor { get; private set; }

        /// <summary>
        /// Resolved against the system resources rather than the view's Context.
        /// </summary>
        public virtual void SetBackgroundResource(int resid) =>
            Background = resid == 0 ? null : Android.Content.Res.Resources.System.GetDrawable(resid);

        public virtual StatusBarVisibility SystemUiVisibility { get; set; }

        public event EventHandler<SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange;

        /// <summary>Stand-in: what the system does when the bars change (the host may call it).</summary>
        internal void RaiseSystemUiVisibilityChange(StatusBarVisibility visibility) =>
            SystemUiVisibilityChange?.Invoke(this, new SystemUiVisibilityChangeEventArgs(visibility));

        public virtual void PlaySoundEffect(SoundEffects soundConstant)
        {
        }

        // ---------------------------------------------------------------- main thread

        public virtual bool Post(Action action) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);

        /// <summary>
        /// Posted to the main looper at once, even while the view is detached; Android holds such
        /// actions until the view is attached.
        /// </summary>
        public virtual bool PostDelayed(Action action, long delayMillis) =>
            new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(action, delayMillis);

        public virtual bool RemoveCallbacks(Action action)
        {
            new Android.OS.Handler(Android.OS.Looper.MainLooper).RemoveCallbacks(action);
            return true;
        }

        /// <summary>
        /// Each read makes a new main-thread handler; Android returns the handler of the attached
        /// window, or null while detached.
        /// </summary>
        public virtual Android.OS.Handler Handler => new Android.OS.Handler(Android.OS.Looper.MainLooper);

        // ---------------------------------------------------------------- animation

        public virtual Android.Views.Animations.Animation Animation { get; set; }

        public virtual void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation.Start();
        }

        // ---------------------------------------------------------------- click and long click

        IOnClickListener onClick;
        IOnLongClickListener onLongClick;
        IOnTouchListener onTouch;
        IOnKeyListener onKey;
        IOnFocusChangeListener onFocusChange;
        IOnDragListener onDrag;
        IOnHoverListener onHover;

        public virtual void SetOnClickListener(IOnClickListener l)
        {
            if (l != null)
                Clickable = true;
            onClick = l;
        }

        public virtual bool HasOnClickListeners => onClick != null;

        public event EventHandler Click
        {
            add
            {
                if (!(onClick is ClickAdapter adapter))
                    SetOnClickListener(adapter = new ClickAdapter());
                adapter.Handler += value;
            }
            remove
            {
                if (onClick is ClickAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        public virtual bool PerformClick()
        {
            if (onClick == null)
                return false;
            PlaySoundEffect(SoundEffects.Click);
            onClick.OnClick(this);
            return true;
        }

        public virtual bool CallOnClick()
        {
            if (onClick == null)
                return false;
            onClick.OnClick(this);
            return true;
        }

        public virtual void SetOnLongClickListener(IOnLongClickListener l) => onLongClick = l;

        public event EventHandler<LongClickEventArgs> LongClick
        {
            add
            {
                if (!(onLongClick is LongClickAdapter adapter))
                    SetOnLongClickListener(adapter = new LongClickAdapter());
                adapter.Handler += value;
            }
            remove
            {
                if (onLongClick is LongClickAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        public virtual bool PerformLongClick() => onLongClick != null && onLongClick.OnLongClick(this);

        // ---------------------------------------------------------------- touch and hover

        public virtual void SetOnTouchListener(IOnTouchListener l) => onTouch = l;

        public event EventHandler<TouchEventArgs> Touch
        {
            add
            {
                if (!(onTouch is TouchAdapter adapter))
                    SetOnTouchListener(adapter = new TouchAdapter());
                adapter.Handler += value;
            }
            remove
            {
                if (onTouch is TouchAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        bool pressedForClick, longPressed;
        long pressCount;

        public virtual bool DispatchTouchEvent(MotionEvent e) => DispatchTouchEventToSelf(e);

        /// <summary>The view's own handling of a touch: its touch listener, then OnTouchEvent (no children).</summary>
        internal bool DispatchTouchEventToSelf(MotionEvent e)
        {
            if (Enabled && onTouch != null && onTouch.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        /// <summary>Default touch handling: a down then an up on a clickable view clicks it (a long press long-clicks).</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable || onClick != null || onLongClick != null;
            if (!Enabled || !clickable)
                return clickable;
            // Move is not handled, so a finger that slides off the view still clicks on Up;
            // Android cancels the press once the finger leaves the view.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    pressedForClick = true;
                    longPressed = false;
                    long press = ++pressCount;
                    // A finger still down after the long-press time makes a long press then, as on a device.
                    Android.Stub.MainThread.Post(() =>
                    {
                        if (pressedForClick && press == pressCount && !longPressed && PerformLongClick())
                            longPressed = true;
                    }, LongPressTimeout);
                    break;
                case MotionEventActions.Up:
                    if (pressedForClick)
                    {
                        pressedForClick = false;
                        if (longPressed || (e.EventTime - e.DownTime >= LongPressTimeout && PerformLongClick()))
                            break;
                        PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    pressedForClick = false;
                    break;
            }
            return true;
        }

        /// <summary>Milliseconds a press lasts before it is a long press.</summary>
        internal const long LongPressTimeout = 500;

        public event EventHandler<HoverEventArgs> Hover
        {
            add
            {
                if (!(onHover is HoverAdapter adapter))
                    onHover = adapter = new HoverAdapter();
                adapter.Handler += value;
            }
            remove
            {
                if (onHover is HoverAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        /// <summary>
        /// Only the listener behind the Hover event is asked, even on a disabled view; Android
        /// skips the listener of a disabled view and falls back to onHoverEvent when no listener
        /// handles the event.
        /// </summary>
        public virtual bool DispatchHoverEvent(MotionEvent e) => onHover != null && onHover.OnHover(this, e);

        // ---------------------------------------------------------------- keys

        public virtual void SetOnKeyListener(IOnKeyListener l) => onKey = l;

        public event EventHandler<KeyEventArgs> KeyPress
        {
            add
            {
                if (!(onKey is KeyAdapter adapter))
                    SetOnKeyListener(adapter = new KeyAdapter());
                adapter.Handler += value;
            }
            remove
            {
                if (onKey is KeyAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (Enabled && onKey != null && onKey.OnKey(this, e.KeyCode, e))
                return true;
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : e.Action == KeyEventActions.Up && OnKeyUp(e.KeyCode, e);
        }

        /// <summary>
        /// Android decides by Clickable instead of a click listener, and consumes a confirm key on
        /// a disabled view.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => IsConfirmKey(keyCode) && Enabled && onClick != null;

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (IsConfirmKey(keyCode) && Enabled && onClick != null)
                return PerformClick();
            return false;
        }

        /// <summary>
        /// Android's confirm keys also include Space.
        /// </summary>
        static bool IsConfirmKey(Keycode keyCode) => keyCode == Keycode.Enter || keyCode == Keycode.DpadCenter || keyCode == Keycode.NumpadEnter;

        // ---------------------------------------------------------------- focus change

        public virtual void SetOnFocusChangeListener(IOnFocusChangeListener l) => onFocusChange = l;

        public event EventHandler<FocusChangeEventArgs> FocusChange
        {
            add
            {
                if (!(onFocusChange is FocusChangeAdapter adapter))
                    SetOnFocusChangeListener(adapter = new FocusChangeAdapter());
                adapter.Handler += value;
            }
            remove
            {
                if (onFocusChange is FocusChangeAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        // ---------------------------------------------------------------- drag and drop

        public virtual void SetOnDragListener(IOnDragListener l) => onDrag = l;

        public event EventHandler<DragEventArgs> Drag
        {
            add
            {
                if (!(onDrag is DragAdapter adapter))
                    SetOnDragListener(adapter = new DragAdapter());
                adapter.Handler += value;
            }
            remove
            {
                if (onDrag is DragAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        public virtual bool DispatchDragEvent(DragEvent e)
        {
            if (Enabled && onDrag != null && onDrag.OnDrag(this, e))
                return true;
            return OnDragEvent(e);
        }

        public virtual bool OnDragEvent(DragEvent e) => false;

        /// <summary>Starts a drag: every view of this window gets DragAction.Started; DragEvent.Current keeps the drag
        /// until the host drops it on a view (DragEvent.DropOn) or cancels it.</summary>
        public bool StartDragAndDrop(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            // The shadow builder and flags are ignored.
            DragEvent.Begin(this, data, myLocalState);
            return true;
        }

        public override string ToString()
        {
            // Android's text also holds a hash code, state flags and the bounds.
            string name = Id != NoId ? Android.Stub.ResourceTable.NameOf(Id) : null;
            return GetType().FullName + (name != null ? "{#" + name + "}" : "");
        }

        // ---------------------------------------------------------------- listener adapters behind the C# events

        sealed class ClickAdapter : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handler;

            public void OnClick(View v) => Handler?.Invoke(v, EventArgs.Empty);
        }

        sealed class LongClickAdapter : Java.Lang.Object, IOnLongClickListener
        {
            public EventHandler<LongClickEventArgs> Handler;

            public bool OnLongClick(View v)
            {
                if (Handler == null)
                    return false;
                var args = new LongClickEventArgs(true);
                Handler(v, args);
                return args.Handled;
            }
        }

        sealed class TouchAdapter : Java.Lang.Object, IOnTouchListener
        {
            public EventHandler<TouchEventArgs> Handler;

            public bool OnTouch(View v, MotionEvent e)
            {
                if (Handler == null)
                    return false;
                var args = new TouchEventArgs(true, e);
                Handler(v, args);
                return args.Handled;
            }
        }

        sealed class HoverAdapter : Java.Lang.Object, IOnHoverListener
        {
            public EventHandler<HoverEventArgs> Handler;

            public bool OnHover(View v, MotionEvent e)
            {
                if (Handler == null)
                    return false;
                var args = new HoverEventArgs(true, e);
                Handler(v, args);
                return args.Handled;
            }
        }

        sealed class KeyAdapter : Java.Lang.Object, IOnKeyListener
        {
            public EventHandler<KeyEventArgs> Handler;

            public bool OnKey(View v, Keycode keyCode, KeyEvent e)
            {
                if (Handler == null)
                    return false;
                var args = new KeyEventArgs(true, keyCode, e);
                Handler(v, args);
                return args.Handled;
            }
        }

        sealed class FocusChangeAdapter : Java.Lang.Object, IOnFocusChangeListener
        {
            public EventHandler<FocusChangeEventArgs> Handler;

            public void OnFocusChange(View v, bool hasFocus) => Handler?.Invoke(v, new FocusChangeEventArgs(hasFocus));
        }

        sealed class DragAdapter : Java.Lang.Object, IOnDragListener
        {
            public EventHandler<DragEventArgs> Handler;

            public bool OnDrag(View v, DragEvent e)
            {
                if (Handler == null)
                    return false;
                var args = new DragEventArgs(true, e);
                Handler(v, args);
                return args.Handled;
            }
        }
    }
}
