// Stand-in of Mono.Android: Android.Content.PM.PackageManager (owned by the "core" helper). This empty part
// only lets AppWidgetProviderInfo.LoadLabel name the type.
namespace Android.Content.PM
{
    public partial class PackageManager
    {
    }
}
