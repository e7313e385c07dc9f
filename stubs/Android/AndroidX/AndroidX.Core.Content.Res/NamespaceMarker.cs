// Stand-in of AndroidX: the namespace AndroidX.Core.Content.Res, which the app imports without using a
// name from it; it only has to exist.
namespace AndroidX.Core.Content.Res
{
    internal static class NamespaceMarker
    {
    }
}
