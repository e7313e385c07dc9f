// Stand-in of Mono.Android: Android.Widget.PopupWindow, a floating window with a content view. Showing it attaches
// the content and lists it among the open windows (Android.Stub.ViewTree.Windows) so the host sees and taps it;
// Dismiss removes it and raises DismissEvent.
using System;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public partial class PopupWindow : Java.Lang.Object
    {
        public PopupWindow()
        {
        }

        public PopupWindow(View contentView)
        {
            ContentView = contentView;
        }

        public PopupWindow(View contentView, int width, int height) : this(contentView)
        {
            Width = width;
            Height = height;
        }

        public virtual View ContentView { get; set; }

        public virtual int Width { get; set; }

        public virtual int Height { get; set; }

        public virtual bool Focusable { get; set; }

        public virtual bool Touchable { get; set; } = true;

        public virtual bool OutsideTouchable { get; set; }

        public virtual int AnimationStyle { get; set; }

        public virtual Drawable Background { get; private set; }

        public virtual void SetBackgroundDrawable(Drawable background) => Background = background;

        public virtual bool IsShowing { get; private set; }

        /// <summary>Stand-in: the view it was shown at.</summary>
        public View Anchor { get; private set; }

        public virtual void ShowAsDropDown(View anchor) => ShowAsDropDown(anchor, 0, 0);

        /// <summary>
        /// xoff and yoff are ignored and the content is laid out at the origin, not below the
        /// anchor as Android places it.
        /// </summary>
        public virtual void ShowAsDropDown(View anchor, int xoff, int yoff)
        {
            if (anchor == null)
                throw new ArgumentNullException(nameof(anchor));
            Anchor = anchor;
            Show();
        }

        void Show()
        {
            if (IsShowing || ContentView == null)
                return;
            if (ContentView.LayoutParameters == null)
                ContentView.LayoutParameters = new ViewGroup.LayoutParams(Width, Height);
            // Width and Height go to Layout as they are, so negative MatchParent or WrapContent
            // values are not measured as Android would.
            ContentView.Layout(0, 0, Width, Height);
            IsShowing = true;
            Android.Stub.ViewTree.AddWindow(ContentView, this);
            Android.Stub.Device.Send("dialog", "popup window: " + Android.Stub.ViewTree.Summary(ContentView));
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Android.Stub.ViewTree.RemoveWindow(ContentView);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DismissEvent;
    }
}
