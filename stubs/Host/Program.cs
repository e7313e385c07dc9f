// Stand-in of the device (DESIGN.md): starts the MAIN/LAUNCHER activity of AndroidManifest.xml by
// reflection, as Android does, then reads commands from standard input, one a line, and prints
// what the app sends out (intents, toasts, notifications, dialogs) as it happens.
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Stub;
using Android.Views;

namespace LauncherHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int deviceArg = Array.IndexOf(args, "--device");
            if (deviceArg < 0 || deviceArg + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: LauncherHost --device DIR");
                return 2;
            }
            Device.Sent += line => Console.WriteLine(line);
            if (Start(args[deviceArg + 1], out string error) == null)
            {
                Console.Error.WriteLine(error);
                return 1;
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Execute(line, Console.Out))
                        break;
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            MainThread.Run(ActivityThread.Stop);
            return 0;
        }

        /// <summary>Sets the device folder and starts the launcher activity, as Android does; waits until its screen is up.</summary>
        public static Activity Start(string deviceFolder, out string error)
        {
            Device.Folder = Path.GetFullPath(deviceFolder);
            Directory.CreateDirectory(Device.Folder);
            Type activityType = FindLauncherActivity(out error);
            if (activityType == null)
                return null;
            Activity activity = ActivityThread.Launch(activityType);
            for (int waited = 0; ActivityThread.ContentView == null && waited < 30000; waited += 100)
                Thread.Sleep(100);
            Settle();
            return activity;
        }

        /// <summary>The activity whose intent filter has MAIN and LAUNCHER in the app's manifest, if it is in the build.</summary>
        public static Type FindLauncherActivity(out string error)
        {
            error = null;
            string name = AppManifest.ActivitiesWith("android.intent.action.MAIN", "android.intent.category.LAUNCHER").FirstOrDefault();
            if (name == null)
            {
                error = "AndroidManifest.xml names no MAIN/LAUNCHER activity.";
                return null;
            }
            Type type = Assembly.Load("ComTalmeRexLauncherWinX").GetType(name) ?? ActivityThread.FindAppType(name);
            if (type == null)
                error = $"The launcher activity {name} does not compile yet, so it is not in the build.";
            return type;
        }

        /// <summary>Lets the main thread finish what the last command queued.</summary>
        public static void Settle()
        {
            for (int i = 0; i < 3; i++)
            {
                MainThread.Idle(300);
                Thread.Sleep(100);
            }
        }

        /// <summary>Runs one command; false for quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            if (words.Count == 0)
                return true;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "dump":
                    output.Write(MainThread.Run(ViewTree.DumpAll));
                    break;
                case "tap":
                    View view = FindTarget(words);
                    MainThread.Run(() => ViewTree.Tap(view));
                    break;
                case "key":
                    string[] parts = words[1].Split('+');
                    bool ctrl = parts.Length > 1 && parts[0].Equals("ctrl", StringComparison.OrdinalIgnoreCase);
                    string name = parts[parts.Length - 1];
                    if (name.Equals("HOME", StringComparison.OrdinalIgnoreCase))
                        ActivityThread.Home();
                    else
                        ActivityThread.Key(Enum.Parse<Keycode>(name, true), ctrl);
                    break;
                default:
                    output.WriteLine("error: unknown command " + words[0]);
                    return true;
            }
            Settle();
            return true;
        }

        /// <summary>The view that a command names: an id name or a text, optionally followed by #N for the N-th match.</summary>
        static View FindTarget(List<string> words)
        {
            if (words.Count < 2)
                throw new ArgumentException(words[0] + " needs an id or a \"text\"");
            int nth = words.Count > 2 && words[2].StartsWith('#') ? int.Parse(words[2].Substring(1)) : 1;
            return MainThread.Run(() => ViewTree.Find(words[1], nth)) ?? throw new ArgumentException("no visible view " + words[1]);
        }
    }
}
