// Stand-in of Mono.Android: Android.OS.Bundle.
namespace Android.OS
{
    public sealed partial class Bundle : Java.Lang.Object
    {
    }
}
