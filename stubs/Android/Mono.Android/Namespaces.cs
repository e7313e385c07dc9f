// Stand-in of Mono.Android: namespaces that the code imports but takes no type from. Each holds only an
// internal marker, so that its using lines compile.

namespace Android.Accounts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Bluetooth
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Hardware.Display
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Hardware.Fingerprints
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Media.Projection
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Media.TV
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Preferences
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Renderscripts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Text.Style
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Webkit
{
    internal static class NamespaceMarker
    {
    }
}
