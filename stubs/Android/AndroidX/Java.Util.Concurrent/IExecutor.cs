// Stand-in of Mono.Android (as used by the AndroidX Window library): Java.Util.Concurrent.IExecutor.
namespace Java.Util.Concurrent
{
    public partial interface IExecutor
    {
        void Execute(Java.Lang.IRunnable command);
    }
}
