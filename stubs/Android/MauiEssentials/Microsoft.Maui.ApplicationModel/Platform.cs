// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.ApplicationModel.Platform. Init keeps the
// activity that the other Essentials APIs act for.
namespace Microsoft.Maui.ApplicationModel
{
    public static partial class Platform
    {
        /// <summary>The activity given to Init, or null.</summary>
        public static Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }
}
