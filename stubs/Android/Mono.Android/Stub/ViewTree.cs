// Part of the Android stand-in, not of Android: the host's view of the screen. It keeps the open windows (the
// activity's decor view, dialogs and popups, bottom to top), prints a view tree, finds views by id name, text or
// content description, and acts on them as a finger or keyboard would (tap, long tap, typing, keys, menu choice).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Stub
{
    public static class ViewTree
    {
        static readonly object gate = new object();
        static readonly List<(View Root, object Owner)> windows = new List<(View, object)>();

        // ---------------------------------------------------------------- windows

        /// <summary>The roots of the open windows, bottom to top.</summary>
        public static IReadOnlyList<View> Windows
        {
            get { lock (gate) return windows.Select(w => w.Root).ToArray(); }
        }

        /// <summary>The top window's root, or null.</summary>
        public static View TopWindow
        {
            get { lock (gate) return windows.Count == 0 ? null : windows[windows.Count - 1].Root; }
        }

        /// <summary>Opens a window (an activity's Window.DecorView, a dialog's, a popup's content): its views are
        /// attached (OnAttachedToWindow) and it goes on top. The owner is what opened it (Activity, Dialog, PopupWindow).</summary>
        public static void AddWindow(View root, object owner = null)
        {
            lock (gate)
            {
                windows.RemoveAll(w => w.Root == root);
                windows.Add((root, owner));
            }
            root.DispatchAttachedToWindow();
        }

        /// <summary>Closes a window: its views are detached.</summary>
        public static void RemoveWindow(View root)
        {
            int removed;
            lock (gate)
                removed = windows.RemoveAll(w => w.Root == root);
            if (removed > 0)
                root.DispatchDetachedFromWindow();
        }

        /// <summary>What opened the window of this root (null when unknown).</summary>
        public static object OwnerOf(View root)
        {
            lock (gate)
                return windows.FirstOrDefault(w => w.Root == root).Owner;
        }

        /// <summary>Closes the top window if it is a popup (what BACK or a touch outside does); true if one was closed.</summary>
        public static bool DismissTopPopup()
        {
            object owner;
            lock (gate)
                owner = windows.Count == 0 ? null : windows[windows.Count - 1].Owner;
            if (owner is PopupWindow popup)
            {
                popup.Dismiss();
                return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- system services of views

        /// <summary>The service of Context.GetSystemService that this part of the stand-in provides (layout inflater,
        /// input method manager, window manager), or null for any other name.</summary>
        public static object SystemService(Context context, string name)
        {
            switch (name)
            {
                case "layout_inflater":
                    return LayoutInflater.From(context);
                case "input_method":
                    return Android.Views.InputMethods.InputMethodManager.Instance;
                case "window":
                    return WindowManager.Instance;
                default:
                    return null;
            }
        }

        // ---------------------------------------------------------------- printing

        /// <summary>One line per visible view, indented two spaces per depth: type, #idName, "text", [selection a-b], [playing], [checked],
        /// [disabled], [selected].</summary>
        public static string Dump(View root)
        {
            var sb = new StringBuilder();
            DumpInto(sb, root, 0);
            return sb.ToString();
        }

        /// <summary>Every open window, bottom to top, each under a "window: ..." line.</summary>
        public static string DumpAll()
        {
            var sb = new StringBuilder();
            (View Root, object Owner)[] all;
            lock (gate)
                all = windows.ToArray();
            foreach (var (root, owner) in all)
            {
                sb.Append("window: ").Append(owner?.GetType().Name ?? root.GetType().Name).Append('\n');
                DumpInto(sb, root, 1);
            }
            return sb.ToString();
        }

        static void DumpInto(StringBuilder sb, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            sb.Append(' ', depth * 2).Append(Describe(view)).Append('\n');
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    DumpInto(sb, group.GetChildAt(i), depth + 1);
        }

        /// <summary>The dump line of one view (without indentation).</summary>
        public static string Describe(View view)
        {
            var sb = new StringBuilder(view.GetType().Name);
            string idName = view.Id != View.NoId ? ResourceTable.NameOf(view.Id) : null;
            if (idName != null)
                sb.Append(" #").Append(idName);
            string text = TextOf(view);
            if (text != null)
                sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            if (view is EditText edit && edit.SelectionEnd > edit.SelectionStart)
                sb.Append(" [selection ").Append(edit.SelectionStart).Append('-').Append(edit.SelectionEnd).Append(']');
            if (view is VideoView video && video.IsPlaying)
                sb.Append(" [playing]");
            if (view is CompoundButton button && button.Checked)
                sb.Append(" [checked]");
            if (view is ProgressBar bar)
                sb.Append(" [").Append(bar.Progress).Append('/').Append(bar.Max).Append(']');
            if (!view.Enabled)
                sb.Append(" [disabled]");
            if (view.Selected)
                sb.Append(" [selected]");
            return sb.ToString();
        }

        static string TextOf(View view)
        {
            if (view is TextView textView)
                return textView.Text;
            if (view is SearchView search)
                return search.Query;
            return null;
        }

        /// <summary>The visible texts of a tree, " | " between them (for one-line reports of popups and dialogs).</summary>
        public static string Summary(View root)
        {
            var texts = Visible(root).Select(TextOf).Where(t => !string.IsNullOrWhiteSpace(t)).Take(12);
            return string.Join(" | ", texts);
        }

        // ---------------------------------------------------------------- finding

        static IEnumerable<View> Visible(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var v in Visible(group.GetChildAt(i)))
                        yield return v;
        }

        /// <summary>The nth (from 1) visible view of the tree whose id name is <paramref name="idNameOrText"/>; else
        /// whose text is exactly it; else whose content description (or tooltip) is it. Null when none.</summary>
        public static View Find(View root, string idNameOrText, int nth = 1)
        {
            if (root == null || idNameOrText == null)
                return null;
            var views = Visible(root).ToList();
            var byId = views.Where(v => v.Id != View.NoId && ResourceTable.NameOf(v.Id) == idNameOrText).ToList();
            if (byId.Count > 0)
                return byId.ElementAtOrDefault(nth - 1);
            var byText = views.Where(v => TextOf(v) == idNameOrText).ToList();
            if (byText.Count > 0)
                return byText.ElementAtOrDefault(nth - 1);
            return views.Where(v => v.ContentDescription == idNameOrText || v.TooltipText == idNameOrText).ElementAtOrDefault(nth - 1);
        }

        /// <summary>Find over the open windows, top window first.</summary>
        public static View Find(string idNameOrText, int nth = 1)
        {
            foreach (var root in Windows.Reverse())
            {
                var found = Find(root, idNameOrText, nth);
                if (found != null)
                    return found;
            }
            return null;
        }

        // ---------------------------------------------------------------- acting

        /// <summary>A finger tap on the view: down and up go to the view, or to the nearest ancestor that takes the
        /// touch (touch listener or clickable); a list item that nothing takes clicks its list's item. True if a view
        /// took it.</summary>
        public static bool Tap(View view) => PressDown(view, 50)(null);

        static View hovered;

        /// <summary>The mouse pointer moves onto the view: the view it leaves gets the hover exit, and the enter goes
        /// to the view, or to the nearest ancestor that takes it (hover listener).</summary>
        public static void Hover(View view)
        {
            long now = Environment.TickCount64;
            if (hovered != null)
                hovered.DispatchHoverEvent(EventAt(hovered, now, now, MotionEventActions.HoverExit));
            hovered = null;
            for (View v = view; v != null && hovered == null; v = v.Parent as View)
                if (v.DispatchHoverEvent(EventAt(v, now, now, MotionEventActions.HoverEnter)))
                    hovered = v;
        }

        /// <summary>A long press on the view (the up comes after the long-press time).</summary>
        public static bool LongTap(View view) => PressDown(view, LongPressDuration)(null);

        /// <summary>How long a long press holds the finger down (ms).</summary>
        public const int LongPressDuration = (int)View.LongPressTimeout + 100;

        /// <summary>Puts a finger down on the view (see Tap) and returns what lifts it (over a target view when one
        /// is given, see Lift), as if after duration ms; the host lets real time pass on the main thread in between,
        /// so the app's own long-press timers run.</summary>
        public static Func<View, bool> PressDown(View view, long duration)
        {
            long down = Environment.TickCount64;
            // The chain from the window's root down to the view; an ancestor that intercepts the down takes the touch.
            var chain = new List<View>();
            for (View v = view; v != null; v = v.Parent as View)
                chain.Insert(0, v);
            View start = view;
            foreach (var v in chain)
            {
                if (v != view && v is ViewGroup group && group.OnInterceptTouchEvent(EventAt(v, down, down, MotionEventActions.Down)))
                {
                    start = v;
                    break;
                }
            }
            for (View v = start; v != null; v = v.Parent as View)
            {
                if (v.DispatchTouchEventToSelf(EventAt(v, down, down, MotionEventActions.Down)))
                {
                    View taker = v;
                    return target => Lift(taker, view, down, duration, target);
                }
                if (v.Parent is AdapterView list && list.GetPositionForView(v) is int position && position != AdapterView.InvalidPosition)
                {
                    if (duration > View.LongPressTimeout)
                        return target => false;
                    return target => list.PerformItemClick(v, position, list.GetItemIdAtPosition(position));
                }
            }
            return target => false;
        }

        /// <summary>Lifts the finger that went down on the view and that the taker took. With a target, the finger
        /// first moves there (from where it is, in a few moves, to the target's middle) and lifts over it. A drag that the press started
        /// takes the rest of the touch: the taker gets a cancel, and the drag is dropped under the finger.</summary>
        public static bool Lift(View taker, View view, long down, long duration, View target)
        {
            if (DragEvent.Current != null)
            {
                taker.DispatchTouchEventToSelf(EventAt(taker, down, down + duration, MotionEventActions.Cancel));
                DragEvent.DropOn(target ?? view);
                return true;
            }
            var end = EventAt(target ?? taker, down, down + duration, MotionEventActions.Up);
            if (target != null)
            {
                var start = EventAt(taker, down, down + duration, MotionEventActions.Move);
                for (int i = 0; i <= 5; i++)
                {
                    float rx = start.RawX + (end.RawX - start.RawX) * i / 5, ry = start.RawY + (end.RawY - start.RawY) * i / 5;
                    taker.DispatchTouchEventToSelf(MotionEvent.ObtainAt(down, down + duration + i * 20, MotionEventActions.Move, rx - start.RawX + start.GetX(), ry - start.RawY + start.GetY(), rx, ry));
                }
                end = MotionEvent.ObtainAt(down, down + duration + 120, MotionEventActions.Up, end.RawX - start.RawX + start.GetX(), end.RawY - start.RawY + start.GetY(), end.RawX, end.RawY);
            }
            taker.DispatchTouchEventToSelf(end);
            return true;
        }

        /// <summary>A touch event at the middle of the view, with its screen position.</summary>
        static MotionEvent EventAt(View v, long downTime, long eventTime, MotionEventActions action)
        {
            var location = new int[2];
            ScreenLocation(v, location);
            float x = v.Width / 2f, y = v.Height / 2f;
            return MotionEvent.ObtainAt(downTime, eventTime, action, x, y, location[0] + x, location[1] + y);
        }

        static void ScreenLocation(View view, int[] location)
        {
            float x = 0, y = 0;
            for (View v = view; v != null; v = v.Parent as View)
            {
                x += v.X;
                y += v.Y;
            }
            location[0] = (int)x;
            location[1] = (int)y;
        }

        /// <summary>A drag and drop as a finger does it: a long press on the source (the app starts the drag there),
        /// then the drop on the target. False when the long press started no drag.</summary>
        public static bool Drag(View source, View target)
        {
            LongTap(source);
            if (DragEvent.Current == null)
                return false;
            DragEvent.DropOn(target);
            return true;
        }

        /// <summary>A swipe across the view by (dx, dy) pixels from its middle height, at startX of its width (0.5 = the middle): down, a few moves, up.</summary>
        public static void Swipe(View view, float dx, float dy, int steps = 5, float startX = 0.5f)
        {
            long down = Environment.TickCount64;
            var location = new int[2];
            ScreenLocation(view, location);
            float x = view.Width * startX, y = view.Height / 2f;
            view.DispatchTouchEvent(MotionEvent.ObtainAt(down, down, MotionEventActions.Down, x, y, location[0] + x, location[1] + y));
            for (int i = 1; i <= steps; i++)
            {
                float mx = x + dx * i / steps, my = y + dy * i / steps;
                view.DispatchTouchEvent(MotionEvent.ObtainAt(down, down + 20 * i, MotionEventActions.Move, mx, my, location[0] + mx, location[1] + my));
            }
            view.DispatchTouchEvent(MotionEvent.ObtainAt(down, down + 20 * (steps + 1), MotionEventActions.Up, x + dx, y + dy, location[0] + x + dx, location[1] + y + dy));
        }

        /// <summary>A finger drag across this view by (dx, dy) pixels: the down goes to the view, or to the nearest
        /// ancestor that takes the touch (as a tap's does); that view gets the moves and the up. When the app
        /// removes the taker during the drag, the group that held it gets the rest, as on Android.</summary>
        public static void DragAcross(View view, float dx, float dy, int steps = 5)
        {
            long down = Environment.TickCount64;
            View taker = null;
            for (View v = view; v != null && taker == null; v = v.Parent as View)
                if (v.DispatchTouchEventToSelf(EventAt(v, down, down, MotionEventActions.Down)))
                    taker = v;
            if (taker == null)
                return;
            var location = new int[2];
            ScreenLocation(taker, location);
            var holder = taker.Parent as View;
            View Receiver() => taker.Parent == null && holder != null ? holder : taker;
            float x = taker.Width / 2f, y = taker.Height / 2f;
            for (int i = 1; i <= steps; i++)
            {
                float mx = x + dx * i / steps, my = y + dy * i / steps;
                Receiver().DispatchTouchEventToSelf(MotionEvent.ObtainAt(down, down + 20 * i, MotionEventActions.Move, mx, my, location[0] + mx, location[1] + my));
            }
            Receiver().DispatchTouchEventToSelf(MotionEvent.ObtainAt(down, down + 20 * (steps + 1), MotionEventActions.Up, x + dx, y + dy, location[0] + x + dx, location[1] + y + dy));
        }

        /// <summary>Two fingers on the view, moved apart (factor above 1) or together: the view and the visible views in
        /// it are drawn first, as shown views are, then it gets a down, the second finger's down, a few moves, the second
        /// finger's up and the up.</summary>
        public static void Pinch(View view, float factor, int steps = 5)
        {
            foreach (var shown in Visible(view).ToList())
                shown.Draw(new Android.Graphics.Canvas(shown.Width, shown.Height));
            long down = Environment.TickCount64;
            float x = view.Width / 2f, y = view.Height / 2f, gap = Math.Max(1f, view.Height / 8f);
            var secondFinger = (MotionEventActions)(1 << (int)MotionEventActions.PointerIndexShift);
            MotionEvent At(int step, MotionEventActions action, float half) =>
                MotionEvent.ObtainTwo(down, down + 20 * step, action, x, y - half, x, y + half);
            view.DispatchTouchEvent(MotionEvent.ObtainAt(down, down, MotionEventActions.Down, x, y - gap, x, y - gap));
            view.DispatchTouchEvent(At(1, MotionEventActions.PointerDown | secondFinger, gap));
            for (int i = 1; i <= steps; i++)
                view.DispatchTouchEvent(At(1 + i, MotionEventActions.Move, gap * (1 + (factor - 1) * i / steps)));
            view.DispatchTouchEvent(At(steps + 2, MotionEventActions.PointerUp | secondFinger, gap * factor));
            view.DispatchTouchEvent(MotionEvent.ObtainAt(down, down + 20 * (steps + 3), MotionEventActions.Up, x, y - gap * factor, x, y - gap * factor));
        }

        /// <summary>Typing into the view: an EditText/TextView gets the text (TextChanged), a SearchView its query,
        /// a SeekBar is dragged to the number; the view takes the focus first.</summary>
        public static void Type(View view, string text)
        {
            view.RequestFocus();
            switch (view)
            {
                case SearchView search:
                    search.SetQuery(text, false);
                    break;
                case SeekBar seekBar:
                    seekBar.UserSeek(int.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case TextView textView:
                    textView.Text = text;
                    break;
                default:
                    throw new ArgumentException(view + " takes no text");
            }
        }

        /// <summary>The keyboard's action key on the view: a SearchView submits its query, a text view tells its
        /// editor action listener (Done).</summary>
        public static void Submit(View view)
        {
            switch (view)
            {
                case SearchView search:
                    search.Submit();
                    break;
                case TextView textView:
                    textView.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
                    break;
                default:
                    throw new ArgumentException(view + " takes no text");
            }
        }

        /// <summary>Presses and releases a key on the window of this root (the focused view gets it first).
        /// True if a view handled it.</summary>
        public static bool Key(View root, Keycode code, MetaKeyStates meta = MetaKeyStates.None)
        {
            long now = Environment.TickCount64;
            bool down = root.DispatchKeyEvent(new KeyEvent(now, now, KeyEventActions.Down, code, 0, meta));
            bool up = root.DispatchKeyEvent(new KeyEvent(now, now, KeyEventActions.Up, code, 0, meta));
            return down || up;
        }

        /// <summary>Chooses an item of the open popup (the top window, when it is a popup): the view found there by id
        /// name or text is tapped. False when no popup is open or it has no such item.</summary>
        public static bool ChooseMenuItem(string idNameOrText)
        {
            View top;
            object owner;
            lock (gate)
            {
                if (windows.Count == 0)
                    return false;
                (top, owner) = windows[windows.Count - 1];
            }
            if (!(owner is PopupWindow))
                return false;
            var item = Find(top, idNameOrText);
            return item != null && Tap(item);
        }
    }
}
