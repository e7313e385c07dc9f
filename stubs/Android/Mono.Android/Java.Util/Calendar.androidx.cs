// Stand-in of Mono.Android: Java.Util.Calendar — minimal partial declaration added by the androidx helper so that
// the AndroidX stand-in compiles before the owner's version is merged; the owner's file replaces it.
namespace Java.Util
{
    public partial class Calendar
    {
    }
}
