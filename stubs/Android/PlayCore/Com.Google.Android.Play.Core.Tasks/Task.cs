// Stand-in of Play Core: Com.Google.Android.Play.Core.Tasks.Task. A task here is already complete when
// it is handed out; its listeners are called through the main looper.
using AndroidX.StandIn;

namespace Com.Google.Android.Play.Core.Tasks
{
    public abstract partial class Task : Java.Lang.Object
    {
        protected Task()
        {
        }

        public abstract bool IsSuccessful { get; }

        public abstract Java.Lang.Object GetResult(Java.Lang.Class exceptionType);

        public abstract Task AddOnCompleteListener(IOnCompleteListener listener);
    }

    /// <summary>A task completed with a result.</summary>
    internal sealed class CompletedTask : Task
    {
        readonly Java.Lang.Object result;

        public CompletedTask(Java.Lang.Object result)
        {
            this.result = result;
        }

        public override bool IsSuccessful => true;

        public override Java.Lang.Object GetResult(Java.Lang.Class exceptionType)
        {
            return result;
        }

        public override Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            if (listener != null)
                MainLooper.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}
