// Stand-in of Mono.Android: Java.Util.Concurrent.IExecutor.
namespace Java.Util.Concurrent
{
    public partial interface IExecutor : Android.Runtime.IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }
}
