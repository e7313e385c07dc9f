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
            // The device's network is this machine: without a replacement server named by LAUNCHER_WEB_BASE,
            // the app's outside web addresses go to a closed loopback port.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LAUNCHER_WEB_BASE")))
                Environment.SetEnvironmentVariable("LAUNCHER_WEB_BASE", "http://127.0.0.1:9");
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
            Com.TalmeRex.Launcher.WinX.FileExplorer.OneDriveService.SignIn = new MicrosoftSignIn();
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

        /// <summary>Runs one command; false for quit. Each command is echoed first as "> command".</summary>
        public static bool Execute(string line, TextWriter output)
        {
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            if (words.Count == 0)
                return true;
            output.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "quit":
                    return false;
                case "dump":
                    output.Write(MainThread.Run(ViewTree.DumpAll));
                    break;
                case "tap":
                    View view = FindTarget(words, 1);
                    MainThread.Run(() => ViewTree.Tap(view));
                    break;
                case "hover":
                    View pointed = FindTarget(words, 1);
                    MainThread.Run(() => ViewTree.Hover(pointed));
                    break;
                case "doubletap":
                    View twice = FindTarget(words, 1);
                    MainThread.Run(() => { ViewTree.Tap(twice); ViewTree.Tap(twice); });
                    break;
                case "longtap":
                    View pressed = FindTarget(words, 1);
                    Hold(pressed)(null);
                    break;
                case "type":
                    View field = FindTarget(words, 1);
                    string text = string.Join(' ', words.Skip(2));
                    MainThread.Run(() => ViewTree.Type(field, text));
                    break;
                case "drag":
                    View source = FindTarget(words, 1), target = FindTarget(words, 2);
                    Hold(source)(target);
                    break;
                case "swipe":
                    var (dx, dy) = words[1] switch { "left" => (-600f, 0f), "right" => (600f, 0f), "up" => (0f, -600f), _ => (0f, 600f) };
                    if (words.Count > 2 && (words[2] == "left" || words[2] == "right"))
                    {
                        float startX = words[2] == "left" ? 0.25f : 0.75f;
                        MainThread.Run(() => ViewTree.Swipe(ActivityThread.ContentView, dx, dy, 5, startX));
                    }
                    else if (words.Count > 2)
                    {
                        View dragged = FindTarget(words, 2);
                        MainThread.Run(() => ViewTree.DragAcross(dragged, dx, dy));
                    }
                    else
                        MainThread.Run(() => ViewTree.Swipe(ActivityThread.ContentView, dx, dy));
                    break;
                case "pinch":
                    View pinched = FindTarget(words, 2);
                    MainThread.Run(() => ViewTree.Pinch(pinched, words[1] == "out" ? 2f : 0.5f));
                    break;
                case "key":
                    string[] parts = words[1].Split('+');
                    bool ctrl = parts.Length > 1 && parts[0].Equals("ctrl", StringComparison.OrdinalIgnoreCase);
                    var keySource = parts.Length > 1 && parts[0].Equals("mouse", StringComparison.OrdinalIgnoreCase) ? InputSourceType.Mouse : InputSourceType.Keyboard;
                    string name = parts[parts.Length - 1];
                    if (name.Equals("HOME", StringComparison.OrdinalIgnoreCase))
                        ActivityThread.Home();
                    else
                        ActivityThread.Key(Enum.Parse<Keycode>(name.Replace("_", ""), true), ctrl, keySource);
                    break;
                case "menu":
                    string item = words[1];
                    if (!MainThread.Run(() => ViewTree.ChooseMenuItem(item)))
                        MainThread.Run(() => Dialogs.Press(item));
                    break;
                case "result":
                    var code = words[1].Equals("OK", StringComparison.OrdinalIgnoreCase) ? Result.Ok : Result.Canceled;
                    Android.Content.Intent data = null;
                    if (words.Count > 2 && Apps.Find(words[2]) != null)
                        data = new Android.Content.Intent().SetPackage(words[2]);
                    else if (words.Count > 2)
                        data = new Android.Content.Intent().SetData(words[2].Contains("://") ? Android.Net.Uri.Parse(words[2]) : Android.Net.Uri.FromFile(new Java.IO.File(words[2])));
                    ActivityThread.Result(code, data);
                    break;
                case "notify":
                    if (words.Count > 4)
                        MainThread.Run(() => Notifications.Post(words[1], words[2], words[3], words[4]));
                    else
                        MainThread.Run(() => Notifications.Post(words[1], words[2], words[3]));
                    break;
                case "install":
                    MainThread.Run(() => Apps.Install(words[1], words.Count > 2 ? words[2] : words[1]));
                    break;
                case "pin":
                    MainThread.Run(() => Apps.RequestPin(words[1], words[2]));
                    break;
                case "fold":
                    MainThread.Run(() => Device.Fold(words[1]));
                    break;
                case "uninstall":
                    MainThread.Run(() => Apps.Uninstall(words[1]));
                    break;
                case "broadcast":
                    ActivityThread.Broadcast(new Android.Content.Intent(words[1]));
                    break;
                case "wait":
                    Thread.Sleep(int.Parse(words[1]));
                    break;
                default:
                    output.WriteLine("error: unknown command " + words[0]);
                    return true;
            }
            Settle();
            return true;
        }

        /// <summary>A finger held down on the view for a long press while the main thread runs on (the app's own
        /// long-press timers fire); returns what lifts it (over a target view, or where it is).</summary>
        static Action<View> Hold(View view)
        {
            var lift = MainThread.Run(() => ViewTree.PressDown(view, ViewTree.LongPressDuration));
            Thread.Sleep(ViewTree.LongPressDuration);
            MainThread.Idle();
            return target => MainThread.Run(() => lift(target));
        }

        /// <summary>The view that a command names: an id name or a text, optionally with #N (ID#N or "Text" #N) for the N-th match.</summary>
        static View FindTarget(List<string> words, int index)
        {
            if (words.Count <= index)
                throw new ArgumentException(words[0] + " needs an id or a \"text\"");
            string name = words[index];
            int nth = 1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
                name = name.Substring(0, hash);
            else if (!(words.Count > index + 1 && words[index + 1].StartsWith('#') && int.TryParse(words[index + 1].Substring(1), out nth)))
                nth = 1;
            return MainThread.Run(() => ViewTree.Find(name, nth)) ?? throw new ArgumentException("no visible view " + words[index]);
        }
    }
}
