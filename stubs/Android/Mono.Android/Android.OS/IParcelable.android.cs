// Stand-in of Mono.Android: Android.OS.IParcelable (owned by the "core" helper). This empty part only lets
// Android.Net.Uri and Android.Graphics.Bitmap be parcelable (Intent.PutExtra(string, IParcelable) takes them).
namespace Android.OS
{
    public partial interface IParcelable
    {
    }
}
