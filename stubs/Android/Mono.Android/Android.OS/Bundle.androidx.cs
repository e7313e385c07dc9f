// Stand-in of Mono.Android: Android.OS.Bundle — minimal partial declaration added by the androidx helper so that
// the AndroidX stand-in compiles before the owner's version is merged; the owner's file replaces it.
namespace Android.OS
{
    public partial class Bundle
    {
    }
}
