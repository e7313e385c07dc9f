// Stand-in of Mono.Android: Android.OS.Storage.StorageManager (the device has one storage volume, sdcard/).
namespace Android.OS.Storage
{
    public partial class StorageManager : Java.Lang.Object
    {
    }
}
