// Stand-in of Mono.Android: Java.Lang.IRunnable and Java.Lang.Runnable.
using System;

namespace Java.Lang
{
    public partial interface IRunnable : Android.Runtime.IJavaObject, IDisposable
    {
        void Run();
    }

    public partial class Runnable : Object, IRunnable
    {
        readonly Action handler;

        public Runnable()
        {
        }

        public Runnable(Action handler)
        {
            this.handler = handler;
        }

        public virtual void Run()
        {
            handler?.Invoke();
        }
    }
}
