/*
 * End-to-end tests for the start menu, the app menu, hidden apps and search, run by giving the
 * launcher command scripts and checking what comes back. Each test builds a fresh device from Apps
 * and runs commands through HostSession.Run or InProcessLauncher.Run. The result is a list of
 * printed blocks, one per command after a start block. Asserts pick blocks by command position and
 * use Between to narrow a dump to one view's subtree. Settings and AgnosticSettings read
 * preference JSON that the prefs file stores as strings. InProcessLauncher is used where the test
 * process itself must act, such as adding a purchase, and it must be stopped afterwards.
 */
using System.Text.Json.Nodes;
using Android.BillingClient.Api;
using Android.Stub;
using Com.TalmeRex.Launcher.WinX.Services;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // The start menu (Win10 and Win11), the app menu, hidden apps, the start menu's search and the search panel.
    [Collection(InProcessLauncher.Name)]
    public class StartMenuTests
    {
        // The A-Z list: a letter header before each app, in order.
        const string AtoZ = "(?s)#labelId \"B\".*#label1 \"Browser\".*#labelId \"C\".*#label1 \"Camera\".*#labelId \"M\".*#label1 \"Mail\"";
        /// <summary>
        /// The labels are listed out of alphabetical order, so a match of AtoZ shows that the
        /// launcher sorted them.
        /// </summary>
        internal static readonly (string, string)[] Apps = { ("com.example.mail", "Mail"), ("com.example.camera", "Camera"), ("org.example.browser", "Browser") };

        [Fact]
        public void Win11StartMenuNeedsThePremiumPurchaseThenShowsPinnedAndRecentApps()
        {
            string device = HostSession.NewDevice(Apps);
            // The purchase is added before the launcher starts and is cleared in the finally
            // block, so no later test inherits it.
            BillingStandIn.AddPurchaseForTest(BillingService.PREMIUM_MEMBERSHIP_SKU);
            try
            {
                // With the purchase, Personalize > Premium switches to the Win11 style and restarts the launcher.
                var output = InProcessLauncher.Run(device, "tap WindowsFontIconButton", "tap personalizeButton", "tap \"Premium\"",
                    "tap radioWin11Style", "tap ok_button", "tap WindowsFontIconButton", "dump", "tap appSelectionButton", "dump",
                    "tap \"Camera\"", "dump", "longtap \"Camera\"", "menu \"Remove from list\"", "dump");
                // Block 0 is the start, so output[4] is the tap on radioWin11Style, output[7] is
                // the dump after the restart, and output[14] is the dump after "Remove from list".
                Assert.Contains("dialog: ConfirmationDialog", output[4]);
                Assert.Contains("#StartMenu_X_Win11", output[7]);
                Assert.Contains("#pinnedAppsGridLayout", output[7]);
                Assert.DoesNotContain("#expandableListView", output[7]);
                // Cutting at "window:" keeps the assertion inside the app list of the start menu.
                Assert.Matches(AtoZ, Between(output[9], "#expandableListView", "window:"));
                Assert.Contains("intent: android.intent.action.MAIN com.example.camera/.Main", output[10]);
                Assert.Contains("\"Camera\"", Between(output[11], "#recentAppsGridLayout", "#appSelectionButton"));
                // Camera appears among the recent apps after it is launched and is gone after
                // "Remove from list".
                Assert.DoesNotContain("\"Camera\"", Between(output[14], "#recentAppsGridLayout", "#appSelectionButton"));
            }
            finally
            {
                InProcessLauncher.Stop();
                BillingStandIn.ClearPurchasesForTest();
            }
        }

        [Fact]
        public void Win10StartMenuListsAppsAtoZLaunchesThemAndHasItsButtons()
        {
            string device = HostSession.NewDevice(Apps);
            // Skip(1) drops the start block, so output[i] belongs to command i+1. For example,
            // output[4] is the first dump and output[8] is the dump after tapping the second "C".
            var output = HostSession.Run(device, "tap cancel_button", "install com.example.notes \"Notes\"", "wait 3500", "tap WindowsFontIconButton", "dump",
                "tap dismissButton", "tap \"Camera\"", "tap \"C\" #2", "dump",
                "tap resizeButton", "tap rightButton1", "tap rightButton1", "tap closeDialog1", "tap powerButton", "key BACK",
                "tap WindowsFontIconButton", "tap settingsButton", "tap WindowsFontIconButton", "tap personalizeButton", "dump",
                "tap \"Premium\"", "tap radioWin11Style").Skip(1).ToList();
            string menu = Between(output[4], "#StartMenu_X_Win10", "window:");
            Assert.Matches(AtoZ + ".*#labelId \"N\".*#label1 \"Notes\"", menu);
            // The freshly installed Notes is listed under "Recently installed" ahead of the letter
            // sections.
            Assert.Matches("(?s)#labelId \"Recently installed\".*#dismissButton.*#label1 \"Notes\".*#labelId \"B\"", menu);
            Assert.Matches("#userNameView \"Good [a-z]+, User\"", menu);
            foreach (var button in new[] { "#powerButton", "#personalizeButton", "#settingsButton", "#resizeButton", "#editUserInfoIcon" })
                Assert.Contains(button, menu);
            Assert.Contains("intent: android.intent.action.MAIN com.example.camera/.Main", output[6]);
            // A letter header opens the A-Z index; the dismissed fresh apps are gone.
            menu = Between(output[8], "#StartMenu_X_Win10", "window:");
            Assert.Matches("(?s)#alphabetGridLayout.*\"B\".*\"C\".*\"M\".*\"N\"", menu);
            Assert.DoesNotContain("Recently installed", menu);
            // startViewWidth is the width saved after the resize dialog's taps.
            Assert.Equal(324, (int)Settings(device)["startViewWidth"]);
            Assert.Contains("Power options", output[13]);
            Assert.Contains("intent: android.settings.SETTINGS", output[16]);
            Assert.Matches("#window_logo \"[^\"]*Personalize\"", output[19]);
            Assert.DoesNotContain("#StartMenu_X_Win10", output[19]);
            // Without a purchase the Win11 style asks for one and the style stays Win10.
            Assert.Contains("dialog: ConfirmationDialog", output[21]);
            // launcherStyle keeps its Win10 value because no purchase was made.
            Assert.Equal(1, (int)Settings(device)["launcherStyle"]);
        }

        [Fact]
        public void AppMenuRenamesAddsToDesktopFindsPinsAndSendsTheAppIntents()
        {
            string device = HostSession.NewDevice(Apps);
            // Skip(1) is used here too. output[5] is the ENTER after an empty rename, output[12]
            // the dump after "Find on desktop", and output[26] the final dump.
            var output = HostSession.Run(device, "tap cancel_button", "tap WindowsFontIconButton",
                "longtap \"Mail\"", "menu \"Rename\"", "type editText1 ", "key ENTER", "type editText1 Post", "key ENTER",
                "longtap \"Camera\"", "menu \"Add to desktop\"", "longtap \"Camera\" #2", "menu \"Find on desktop\"", "dump",
                "tap WindowsFontIconButton", "longtap \"Browser\"", "menu \"Pin to taskbar\"", "longtap \"Browser\"", "menu \"Pin to start\"",
                "longtap \"Browser\"", "menu \"App info\"", "longtap \"Browser\"", "menu \"Share\"", "longtap \"Browser\"", "menu \"Uninstall\"",
                "longtap \"Browser\"", "menu \"Change icon\"", "dump").Skip(1).ToList();
            Assert.Contains("toast: The folder name cannot be empty.", output[5]);
            // appsCustomMetadata is stored as a JSON string, so the new label is checked as a
            // substring of it.
            Assert.Contains("\"label\":\"Post\"", (string)JsonNode.Parse(File.ReadAllText(PrefsFile(device)))["appsCustomMetadata"]);
            // Find on desktop closes the start menu and shows the desktop, where the added app is.
            Assert.Contains("#label1 \"Camera\"", Between(output[12], "#desktopView", "#windowsTaskBarHorizontal"));
            Assert.DoesNotContain("#StartMenu_X_Win10", output[12]);
            Assert.Contains("toast: 1 apps pinned to start", output[17]);
            Assert.Contains("intent: android.settings.APPLICATION_DETAILS_SETTINGS package:org.example.browser", output[19]);
            Assert.Contains("https://play.google.com/store/apps/details?id=org.example.browser", output[21]);
            Assert.Contains("intent: android.intent.action.UNINSTALL_PACKAGE package:org.example.browser", output[23]);
            Assert.Contains("dialog: ConfirmationDialog", output[25]);
            string menu = Between(output[26], "#StartMenu_X_Win10", "window:");
            Assert.Contains("#label1 \"Post\"", menu);
            Assert.Contains("TiledAppControl", Between(menu, "#pinnedAppsGridLayout", "#searchStartViewAppsLayout"));
            Assert.Contains("PinnedAppControl", Between(output[26], "#AppsTray", "#RightsideContainer"));
        }

        [Fact]
        public void HiddenAppLeavesTheListsAndComesBackFromTheCredentialGuardedList()
        {
            string device = HostSession.NewDevice(Apps);
            // Writing keyguardSecure true makes the device report a secure lock, which the
            // credential check relies on.
            File.WriteAllText(Path.Combine(device, "device.json"), "{\"keyguardSecure\":true}");
            // Without Skip, output[i] is command i. For example, output[4] is the dump after
            // "Hide" and output[7] is the fingerprint switch.
            var output = HostSession.Run(device, "tap WindowsFontIconButton", "longtap \"Mail\"", "menu \"Hide\"", "dump",
                "tap personalizeButton", "tap \"Apps\"", "tap \"Enable fingerprint protection\"", "result OK");
            Assert.DoesNotContain("\"Mail\"", output[4]);
            Assert.Contains("android.app.action.CONFIRM_DEVICE_CREDENTIAL", output[7]);

            // Next start: the hidden apps stay behind the credential; a cancelled check shows nothing.
            output = HostSession.Run(device, "tap WindowsFontIconButton", "tap personalizeButton", "tap \"Apps\"",
                "tap showHiddenAppsButton", "result CANCELED", "dump", "tap showHiddenAppsButton", "result OK", "dump",
                "longtap \"Mail\"", "menu \"Unhide\"", "tap WindowsFontIconButton", "dump");
            Assert.Contains("android.app.action.CONFIRM_DEVICE_CREDENTIAL", output[4]);
            Assert.DoesNotContain("#hiddenAppsListView", output[6]);
            // After the credential result OK, the hidden list shows Mail. The cancelled check
            // leaves that list out of output[6].
            Assert.Contains("#label1 \"Mail\"", Between(output[9], "#hiddenAppsListView", "#lockWidgetsSwitch"));
            Assert.Contains("\"No apps are hidden.\"", output[13]);
            Assert.Matches(AtoZ, Between(output[13], "#StartMenu_X_Win10", "window:"));
        }

        [Fact]
        public void StartMenuSearchFiltersTheAppList()
        {
            string device = HostSession.NewDevice(Apps);
            var output = HostSession.Run(device, "tap WindowsFontIconButton", "type startViewAppsSearchBox ca", "dump",
                "type startViewAppsSearchBox zz", "dump", "type startViewAppsSearchBox ", "dump");
            string list = Between(output[3], "#appListViewLayout", "window:");
            Assert.Contains("#label1 \"Camera\"", list);
            Assert.DoesNotContain("\"Mail\"", list);
            Assert.DoesNotContain("\"Browser\"", list);
            Assert.DoesNotContain("#label1", Between(output[5], "#appListViewLayout", "window:"));
            Assert.Matches(AtoZ, Between(output[7], "#appListViewLayout", "window:"));
        }

        [Fact]
        public void SearchPanelFiltersAppsFetchesSuggestionsKeepsHistoryAndOpensEnginesAndVoice()
        {
            string device = HostSession.NewDevice(Apps);
            Apps_AddVoiceAssistant(device);
            // web.Serve gives a fixed XML reply for the suggestion path, and the run receives the
            // server's base URL under LAUNCHER_WEB_BASE.
            using var web = new WebServerSession(Directory.CreateTempSubdirectory("web").FullName);
            web.Serve("suggestqueries.google.com/complete/search",
                "<toplevel><CompleteSuggestion><suggestion data=\"mail login\"/></CompleteSuggestion><CompleteSuggestion><suggestion data=\"mail merge\"/></CompleteSuggestion></toplevel>");
            // The one-second waits leave time for suggestions to arrive before the dump.
            var output = HostSession.Run(device, new Dictionary<string, string> { ["LAUNCHER_WEB_BASE"] = web.BaseUrl },
                "tap CortanaButton", "type searchEditText ma", "wait 1000", "dump", "tap \"mail merge\"", "tap \"Search with Bing\"",
                "tap voiceSearchButton", "tap closeButton", "tap CortanaButton", "dump",
                "tap searchSettingsButton", "tap \"Show suggestions\"", "tap \"Clear search history\"", "tap CortanaButton",
                "type searchEditText ma", "wait 1000", "dump", "tap moveDotsButton", "tap rightButton2", "tap closeDialog2");
            string panel = Between(output[4], "#SearchDialog", "#searchEditTextLayout");
            Assert.Contains("#label1 \"Mail\"", panel);
            Assert.DoesNotContain("\"Camera\"", panel);
            Assert.Contains("\"mail login\"", panel);
            // The tapped suggestion becomes the query, with its space encoded as %20 in the Bing
            // URL.
            Assert.Contains("intent: android.intent.action.VIEW https://www.bing.com/search?q=mail%20merge", output[6]);
            Assert.Contains("intent: android.intent.action.VOICE_COMMAND", output[7]);
            // The earlier "mail merge" search now appears as a history shortcut.
            Assert.Contains("#shortcutDescription \"mail merge\"", Between(output[10], "#querySuggestionsContainer", "#searchEditTextLayout"));
            // Suggestions off and history cleared: nothing is offered.
            Assert.DoesNotContain("#shortcutDescription", Between(output[17], "#querySuggestionsLayout", "#searchEditTextLayout"));
            // searchViewWidth is the value saved after the move dialog's taps at the end of the
            // script.
            Assert.Equal(362, (int)Settings(device)["searchViewWidth"]);
        }

        [Fact]
        public void SearchHistoryDropsTheOldest25WhenOver300AndKeepsOneOfEachWord()
        {
            string device = HostSession.NewDevice(Apps);
            // This builds 301 entries, q1 through q301, one over the limit.
            var history = Enumerable.Range(1, 301).Select(i => "q" + i).ToList();
            WriteAgnosticSettings(device, new JsonObject { ["searchHistory"] = new JsonArray(history.Select(h => (JsonNode)h).ToArray()) });
            // The spaces around " q300 " are expected to be trimmed, and the final empty search is
            // expected to save nothing.
            HostSession.Run(device, "tap CortanaButton", "type searchEditText  q300 ", "tap \"Search with Google\"",
                "type searchEditText news", "tap \"Search with Google\"", "type searchEditText ", "tap \"Search with Google\"");
            var saved = ((JsonArray)AgnosticSettings(device)["searchHistory"]).Select(n => (string)n).ToList();
            // Worked example: q1 to q25 are dropped, q300 moves from its old place to the end,
            // then news is added. The result is q26 to q301 without q300, then q300, then news,
            // for 277 entries.
            Assert.Equal(history.Skip(25).Where(h => h != "q300").Append("q300").Append("news"), saved);
        }

        // An app that answers the voice command.
        static void Apps_AddVoiceAssistant(string device)
        {
            // apps.json is a JSON array of app entries, and the new entry gives the voice button a
            // VOICE_COMMAND target.
            string apps = Path.Combine(device, "apps.json");
            var list = JsonNode.Parse(File.ReadAllText(apps)).AsArray();
            list.Add(new JsonObject { ["package"] = "com.example.assistant", ["activity"] = "com.example.assistant.Main", ["label"] = "Assistant", ["actions"] = new JsonArray("android.intent.action.VOICE_COMMAND") });
            File.WriteAllText(apps, list.ToJsonString());
        }

        static string PrefsFile(string device) => Path.Combine(device, "data", "shared_prefs", "MainActivity.json");

        /// <summary>
        /// The prefs file holds "settings" as a JSON string, so it is parsed twice.
        /// </summary>
        static JsonNode Settings(string device) => JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(PrefsFile(device)))["settings"]);

        static JsonNode AgnosticSettings(string device) => JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(PrefsFile(device)))["agnosticSettings"]);

        static void WriteAgnosticSettings(string device, JsonObject settings)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PrefsFile(device)));
            // The whole prefs file is replaced with only agnosticSettings, encoded as a string to
            // match what AgnosticSettings parses.
            File.WriteAllText(PrefsFile(device), new JsonObject { ["agnosticSettings"] = settings.ToJsonString() }.ToJsonString());
        }

        /// <summary>The part of a dump from start up to end (or to its end).</summary>
        static string Between(string text, string start, string end)
        {
            // Fails with the full dump if the start marker is missing. The end marker is searched
            // only after the start marker, and if it is absent the rest of the text is returned.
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
        /// <summary>
        /// Both test classes name this collection, so xUnit never runs their tests in parallel with
        /// each other.
        /// </summary>
        public const string Name = "in-process launcher";

        /// <summary>Starts the launcher on the device (null: the one running), runs the commands; element i is what
        /// command i printed (element 0 the start), with what the app sent out meanwhile.</summary>
        public static List<string> Run(string device, params string[] commands)
        {
            var blocks = new List<string>();
            // Remembering the log length lets each block take only the entries sent since the
            // previous block.
            int sent = Device.SentLog.Count;
            // With a null device, the commands go to the launcher that is already running.
            if (device != null)
                Assert.True(LauncherHost.Program.Start(device, out string error) != null, error);
            // The prepended null produces block 0, which holds only what was sent during start.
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
                        // A failing command is recorded in its block rather than ending the test.
                        // The script goes on, and Settle still runs.
                        writer.WriteLine("error: " + e.Message);
                    }
                    LauncherHost.Program.Settle();
                }
                var log = Device.SentLog;
                // The block is the command's printed text followed by the newly sent entries, one
                // per line.
                blocks.Add(writer + string.Join("\n", log.Skip(sent)));
                sent = log.Count;
            }
            return blocks;
        }

        /// <summary>
        /// Runs ActivityThread.Stop on the main thread.
        /// </summary>
        public static void Stop() => MainThread.Run(ActivityThread.Stop);
    }
}
