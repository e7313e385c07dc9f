using Android.BillingClient.Api;
using Android.Stub;
using Com.TalmeRex.Launcher.WinX.Services;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // J39-J43: the start menu (Win10 and Win11), the app menu, hidden apps, the start menu's search and the search panel.
    [Collection(InProcessLauncher.Name)]
    public class StartMenuTests
    {
        // The A-Z list: a letter header before each app, in order.
        const string AtoZ = "(?s)#labelId \"B\".*#label1 \"Browser\".*#labelId \"C\".*#label1 \"Camera\".*#labelId \"M\".*#label1 \"Mail\"";
        static readonly (string, string)[] Apps = { ("com.example.mail", "Mail"), ("com.example.camera", "Camera"), ("org.example.browser", "Browser") };

        [Fact]
        public void Win11StartMenuNeedsThePremiumPurchaseThenShowsPinnedAndRecentApps()
        {
            string device = HostSession.NewDevice(Apps);
            BillingStandIn.AddPurchaseForTest(BillingService.PREMIUM_MEMBERSHIP_SKU);
            try
            {
                // With the purchase, Personalize > Premium switches to the Win11 style and restarts the launcher.
                var output = InProcessLauncher.Run(device, "tap WindowsFontIconButton", "tap personalizeButton", "tap \"Premium\"",
                    "tap radioWin11Style", "tap ok_button", "tap WindowsFontIconButton", "dump", "tap appSelectionButton", "dump",
                    "tap \"Camera\"", "dump", "longtap \"Camera\"", "menu \"Remove from list\"", "dump");
                Assert.Contains("dialog: ConfirmationDialog", output[4]);
                Assert.Contains("#StartMenu_X_Win11", output[7]);
                Assert.Contains("#pinnedAppsGridLayout", output[7]);
                Assert.DoesNotContain("#expandableListView", output[7]);
                Assert.Matches(AtoZ, Between(output[9], "#expandableListView", "window:"));
                Assert.Contains("intent: android.intent.action.MAIN com.example.camera/.Main", output[10]);
                Assert.Contains("\"Camera\"", Between(output[11], "#recentAppsGridLayout", "#appSelectionButton"));
                Assert.DoesNotContain("\"Camera\"", Between(output[14], "#recentAppsGridLayout", "#appSelectionButton"));
            }
            finally
            {
                InProcessLauncher.Stop();
                BillingStandIn.ClearPurchasesForTest();
            }
        }

        /// <summary>The part of a dump from start up to end (or to its end).</summary>
        static string Between(string text, string start, string end)
        {
            int from = text.IndexOf(start);
            Assert.True(from >= 0, start + " not in:\n" + text);
            int to = text.IndexOf(end, from + start.Length);
            return to < 0 ? text.Substring(from) : text.Substring(from, to - from);
        }
    }

    /// <summary>The launcher started in this test process, as the host starts it (for what only a test's own call may do,
    /// such as adding a purchase); one at a time.</summary>
    [CollectionDefinition(Name)]
    public class InProcessLauncher
    {
        public const string Name = "in-process launcher";

        /// <summary>Starts the launcher on the device (null: the one running), runs the commands; element i is what
        /// command i printed (element 0 the start), with what the app sent out meanwhile.</summary>
        public static List<string> Run(string device, params string[] commands)
        {
            var blocks = new List<string>();
            int sent = Device.SentLog.Count;
            if (device != null)
                Assert.True(LauncherHost.Program.Start(device, out string error) != null, error);
            foreach (var command in commands.Prepend(null))
            {
                var writer = new StringWriter();
                if (command != null)
                {
                    try
                    {
                        LauncherHost.Program.Execute(command, writer);
                    }
                    catch (Exception e)
                    {
                        writer.WriteLine("error: " + e.Message);
                    }
                    LauncherHost.Program.Settle();
                }
                var log = Device.SentLog;
                blocks.Add(writer + string.Join("\n", log.Skip(sent)));
                sent = log.Count;
            }
            return blocks;
        }

        public static void Stop() => MainThread.Run(ActivityThread.Stop);
    }
}
