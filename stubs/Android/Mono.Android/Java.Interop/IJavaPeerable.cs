// Stand-in of Java.Interop: IJavaPeerable, what every Java-bound object is.
namespace Java.Interop
{
    public partial interface IJavaPeerable
    {
    }
}
