// Stand-in of AndroidX: the namespace AndroidX.Core.View, which the app imports without using a name
// from it; it only has to exist.
namespace AndroidX.Core.View
{
    internal static class NamespaceMarker
    {
    }
}
