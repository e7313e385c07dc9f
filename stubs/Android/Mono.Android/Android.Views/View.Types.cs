// Stand-in of Mono.Android: the nested types of Android.Views.View (listener interfaces, event args, MeasureSpec,
// DragShadowBuilder).
using System;

namespace Android.Views
{
    public partial class View
    {
        public partial interface IOnClickListener
        {
            void OnClick(View v);
        }

        public partial interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public partial interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public partial interface IOnKeyListener
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }

        public partial interface IOnFocusChangeListener
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public partial interface IOnDragListener
        {
            bool OnDrag(View v, DragEvent e);
        }

        public partial interface IOnHoverListener
        {
            bool OnHover(View v, MotionEvent e);
        }

        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; private set; }
        }

        public partial class HoverEventArgs : EventArgs
        {
            public HoverEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; private set; }
        }

        public partial class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }

            public Keycode KeyCode { get; private set; }

            public KeyEvent Event { get; private set; }
        }

        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; private set; }
        }

        public partial class DragEventArgs : EventArgs
        {
            public DragEventArgs(bool handled, DragEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public DragEvent Event { get; private set; }
        }

        public partial class SystemUiVisibilityChangeEventArgs : EventArgs
        {
            public SystemUiVisibilityChangeEventArgs(StatusBarVisibility visibility)
            {
                Visibility = visibility;
            }

            public StatusBarVisibility Visibility { get; private set; }
        }

        /// <summary>Packs a size and a mode into one int, as the measuring code expects.</summary>
        public static partial class MeasureSpec
        {
            /// <summary>
            /// Only reading is here; Android's MeasureSpec also has MakeMeasureSpec to build a spec
            /// from a size and a mode.
            /// </summary>
            const int ModeShift = 30;
            const int ModeMask = 0x3 << ModeShift;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }

        /// <summary>The picture shown under the finger during a drag; nothing is drawn, the sizes are kept.</summary>
        public partial class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder()
            {
            }

            public DragShadowBuilder(View view)
            {
                View = view;
            }

            /// <summary>
            /// Only the view is kept; Android's builder also has OnProvideShadowMetrics and
            /// OnDrawShadow, which size and draw the shadow.
            /// </summary>
            public View View { get; private set; }
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }
}
