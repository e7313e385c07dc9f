// Stand-in of Mono.Android: Android.Content.ComponentName (owned by the "core" helper). This empty part only
// lets AppWidgetProviderInfo name the type; AppWidgetManager builds instances through the (package, class)
// constructor by reflection.
namespace Android.Content
{
    public partial class ComponentName
    {
    }
}
