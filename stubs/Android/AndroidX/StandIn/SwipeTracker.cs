// Part of the AndroidX stand-in, not of a library: follows one touch gesture on a pager and tells
// whether it is a horizontal drag, and at its end whether it swiped to the next or previous page.
using System;
using Android.Views;

namespace AndroidX.StandIn
{
    internal sealed class SwipeTracker
    {
        /// <summary>How far (px) a finger moves before the touch counts as a drag.</summary>
        const float TouchSlop = 16f;

        /// <summary>How far (px) a drag must go to turn the page.</summary>
        const float PageTurnDistance = 48f;

        float downX;
        float downY;
        MotionEvent lastEvent;
        Result lastResult;

        public bool IsDragging { get; private set; }

        /// <summary>The horizontal distance since the finger went down (negative = to the left).</summary>
        public float DeltaX { get; private set; }

        public enum Result
        {
            None,
            DragStarted,
            Dragging,
            NextPage,
            PreviousPage,
            SettledBack,
        }

        /// <summary>Follows the event; the same event seen twice (by OnInterceptTouchEvent and then
        /// OnTouchEvent) gives the same result.</summary>
        public Result Track(MotionEvent e, bool vertical)
        {
            if (ReferenceEquals(e, lastEvent))
                return lastResult;
            lastResult = TrackNew(e, vertical);
            lastEvent = e;
            return lastResult;
        }

        /// <summary>Whether the pager should take over the touch from its pages: while dragging and
        /// for the event that ends a drag.</summary>
        public bool Intercepts(Result result)
        {
            return IsDragging || result == Result.NextPage || result == Result.PreviousPage || result == Result.SettledBack;
        }

        Result TrackNew(MotionEvent e, bool vertical)
        {
            float x = e.RawX, y = e.RawY;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    downX = x;
                    downY = y;
                    DeltaX = 0f;
                    IsDragging = false;
                    return Result.None;
                case MotionEventActions.Move:
                {
                    float along = vertical ? y - downY : x - downX;
                    float across = vertical ? x - downX : y - downY;
                    DeltaX = along;
                    if (!IsDragging && Math.Abs(along) > TouchSlop && Math.Abs(along) > Math.Abs(across))
                    {
                        IsDragging = true;
                        return Result.DragStarted;
                    }
                    return IsDragging ? Result.Dragging : Result.None;
                }
                case MotionEventActions.Up:
                {
                    bool wasDragging = IsDragging;
                    IsDragging = false;
                    float along = vertical ? y - downY : x - downX;
                    DeltaX = along;
                    if (!wasDragging)
                        return Result.None;
                    if (along <= -PageTurnDistance)
                        return Result.NextPage;
                    if (along >= PageTurnDistance)
                        return Result.PreviousPage;
                    return Result.SettledBack;
                }
                case MotionEventActions.Cancel:
                {
                    bool wasDragging = IsDragging;
                    IsDragging = false;
                    return wasDragging ? Result.SettledBack : Result.None;
                }
                default:
                    return IsDragging ? Result.Dragging : Result.None;
            }
        }
    }
}
