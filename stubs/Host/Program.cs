// Stand-in of the device (DESIGN.md): starts the MAIN/LAUNCHER activity of AndroidManifest.xml by
// reflection, as Android does, then reads commands from standard input, one a line.
using System.Reflection;
using System.Xml.Linq;
using Android.Stub;

namespace LauncherHost
{
    public static class Program
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static int Main(string[] args)
        {
            int deviceArg = Array.IndexOf(args, "--device");
            if (deviceArg < 0 || deviceArg + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: LauncherHost --device DIR");
                return 2;
            }
            Device.Folder = Path.GetFullPath(args[deviceArg + 1]);
            Directory.CreateDirectory(Device.Folder);

            Type activityType = FindLauncherActivity(out string error);
            if (activityType == null)
            {
                Console.Error.WriteLine(error);
                return 1;
            }
            return 0;
        }

        /// <summary>The activity whose intent filter has MAIN and LAUNCHER, from the app's manifest.</summary>
        public static Type FindLauncherActivity(out string error)
        {
            error = null;
            if (!File.Exists(Device.ManifestFile))
            {
                error = "AndroidManifest.xml is not beside the app yet, so no launcher activity is known.";
                return null;
            }
            var activity = XDocument.Load(Device.ManifestFile).Descendants("activity").FirstOrDefault(a =>
                a.Elements("intent-filter").Any(f =>
                    f.Elements("action").Any(x => (string)x.Attribute(AndroidNs + "name") == "android.intent.action.MAIN") &&
                    f.Elements("category").Any(x => (string)x.Attribute(AndroidNs + "name") == "android.intent.category.LAUNCHER")));
            string name = (string)activity?.Attribute(AndroidNs + "name");
            if (name == null)
            {
                error = "AndroidManifest.xml names no MAIN/LAUNCHER activity.";
                return null;
            }
            Type type = Assembly.Load("ComTalmeRexLauncherWinX").GetType(name);
            if (type == null)
                error = $"The launcher activity {name} does not compile yet, so it is not in the build.";
            return type;
        }
    }
}
