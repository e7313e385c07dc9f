// Stand-in of Mono.Android: Android.OS.CancellationSignal (owned by the "core" helper). This empty part only
// lets ContentResolver.LoadThumbnail name the type.
namespace Android.OS
{
    public partial class CancellationSignal
    {
    }
}
