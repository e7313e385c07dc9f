// Stand-in of Mono.Android: Android.Content.Res.AssetFileDescriptor, an open file handed out by a content provider.
namespace Android.Content.Res
{
    public partial class AssetFileDescriptor : Java.Lang.Object
    {
        public AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor)
        {
            FileDescriptor = fileDescriptor;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; private set; }

        public void Close()
        {
            FileDescriptor = null;
        }
    }
}
