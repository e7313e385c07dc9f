// Stand-in of Mono.Android: Android.Views.DragEvent, one step of a drag and drop. The stand-in keeps the drag
// in progress (Current) so the host can drop it on a view: Started goes to every view of the window at the start,
// Drop to the target, Ended to every view at the end.
namespace Android.Views
{
    public partial class DragEvent : Java.Lang.Object
    {
        DragEvent(DragAction action, float x, float y, Android.Content.ClipData clipData, Java.Lang.Object localState, bool result)
        {
            Action = action;
            X = x;
            Y = y;
            ClipData = clipData;
            LocalState = localState;
            Result = result;
        }

        public DragAction Action { get; private set; }

        public float X { get; private set; }

        public float Y { get; private set; }

        public float GetX() => X;

        public float GetY() => Y;

        public Android.Content.ClipData ClipData { get; private set; }

        public Java.Lang.Object LocalState { get; private set; }

        public bool Result { get; private set; }

        /// <summary>Stand-in: the drag in progress (its source view), or null.</summary>
        public static View Current { get; private set; }

        static Android.Content.ClipData currentData;
        static Java.Lang.Object currentState;

        internal static void Begin(View source, Android.Content.ClipData data, Java.Lang.Object localState)
        {
            Current = source;
            currentData = data;
            currentState = localState;
            source.RootView.DispatchDragEvent(new DragEvent(DragAction.Started, 0, 0, null, localState, false));
        }

        /// <summary>Stand-in: drops the drag in progress on a view (at its middle, or at x/y in it): Entered, Location,
        /// Drop to the target, then Ended to the whole window. Returns what the target answered to Drop.</summary>
        public static bool DropOn(View target, float? x = null, float? y = null)
        {
            if (Current == null)
                return false;
            float px = x ?? target.Width / 2f, py = y ?? target.Height / 2f;
            var root = Current.RootView;
            target.DispatchDragEvent(new DragEvent(DragAction.Entered, px, py, null, currentState, false));
            target.DispatchDragEvent(new DragEvent(DragAction.Location, px, py, null, currentState, false));
            bool result = target.DispatchDragEvent(new DragEvent(DragAction.Drop, px, py, currentData, currentState, false));
            End(root, result);
            return result;
        }

        /// <summary>Stand-in: ends the drag in progress without a drop.</summary>
        public static void CancelCurrent()
        {
            if (Current != null)
                End(Current.RootView, false);
        }

        static void End(View root, bool result)
        {
            var state = currentState;
            Current = null;
            currentData = null;
            currentState = null;
            root.DispatchDragEvent(new DragEvent(DragAction.Ended, 0, 0, null, state, result));
        }

        public override string ToString() => "DragEvent { action=" + Action + ", x=" + X + ", y=" + Y + ", result=" + Result + " }";
    }
}
