// Stand-in of Mono.Android: Android.OS.Bundle (owned by the "core" helper). This empty part only lets
// AppWidgetManager/AppWidgetHost name the type in their signatures.
namespace Android.OS
{
    public partial class Bundle
    {
    }
}
