// Stand-in of Mono.Android: Android.App.Application, the app's global context.
namespace Android.App
{
    public partial class Application : Android.Content.ContextWrapper
    {
        public Application() : base(null)
        {
        }

        protected Application(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The app's context (Xamarin's Application.Context).</summary>
        public static Android.Content.Context Context => Android.Stub.ContextImpl.Instance.ApplicationContext;

        public virtual void OnCreate()
        {
        }
    }
}
