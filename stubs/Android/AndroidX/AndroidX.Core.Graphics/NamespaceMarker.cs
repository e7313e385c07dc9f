// Stand-in of AndroidX: the namespace AndroidX.Core.Graphics, which the app imports without using a
// name from it; it only has to exist.
namespace AndroidX.Core.Graphics
{
    internal static class NamespaceMarker
    {
    }
}
