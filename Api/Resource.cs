/*
 * Re-exposes the generated Android resource designer IDs in this namespace.
 */
namespace Com.TalmeRex.Launcher.WinX.Api
{
    public class Resource :_Microsoft.Android.Resource.Designer.Resource
    {
    }
}
