// Part of the Android stand-in, not of Android: the queue of the main thread's looper. Work is kept in
// due-time order and run one at a time on the looper's dedicated thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Stub
{
    public sealed partial class MessageQueue
    {
        sealed class Entry
        {
            public long Due;
            public long Order;
            public Action Work;
            public object Owner;
            public object Callback;
            public object Token;
            public int What = -1;
            public bool Delayed;
        }

        static readonly Stopwatch clock = Stopwatch.StartNew();
        readonly List<Entry> entries = new List<Entry>();
        readonly object gate = new object();
        long order;
        bool running;

        /// <summary>Milliseconds since the stand-in started (SystemClock.UptimeMillis).</summary>
        public static long Now => clock.ElapsedMilliseconds;

        public Thread Thread { get; }

        public MessageQueue(string name)
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = name };
            Thread.Start();
        }

        /// <summary>Queues work at an uptime (milliseconds); owner/callback/token/what let it be removed again.</summary>
        public void Enqueue(Action work, long due, object owner = null, object callback = null, object token = null, int what = -1)
        {
            lock (gate)
            {
                var entry = new Entry { Due = due, Order = order++, Work = work, Owner = owner, Callback = callback, Token = token, What = what, Delayed = due > Now };
                int index = entries.Count;
                while (index > 0 && entries[index - 1].Due > due)
                    index--;
                entries.Insert(index, entry);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Removes queued work of an owner: all of it when callback/token/what are null/-1, else the matching ones.</summary>
        public void Remove(object owner, object callback, object token, int what = -1)
        {
            lock (gate)
            {
                entries.RemoveAll(e => e.Owner == owner
                    && (callback == null || Equals(e.Callback, callback))
                    && (token == null || Equals(e.Token, token))
                    && (what < 0 || e.What == what));
                Monitor.PulseAll(gate);
            }
        }

        public bool Has(object owner, int what, object token)
        {
            lock (gate)
                return entries.Exists(e => e.Owner == owner && e.What == what && (token == null || Equals(e.Token, token)));
        }

        /// <summary>Waits until nothing runs and nothing is due before now + ms; work further out is left.</summary>
        public void Idle(int ms)
        {
            long deadline = Now + ms;
            lock (gate)
            {
                while (true)
                {
                    bool busy = running || (entries.Count > 0 && entries[0].Due <= deadline);
                    if (!busy)
                        return;
                    long left = deadline - Now;
                    if (!running && left <= 0 && entries[0].Due > Now)
                        return;
                    Monitor.Wait(gate, 20);
                }
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Entry next;
                lock (gate)
                {
                    while (true)
                    {
                        if (entries.Count > 0)
                        {
                            // Delayed work is due a whole millisecond past its time: Now is truncated, so it never
                            // runs before its delay has really passed.
                            long wait = entries[0].Due - Now;
                            if (wait < 0 || (wait == 0 && !entries[0].Delayed))
                                break;
                            Monitor.Wait(gate, (int)Math.Clamp(wait, 1, int.MaxValue));
                        }
                        else
                        {
                            Monitor.Wait(gate);
                        }
                    }
                    next = entries[0];
                    entries.RemoveAt(0);
                    running = true;
                }
                try
                {
                    next.Work();
                }
                catch (Exception e)
                {
                    MainThread.ReportUnhandled(e);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }
    }

    /// <summary>The SynchronizationContext of a looper thread: awaits started there come back to it.</summary>
    public sealed partial class LooperSynchronizationContext : SynchronizationContext
    {
        readonly MessageQueue queue;

        public LooperSynchronizationContext(MessageQueue queue)
        {
            this.queue = queue;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue(() => d(state), MessageQueue.Now);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == queue.Thread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            queue.Enqueue(() =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, MessageQueue.Now);
            done.Wait();
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
