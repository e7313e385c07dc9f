// Part of the AndroidX stand-in, not of a library: a Java.Lang.IRunnable that runs an Action.
using System;

namespace AndroidX.StandIn
{
    internal sealed class Runnable : Java.Lang.Object, Java.Lang.IRunnable
    {
        readonly Action action;

        public Runnable(Action action)
        {
            this.action = action;
        }

        public void Run()
        {
            action();
        }
    }
}
