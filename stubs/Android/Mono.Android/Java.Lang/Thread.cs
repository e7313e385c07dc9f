// Stand-in of Mono.Android: Java.Lang.Thread, wrapping a .NET thread.
namespace Java.Lang
{
    public partial class Thread : Object
    {
        readonly System.Threading.Thread thread;

        public Thread(System.Threading.Thread thread)
        {
            this.thread = thread;
        }

        public string Name => thread.Name;

        /// <summary>
        /// The .NET managed thread id here, not the Java thread's own id as in Mono.Android.
        /// </summary>
        public long Id => thread.ManagedThreadId;

        public override bool Equals(object obj) => obj is Thread other && other.thread == thread;

        public override int GetHashCode() => thread.GetHashCode();
    }
}
