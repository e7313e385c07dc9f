// Stand-in of Mono.Android: Android.OS.Handler, which queues work and messages on a looper's thread.
using System;
using Android.Stub;

namespace Android.OS
{
    public partial class Handler : Java.Lang.Object
    {
        /// <summary>
        /// Off the main thread this falls back to the main looper, where Android throws unless the
        /// thread has prepared a looper.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            // A null looper also means the main looper here, while Android fails on it.
            Looper = looper ?? Looper.MainLooper;
        }

        protected Handler(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Looper = Looper.MainLooper;
        }

        public Looper Looper { get; }

        MessageQueue Queue => Looper.Queue;

        public bool Post(Action action) => PostAtTime(action, MessageQueue.Now);

        public bool Post(Java.Lang.IRunnable r)
        {
            Queue.Enqueue(r.Run, MessageQueue.Now, this, r);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis) => PostAtTime(action, MessageQueue.Now + Math.Max(0, delayMillis));

        public bool PostAtTime(Action action, long uptimeMillis)
        {
            Queue.Enqueue(action, uptimeMillis, this, action);
            return true;
        }

        public void RemoveCallbacks(Action action) => Queue.Remove(this, action, null);

        /// <summary>Removes the queued work and messages whose token is the given one, or all of them when it is null.</summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Queue.Remove(this, null, token);

        public bool SendMessage(Message msg) => SendMessageAtTime(msg, MessageQueue.Now);

        public bool SendMessageDelayed(Message msg, long delayMillis) => SendMessageAtTime(msg, MessageQueue.Now + Math.Max(0, delayMillis));

        public bool SendMessageAtTime(Message msg, long uptimeMillis)
        {
            msg.Target = this;
            Queue.Enqueue(() => DispatchMessage(msg), uptimeMillis, this, null, msg.Obj, msg.What);
            return true;
        }

        public virtual void DispatchMessage(Message msg)
        {
            if (msg.Callback != null)
            {
                msg.Callback.Run();
                return;
            }
            HandleMessage(msg);
        }

        public virtual void HandleMessage(Message msg)
        {
        }
    }

    public sealed partial class Message : Java.Lang.Object
    {
        public int What { get; set; }

        public Java.Lang.Object Obj { get; set; }

        public Handler Target { get; set; }

        public Java.Lang.IRunnable Callback { get; set; }

        public Bundle Data { get; set; } = new Bundle();
    }
}
