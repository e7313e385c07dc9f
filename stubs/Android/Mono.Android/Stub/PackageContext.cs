// Part of the Android stand-in, not of Android: the context Context.CreatePackageContext hands out for
// another package; it is the device's context under that package's name.
namespace Android.Stub
{
    public sealed partial class PackageContext : Android.Content.ContextWrapper
    {
        readonly string packageName;

        public PackageContext(Android.Content.Context baseContext, string packageName) : base(baseContext)
        {
            this.packageName = packageName;
        }

        public override string PackageName => packageName;
    }
}
