// Stand-in of Mono.Android: Android.Views.LayoutInflater — minimal partial declaration added by the androidx helper so that
// the AndroidX stand-in compiles before the owner's version is merged; the owner's file replaces it.
namespace Android.Views
{
    public partial class LayoutInflater
    {
    }
}
