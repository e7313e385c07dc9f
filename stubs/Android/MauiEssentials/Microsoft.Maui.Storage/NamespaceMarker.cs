// Stand-in of MAUI Essentials: the namespace Microsoft.Maui.Storage, which the app imports without using
// a name from it; it only has to exist.
namespace Microsoft.Maui.Storage
{
    internal static class NamespaceMarker
    {
    }
}
