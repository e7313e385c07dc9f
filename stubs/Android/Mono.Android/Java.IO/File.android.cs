// Stand-in of Mono.Android: Java.IO.File (owned by the "core" helper). This empty part only lets
// Android.Net.Uri.FromFile name the type.
namespace Java.IO
{
    public partial class File
    {
    }
}
