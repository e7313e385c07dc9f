/*
 * Drives the launcher through HostSession for each system feature: a test builds a device folder,
 * runs a command script in one or more host starts, and checks the output blocks, where block 0 is
 * what the start printed and block i what command i printed. Between starts, tests read or rewrite
 * data/shared_prefs/MainActivity.json to set up or check saved state; some entries there hold JSON
 * text nested inside the prefs object. Web-backed tests point the host at a local WebServerSession
 * through LAUNCHER_WEB_BASE. Some tests build MainActivity objects in this process without
 * starting them, and AboutPanelTests runs the launcher in-process inside the InProcessLauncher
 * collection.
 */
using System.Globalization;
using System.Text.Json.Nodes;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // System hooks, outside web services, help, lock and power menu, each from the host's start.
    public class SystemTests
    {
        /// <summary>
        /// Mail carries two shortcuts, compose and inbox, which the "pin com.example.mail ..."
        /// commands refer to by id; Camera has none.
        /// </summary>
        const string Apps = "[{\"package\":\"com.example.mail\",\"activity\":\"com.example.mail.Main\",\"label\":\"Mail\",\"shortcuts\":[{\"id\":\"compose\",\"label\":\"Compose\"},{\"id\":\"inbox\",\"label\":\"Inbox\"}]},"
            + "{\"package\":\"com.example.camera\",\"activity\":\"com.example.camera.Main\",\"label\":\"Camera\"}]";

        /// <summary>
        /// HostSession.NewDevice is called with no apps only to get the folder; apps.json is then
        /// overwritten with Apps so the shortcuts are present. device.json is written only when
        /// given, so a null argument leaves the host with no device description file.
        /// </summary>
        static string NewDevice(string deviceJson = null)
        {
            string device = HostSession.NewDevice();
            File.WriteAllText(Path.Combine(device, "apps.json"), Apps);
            if (deviceJson != null)
                File.WriteAllText(Path.Combine(device, "device.json"), deviceJson);
            return device;
        }

        /// <summary>
        /// The same prefs file the host writes on a start, so it exists only after a first Run on
        /// this device.
        /// </summary>
        static string PrefsFile(string device) => Path.Combine(device, "data", "shared_prefs", "MainActivity.json");

        static JsonNode Prefs(string device) => JsonNode.Parse(File.ReadAllText(PrefsFile(device)));

        /// <summary>
        /// Reads, edits in memory and writes back the whole prefs object, so an edit only takes
        /// effect at the next host start, which reads the file.
        /// </summary>
        static void EditPrefs(string device, Action<JsonObject> edit)
        {
            var prefs = Prefs(device).AsObject();
            edit(prefs);
            File.WriteAllText(PrefsFile(device), prefs.ToJsonString());
        }

        /// <summary>
        /// Entries such as "settings" and "agnosticSettings" hold a JSON object serialized as a
        /// string, so the string is parsed again before reading name. A missing key gives null, and
        /// so does a missing name inside it, which is why callers use ?. where a reset may drop the
        /// value.
        /// </summary>
        static JsonNode Setting(string device, string key, string name) =>
            Prefs(device)[key] is JsonNode json ? JsonNode.Parse(json.GetValue<string>())[name] : null;

        /// <summary>
        /// Counts occurrences by splitting: "a\"Compose\"b" splits into 2 pieces, giving 1; text
        /// without the part stays in 1 piece, giving 0.
        /// </summary>
        static int Count(string text, string part) => text.Split(part).Length - 1;

        [Fact]
        public void DefaultLauncherPromptIsAskedOnceAndThePowerMenuOpensTheHomeSettings()
        {
            // The first start shows the prompt in block 0; declining it must not open the home
            // settings.
            string device = NewDevice();
            var first = HostSession.Run(device, "tap cancel_button");
            Assert.Contains("dialog: ConfirmationDialog", first[0]);
            Assert.DoesNotContain("HOME_SETTINGS", first[1]);

            // A second start on the same device must not show the prompt again; index 4 is the tap
            // on "Change launcher", the fourth command.
            var second = HostSession.Run(device, "dump", "tap WindowsFontIconButton", "tap powerButton", "tap \"Change launcher\"");
            Assert.DoesNotContain("dialog:", second[0]);
            Assert.DoesNotContain("Make this launcher the default", second[1]);
            Assert.Contains("intent: android.settings.HOME_SETTINGS", second[4]);

            // A fresh device where the prompt is accepted opens the home settings at once, as
            // block 1.
            var answered = HostSession.Run(NewDevice(), "tap ok_button");
            Assert.Contains("intent: android.settings.HOME_SETTINGS", answered[1]);
        }

        [Fact]
        public void RestartKeepsTheLayoutAndResetDropsTheSettingsButKeepsTheDeviceId()
        {
            string device = NewDevice();
            // Enabling gestures, then cancelling the reset dialog, keeps the setting; "Restart
            // launcher" is command 11, so its block must show startService, and the dump after it,
            // block 12, the desktop.
            var output = HostSession.Run(device, "tap cancel_button", "key ctrl+P", "tap \"Gestures\"", "tap \"Enable gestures\"",
                "tap \"Launcher\"", "tap resetLauncherSettingsButton", "tap cancel_button", "tap close_button",
                "tap WindowsFontIconButton", "tap powerButton", "tap \"Restart launcher\"", "dump");
            Assert.Contains("startService", output[11]);
            Assert.Contains("\"This PC\"", output[12]);
            // The restart must have kept the enabled gesture setting, proving the cancelled reset
            // did nothing.
            Assert.True(Setting(device, "settings", "enableGestures").GetValue<bool>());
            string deviceId = Prefs(device)["deviceId"].GetValue<string>();

            // Here the reset dialog is confirmed: block 3 is the dialog, block 4 the confirm.
            // Gestures must then be off or gone, while deviceId survives the reset unchanged.
            output = HostSession.Run(device, "key ctrl+P", "tap \"Launcher\"", "tap resetLauncherSettingsButton", "tap ok_button");
            Assert.Contains("dialog: ConfirmationDialog", output[3]);
            Assert.Contains("startService", output[4]);
            Assert.False(Setting(device, "settings", "enableGestures")?.GetValue<bool>() ?? false);
            Assert.Equal(deviceId, Prefs(device)["deviceId"].GetValue<string>());
        }

        [Fact]
        public void PinnedShortcutsShowOnTheRunningDesktopAtOnceStayOnceAfterARestartAndLaunch()
        {
            string device = NewDevice();
            // The shortcut is pinned while the launcher runs, tapped, and after a restart a second
            // one is pinned, so the last dump checks that the earlier pin was neither lost nor
            // duplicated by the restart.
            var output = HostSession.Run(device, "tap cancel_button", "pin com.example.mail compose", "dump", "tap \"Compose\"",
                "tap WindowsFontIconButton", "tap powerButton", "tap \"Restart launcher\"", "pin com.example.mail inbox", "dump");
            Assert.Equal(1, Count(output[3], "\"Compose\""));
            Assert.Contains("intent: shortcut com.example.mail/compose", output[4]);
            Assert.Equal(1, Count(output[9], "\"Compose\""));
            Assert.Equal(1, Count(output[9], "\"Inbox\""));
        }

        [Fact]
        public void InstallAndUninstallRefreshTheAppListsAndRemoveTheUninstalledAppsIcons()
        {
            string device = NewDevice();
            // A third app, com.example.cam, is listed whose package is a prefix of Camera's.
            File.WriteAllText(Path.Combine(device, "apps.json"), Apps.TrimEnd(']') + ",{\"package\":\"com.example.cam\",\"activity\":\"com.example.cam.Main\",\"label\":\"Cam\"}]");
            HostSession.Run(device, "tap cancel_button");
            // The prefs are only written by the first start, so Camera's desktop icon is added
            // after it and read by the next start.
            EditPrefs(device, prefs => prefs["desktopApps"].AsArray().Add(
                "{\"x\":2,\"y\":1,\"desktopId\":0,\"packageName\":\"com.example.camera\",\"label\":\"Camera\",\"type\":0,\"name\":\"com.example.camera.Main\"}"));

            // An app whose package is the start of Camera's leaves Camera's icon in place.
            var output = HostSession.Run(device, "dump", "uninstall com.example.cam", "wait 3500", "dump", "install com.example.notes \"Notes\"",
                "uninstall com.example.camera", "wait 3500", "dump", "tap WindowsFontIconButton", "dump");
            // Blocks 1, 4, 8 and 10 are the dumps: before any change, after uninstalling
            // com.example.cam, after installing Notes and uninstalling Camera, and with the start
            // menu open. Camera must survive the prefix-sharing uninstall and vanish only after
            // its own.
            Assert.Contains("\"Camera\"", output[1]);
            Assert.Contains("\"Camera\"", output[4]);
            Assert.DoesNotContain("\"Camera\"", output[8]);
            Assert.Contains("\"Notes\"", output[10]);
            Assert.Contains("\"Mail\"", output[10]);
            Assert.DoesNotContain("\"Camera\"", output[10]);
            // The uninstalled app's entry must also be gone from the saved desktop, not only from
            // the screen.
            Assert.DoesNotContain("com.example.camera", Prefs(device)["desktopApps"].ToJsonString());
        }

        [Fact]
        public void PowerBroadcastsShowToastsAndOtherAlertsShowNone()
        {
            // Block i answers broadcast i: the two power broadcasts each show a toast, the
            // low-battery one shows none.
            var output = HostSession.Run(NewDevice(), "broadcast android.intent.action.ACTION_POWER_CONNECTED",
                "broadcast android.intent.action.ACTION_POWER_DISCONNECTED", "broadcast android.intent.action.BATTERY_LOW");
            Assert.Contains("toast: Device is charging", output[1]);
            Assert.Contains("toast: Power disconnected", output[2]);
            Assert.DoesNotContain("toast:", output[3]);
        }

        [Fact]
        public void ReviewFlowRunsOnlyFifteenDaysAfterInstall()
        {
            string device = NewDevice();
            // On a fresh install the flow is not shown even after waiting.
            Assert.DoesNotContain("review:", HostSession.Run(device, "wait 300")[0]);
            // timeOfInstall is moved sixteen days back, one more than the fifteen the test name
            // gives, so the next start is past the threshold. The line may be printed during the
            // start or during the wait, so both blocks are joined.
            EditPrefs(device, prefs => prefs["timeOfInstall"] = DateTime.UtcNow.AddDays(-16).ToString(CultureInfo.InvariantCulture));
            var output = HostSession.Run(device, "wait 300");
            Assert.Contains("review: in-app review flow shown", output[0] + output[1]);
        }

        /// <summary>
        /// Redirects the host's web requests to the local server for one Run.
        /// </summary>
        static Dictionary<string, string> Env(WebServerSession web) => new Dictionary<string, string> { ["LAUNCHER_WEB_BASE"] = web.BaseUrl };

        /// <summary>
        /// The path under which the local server records mail posts; tests filter web.Posts by it.
        /// </summary>
        const string Mail = "api.sendgrid.com/v3/mail/send";

        /// <summary>
        /// A MainActivity built in this process without a start: it gets the stub context and its
        /// own LocalStorageService, so services that read storage can run against it.
        /// </summary>
        sealed class UnstartedActivity : MainActivity
        {
            public UnstartedActivity()
            {
                AttachBaseContext(Android.Stub.ContextImpl.Instance);
                LocalStorageService = new Services.LocalStorageService(this);
            }
        }

        /// <summary>
        /// Uses the launcher's version check with the address overridden to point at the local
        /// server; the store link is null as these checks never open it.
        /// </summary>
        sealed class VersionCheck : Services.GooglePlayCoreServiceBase
        {
            readonly string url;

            public VersionCheck(MainActivityBase activity, string url) : base(activity) => this.url = url;

            protected override string LauncherVersionExternalUrl() => url;

            protected override string PlaystoreLauncherLink() => null;
        }

        [Fact]
        public async Task UpdateCheckFlagsOnlyAServedVersionAboveTheManifestsVersionWhichTheStartOffers()
        {
            using var web = new WebServerSession(Directory.CreateTempSubdirectory("web").FullName);
            // Three served files and one unserved name, each checked in turn against the same
            // activity.
            web.Serve("v/newer.json", "{\"version\":11}");
            web.Serve("v/same.json", "{\"version\":10}");
            web.Serve("v/broken.json", "not json");
            var activity = new UnstartedActivity();
            // Only a served version of 11 sets IsLauncherVersionOld; 10 counts as not newer, and
            // unparsable content or a missing file both leave the flag false.
            foreach (var (name, old) in new[] { ("newer", true), ("same", false), ("broken", false), ("missing", false) })
            {
                var check = new VersionCheck(activity, $"{web.BaseUrl}/v/{name}.json");
                await check.CheckIfLauncherRequiresUpdateAsync();
                Assert.True(old == check.IsLauncherVersionOld, name);
            }

            // From the start: a newer served version shows the update dialog once, whose Ok opens the store; an equal one shows none.
            string device = NewDevice();
            // A first start answers the default launcher prompt so that it does not appear in the
            // starts below.
            HostSession.Run(device, "tap cancel_button");
            var environment = new Dictionary<string, string> { ["LAUNCHER_WEB_BASE"] = web.BaseUrl };
            // The file is served under a path that begins with the host name of the launcher's
            // version address.
            web.Serve("www.talmerex.com/launcherversion.json", "{\"version\":11}");
            // Block 2 is the dump after the wait, which must hold exactly one update dialog; block
            // 3 is the Ok tap opening the store, block 4 the dump after it.
            var output = HostSession.Run(device, environment, "wait 2000", "dump", "tap ok_button", "dump");
            Assert.Equal(1, Count(output[2], "#dialogTitle \"Update available\""));
            Assert.Contains("intent: android.intent.action.VIEW https://play.google.com/store/apps/details?id=com.TalmeRex.Launcher.WinX", output[3]);
            Assert.DoesNotContain("#dialogTitle", output[4]);
            // Serving version 10 afterwards must produce no dialog at the next start.
            web.Serve("www.talmerex.com/launcherversion.json", "{\"version\":10}");
            Assert.DoesNotContain("#dialogTitle", HostSession.Run(device, environment, "wait 2000", "dump")[2]);
        }

        [Fact]
        public void AnnouncementsArePostedAtMostOncePerTenDaysAndOnlyNewerOnes()
        {
            using var web = new WebServerSession(Directory.CreateTempSubdirectory("web").FullName);
            string feed = "www.launcher.example/launcherNotifications.json";
            // The feed holds ids 1 and 3 and asks for a success mail.
            web.Serve(feed, "{\"notifications\":[{\"id\":1,\"title\":\"Hello\",\"message\":\"First\"},{\"id\":3,\"title\":\"New look\",\"message\":\"Try it\"}],\"sendSuccessEmail\":true}");
            string device = NewDevice();
            // All blocks are joined because the notifications may be posted during the start or
            // during the wait.
            string first = string.Concat(HostSession.Run(device, Env(web), "wait 800"));
            Assert.Contains("notification: Hello | First", first);
            Assert.Contains("notification: New look | Try it", first);
            Assert.Contains(web.Posts(Mail), post => post.Contains("Read notification data Success"));
            // The highest posted id, 3, is stored as the latest seen.
            Assert.Equal(3, Setting(device, "agnosticSettings", "latestNotificationId").GetValue<int>());

            // This feed adds id 4, but the previous fetch was moments ago, so nothing is posted
            // within the ten-day interval.
            web.Serve(feed, "{\"notifications\":[{\"id\":3,\"title\":\"New look\",\"message\":\"Try it\"},{\"id\":4,\"title\":\"Tips\",\"message\":\"Press Ctrl+S\"}]}");
            Assert.DoesNotContain("notification:", string.Concat(HostSession.Run(device, Env(web), "wait 800")));

            EditPrefs(device, prefs =>
            {
                var agnostic = JsonNode.Parse(prefs["agnosticSettings"].GetValue<string>());
                // Backdating the last fetch by eleven days passes the interval; the next start
                // posts id 4 only, since id 3 is not above the stored 3.
                agnostic["launcherNotificationsLastFetchedDateTimeUtc"] = DateTime.UtcNow.AddDays(-11).ToString("o");
                prefs["agnosticSettings"] = agnostic.ToJsonString();
            });
            string third = string.Concat(HostSession.Run(device, Env(web), "wait 800"));
            Assert.Contains("notification: Tips | Press Ctrl+S", third);
            Assert.DoesNotContain("New look", third);
        }

        [Fact]
        public void StoredCrashAndHandledErrorsAreMailedAtTheNextStart()
        {
            using var web = new WebServerSession(Directory.CreateTempSubdirectory("web").FullName);
            string device = NewDevice();
            // A clean start on this device sends no mail.
            HostSession.Run(device, Env(web), "tap cancel_button");
            Assert.Empty(web.Posts(Mail));
            EditPrefs(device, prefs =>
            {
                // A stored crash message and an unreadable desktop entry are planted for the next
                // start.
                prefs["AppCrashMessage"] = "Time: x\r\nError: Unhandled Exception\r\nSystem.Exception: boom at start";
                prefs["desktopApps"].AsArray().Add("{broken");
            });

            HostSession.Run(device, Env(web), "wait 800");
            var posts = web.Posts(Mail);
            // Both the crash report, with its text and the launcher version, and the failure to
            // load the broken entry are mailed.
            Assert.Contains(posts, post => post.Contains("Crash report") && post.Contains("boom at start") && post.Contains("Launcher Version = 1.0"));
            Assert.Contains(posts, post => post.Contains("Loading App={broken"));
            // The stored crash message is emptied once it has been sent.
            Assert.Equal("", Prefs(device)["AppCrashMessage"].GetValue<string>());

            HostSession.Run(device, Env(web), "wait 800");
            // After a further start there is still exactly one crash report among the posts, so
            // the emptied message was not sent again.
            Assert.Single(web.Posts(Mail), post => post.Contains("Crash report"));
        }

        [Fact]
        public void AnUnhandledExceptionIsStoredForTheNextStart()
        {
            var activity = new UnstartedActivity();
            // The handler only catches the exception while it is in scope, so the exception is
            // raised inside the using.
            using (new Utility.ExceptionHandler(activity))
                Android.Runtime.AndroidEnvironment.RaiseUnhandled(new InvalidOperationException("boom in a click"));
            string stored = activity.LocalStorageService.AppCrashMessageFromLastRun;
            Assert.Contains("Error: Unhandled Exception", stored);
            Assert.Contains("boom in a click", stored);
        }

        [Fact]
        public void KeyboardShortcutsOpenTheirPanelsWindowsAndScreens()
        {
            // Block indices follow command positions: each dump comes right after its shortcut,
            // BACK closes the panel before the next one, and "key S" without ctrl must leave the
            // start menu closed in block 17.
            var output = HostSession.Run(NewDevice(), "tap cancel_button", "key ctrl+F", "dump", "key BACK", "key ctrl+S", "dump", "key BACK",
                "key ctrl+M", "dump", "key BACK", "key ctrl+W", "dump", "key BACK", "key ctrl+I", "key ctrl+T", "key S", "dump",
                "key ctrl+H", "wait 1000", "dump", "key ctrl+P", "wait 1000", "dump", "key ctrl+N", "dump");
            Assert.Contains("#SearchDialog", output[3]);
            Assert.Contains("#StartMenu_X_Win10", output[6]);
            Assert.Contains("#NotificationOverlayMenu", output[9]);
            Assert.Contains("#AppWidgetLayout", output[12]);
            Assert.Contains("intent: android.settings.SETTINGS", output[14]);
            Assert.Contains("intent: android.intent.action.PICK_ACTIVITY", output[15]);
            Assert.DoesNotContain("#StartMenu_X_Win10", output[17]);
            Assert.Contains(" Help\"", output[20]);
            Assert.Contains(" Personalize\"", output[23]);
            Assert.Contains("\"New folder\"", output[25]);

            // Gamepad: a shoulder button right-clicks the view under the mouse pointer (the icon's long-press menu),
            // as a mouse Back does, A clicks it; a keyboard Back closes the menu.
            output = HostSession.Run(NewDevice(), "tap cancel_button", "hover \"This PC\"", "key BUTTON_L1", "key BACK",
                "hover \"Recycle bin\"", "key mouse+BACK", "dump", "key BACK", "dump", "hover \"Recycle bin\"", "key BUTTON_A", "dump");
            Assert.Contains("| Remove from desktop |", output[3]);
            Assert.Contains("| Remove from desktop |", output[6]);
            Assert.Contains("window: PopupWindow", output[7]);
            Assert.DoesNotContain("window: PopupWindow", output[9]);
            Assert.Contains("WindowsViewLayout", output[12]);
        }

        [Fact]
        public void GesturesActOnlyWhenEnabled()
        {
            // The first up-left swipe, while gestures are off, must not open the start menu; after
            // enabling, swipes open the start menu, the notification overlay and the vertical
            // taskbar, and the double tap asks for device admin rights.
            var output = HostSession.Run(NewDevice(), "tap cancel_button", "swipe up left", "dump", "key ctrl+P", "tap \"Gestures\"",
                "tap \"Enable gestures\"", "tap close_button", "swipe up left", "dump", "key BACK", "swipe up right", "dump", "key BACK",
                "swipe down left", "dump", "doubletap pagerdesktop");
            Assert.DoesNotContain("#StartMenu_X_Win10", output[3]);
            Assert.Contains("#StartMenu_X_Win10", output[9]);
            Assert.Contains("#NotificationOverlayMenu", output[12]);
            Assert.Contains("#windowsTaskBarVertical", output[15]);
            Assert.Contains("toast: To lock the screen, allow the launcher as a device admin.", output[16]);
        }

        [Fact]
        public void FoldStatesFromTheDeviceReachTheFoldableSettingsPage()
        {
            // device.json sets the starting fold state; the fold commands then change it while the
            // foldable settings page is open.
            string device = NewDevice("{\"fold\":{\"state\":\"half_opened\",\"occlusion\":\"full\",\"orientation\":\"vertical\",\"bounds\":[530,0,550,1920]}}");
            var output = HostSession.Run(device, "tap cancel_button", "key ctrl+P", "tap \"Foldable device\"", "fold flat", "dump",
                "fold half_opened", "dump", "fold closed", "dump", "tap \"Enable front screen independence\"");
            // The fold type stored from the device description is checked as the value 2.
            Assert.Equal(2, Setting(device, "agnosticSettings", "deviceFoldType").GetValue<int>());
            // Blocks 5, 7 and 9 are the dumps after each fold command, whose state labels must
            // follow the device.
            Assert.Contains("\"Fully open\"", output[5]);
            Assert.Contains("\"Half open\"", output[7]);
            Assert.Contains("\"Closed\"", output[9]);
            Assert.False(Setting(device, "agnosticSettings", "enableFrontScreenIndependence").GetValue<bool>());
        }

        [Fact]
        public void HelpWindowListsItsEntriesExpandsAnswersAndOpensVideos()
        {
            // The answer text must be hidden in the list and shown only after its question is
            // tapped; the last tap opens a video link.
            var output = HostSession.Run(NewDevice(), "tap cancel_button", "key ctrl+H", "dump", "tap \"How do I hide an app?\"", "dump", "tap \"Introduction\"");
            Assert.Contains("\"How do I move the taskbar?\"", output[3]);
            Assert.DoesNotContain("Hidden apps are listed", output[3]);
            Assert.Contains("Hidden apps are listed under Personalize, Apps.", output[5]);
            Assert.Contains("intent: android.intent.action.VIEW https://youtu.be/", output[6]);
        }

        [Fact]
        public void LockNeedsDeviceAdminAndLocksOnceTheUserAgrees()
        {
            // Lock is tried three times: first it only explains and shows the admin page, then
            // after a CANCELED result it still is not allowed, and only after an OK result does
            // the third try lock.
            var output = HostSession.Run(NewDevice(), "tap cancel_button", "tap WindowsFontIconButton", "tap powerButton", "tap \"Lock device\"",
                "dump", "tap \"Make me admin\"", "result CANCELED", "tap WindowsFontIconButton", "tap powerButton", "tap \"Lock device\"",
                "tap \"Make me admin\"", "result OK", "tap WindowsFontIconButton", "tap powerButton", "tap \"Lock device\"", "dump");
            Assert.Contains("toast: To lock the screen", output[4]);
            Assert.Contains("#makeMeAdminSwitch", output[5]);
            Assert.Contains("intent: android.app.action.ADD_DEVICE_ADMIN", output[6]);
            Assert.Contains("toast: To lock the screen", output[10]);
            Assert.Contains("intent: android.app.action.ADD_DEVICE_ADMIN", output[11]);
            Assert.Contains("intent: lock screen", output[15]);
        }

        [Fact]
        public void PowerMenuHidesMissingScreensAndRunsEachItem()
        {
            // Airplane mode settings and home settings are reported missing, so no default
            // launcher prompt appears at the start and the script taps no cancel button.
            string device = NewDevice("{\"missingActivities\":[\"android.settings.AIRPLANE_MODE_SETTINGS\",\"android.settings.HOME_SETTINGS\"]}");
            var output = HostSession.Run(device, "tap WindowsFontIconButton", "tap powerButton", "tap \"Airplane mode\"", "tap powerButton",
                "tap \"Do not disturb\"", "tap powerButton", "tap \"Restart launcher\"");
            Assert.DoesNotContain("dialog: ConfirmationDialog", output[0]);
            // Block 2 is the opened power menu, which keeps "Airplane mode" but drops "Change
            // launcher"; the airplane item falls back to the wireless settings.
            Assert.Contains("Airplane mode", output[2]);
            Assert.DoesNotContain("Change launcher", output[2]);
            Assert.Contains("intent: android.settings.WIRELESS_SETTINGS", output[3]);
            Assert.Contains("system: interruption filter Priority", output[5]);
            Assert.Contains("startService", output[7]);
        }
    }
    // The About panel, opened from the start menu's power button, "Power options".
    [Collection(InProcessLauncher.Name)]
    public class AboutPanelTests
    {
        [Fact]
        public void AboutPanelButtonsOpenTheStoreShareCommunityHelpAndUninstall()
        {
            // Stop runs in finally so a failed assertion does not leave the in-process launcher
            // running for the next test in the collection.
            try
            {
                // The apps of the other in-process tests: the app keeps its app list in static fields across starts.
                InProcessLauncher.Run(HostSession.NewDevice(StartMenuTests.Apps), "tap cancel_button", "tap WindowsFontIconButton", "tap powerButton",
                    "tap \"Power options\"");
                // A null device continues the launcher already running from the previous Run;
                // index 6 is the Ok that confirms uninstalling, index 8 the dump after the help
                // button.
                var output = InProcessLauncher.Run(null, "tap reviewAppButton", "tap shareLauncherButton", "tap redditButton", "tap facebookButton",
                    "tap uninstallLauncherButton", "tap ok_button", "tap helpButton", "dump");
                Assert.Contains("https://play.google.com/store/apps/details?id=com.TalmeRex.Launcher.WinX", output[1]);
                Assert.Contains("SEND", output[2]);
                Assert.Contains("reddit.com", output[3]);
                Assert.Contains("facebook.com", output[4]);
                Assert.Contains("UNINSTALL", output[6]);
                Assert.Contains(" Help\"", output[8]);
            }
            finally
            {
                InProcessLauncher.Stop();
            }
        }
    }
}
