// Part of the Android stand-in, not of Android: the context Context.CreatePackageContext hands out for
// another package; it is the device's context under that package's name, with the package's own resources
// when the device folder has them.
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

        Android.Content.Res.Resources resources;

        /// <summary>The package's own resources when the device folder has them (packages/PACKAGE/res), else the device's.</summary>
        public override Android.Content.Res.Resources Resources => resources ??= (Android.Content.Res.Resources)PackageResources.Of(packageName) ?? base.Resources;
    }
}
