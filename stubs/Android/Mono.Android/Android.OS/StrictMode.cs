// Stand-in of Mono.Android: Android.OS.StrictMode; the policy is kept and has no effect.
namespace Android.OS
{
    public sealed partial class StrictMode : Java.Lang.Object
    {
        public static VmPolicy CurrentVmPolicy { get; private set; }

        public static void SetVmPolicy(VmPolicy policy)
        {
            CurrentVmPolicy = policy;
        }

        public sealed partial class VmPolicy : Java.Lang.Object
        {
            public sealed partial class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}
