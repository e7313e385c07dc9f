// Stand-in of Mono.Android: Android.Views.MotionEvent, one touch (or mouse) event: action, position, times; a
// second finger (pointer id 1) when the host pinches.
using System;

namespace Android.Views
{
    public sealed partial class MotionEvent : Java.Lang.Object
    {
        float x, y;
        float? secondX, secondY;

        MotionEvent()
        {
        }

        /// <summary>A new event; x and y are both the view-local and the raw (screen) position until offset.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, RawX = x, RawY = y, MetaState = metaState, Source = InputSourceType.Touchscreen };

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            Obtain(downTime, eventTime, action, x, y, (MetaKeyStates)metaState);

        /// <summary>Stand-in: an event at a view-local point with its screen position (what the host's taps make).</summary>
        internal static MotionEvent ObtainAt(long downTime, long eventTime, MotionEventActions action, float x, float y, float rawX, float rawY)
        {
            var e = Obtain(downTime, eventTime, action, x, y, MetaKeyStates.None);
            e.RawX = rawX;
            e.RawY = rawY;
            return e;
        }

        /// <summary>Stand-in: a two-finger event (pointer ids 0 and 1) at view-local points, as the host's pinch makes.</summary>
        internal static MotionEvent ObtainTwo(long downTime, long eventTime, MotionEventActions action, float x, float y, float secondX, float secondY)
        {
            var e = Obtain(downTime, eventTime, action, x, y, MetaKeyStates.None);
            e.secondX = secondX;
            e.secondY = secondY;
            return e;
        }

        public static MotionEvent Obtain(MotionEvent other) =>
            new MotionEvent
            {
                DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, x = other.x, y = other.y,
                RawX = other.RawX, RawY = other.RawY, MetaState = other.MetaState, Source = other.Source,
                secondX = other.secondX, secondY = other.secondY,
            };

        public MotionEventActions Action { get; set; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public MetaKeyStates MetaState { get; private set; }

        public InputSourceType Source { get; set; }

        public int PointerCount => secondX.HasValue ? 2 : 1;

        public int GetPointerId(int pointerIndex) => pointerIndex;

        public int FindPointerIndex(int pointerId) => pointerId >= 0 && pointerId < PointerCount ? pointerId : -1;

        public float GetX() => x;

        public float GetY() => y;

        /// <summary>
        /// Any index other than 1 gives the first pointer here, where Android throws for an
        /// out-of-range index.
        /// </summary>
        public float GetX(int pointerIndex) => pointerIndex == 1 ? secondX.Value : x;

        public float GetY(int pointerIndex) => pointerIndex == 1 ? secondY.Value : y;

        public float X => x;

        public float Y => y;

        public float RawX { get; private set; }

        public float RawY { get; private set; }

        public void OffsetLocation(float deltaX, float deltaY)
        {
            x += deltaX;
            y += deltaY;
            secondX += deltaX;
            secondY += deltaY;
        }

        /// <summary>
        /// Only the first pointer moves here, while Android's SetLocation shifts every pointer by
        /// the same delta.
        /// </summary>
        public void SetLocation(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Recycle does nothing in this stub, so the event stays usable; Android returns the event
        /// to a pool, and it must not be touched afterwards.
        /// </summary>
        public void Recycle()
        {
        }

        public override string ToString() => "MotionEvent { action=" + Action + ", x=" + x + ", y=" + y + " }";
    }
}
