using System.Globalization;
using System.Text.Json.Nodes;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // J3-J13, J56-J58: system hooks, outside web services, help, lock and power menu, each from the host's start.
    public class SystemTests
    {
        const string Apps = "[{\"package\":\"com.example.mail\",\"activity\":\"com.example.mail.Main\",\"label\":\"Mail\",\"shortcuts\":[{\"id\":\"compose\",\"label\":\"Compose\"},{\"id\":\"inbox\",\"label\":\"Inbox\"}]},"
            + "{\"package\":\"com.example.camera\",\"activity\":\"com.example.camera.Main\",\"label\":\"Camera\"}]";

        static string NewDevice(string deviceJson = null)
        {
            string device = HostSession.NewDevice();
            File.WriteAllText(Path.Combine(device, "apps.json"), Apps);
            if (deviceJson != null)
                File.WriteAllText(Path.Combine(device, "device.json"), deviceJson);
            return device;
        }

        static string PrefsFile(string device) => Path.Combine(device, "data", "shared_prefs", "MainActivity.json");

        static JsonNode Prefs(string device) => JsonNode.Parse(File.ReadAllText(PrefsFile(device)));

        static void EditPrefs(string device, Action<JsonObject> edit)
        {
            var prefs = Prefs(device).AsObject();
            edit(prefs);
            File.WriteAllText(PrefsFile(device), prefs.ToJsonString());
        }

        static JsonNode Setting(string device, string key, string name) => JsonNode.Parse(Prefs(device)[key].GetValue<string>())[name];

        static int Count(string text, string part) => text.Split(part).Length - 1;

        [Fact]
        public void DefaultLauncherPromptIsAskedOnceAndThePowerMenuOpensTheHomeSettings()
        {
            string device = NewDevice();
            var first = HostSession.Run(device, "tap cancel_button");
            Assert.Contains("dialog: ConfirmationDialog", first[0]);
            Assert.DoesNotContain("HOME_SETTINGS", first[1]);

            var second = HostSession.Run(device, "dump", "tap WindowsFontIconButton", "tap powerButton", "tap \"Change launcher\"");
            Assert.DoesNotContain("dialog:", second[0]);
            Assert.DoesNotContain("Make this launcher the default", second[1]);
            Assert.Contains("intent: android.settings.HOME_SETTINGS", second[4]);

            var answered = HostSession.Run(NewDevice(), "tap ok_button");
            Assert.Contains("intent: android.settings.HOME_SETTINGS", answered[1]);
        }

        [Fact]
        public void RestartKeepsTheLayoutAndResetDropsTheSettingsButKeepsTheDeviceId()
        {
            string device = NewDevice();
            var output = HostSession.Run(device, "tap cancel_button", "key ctrl+P", "tap \"Gestures\"", "tap \"Enable gestures\"",
                "tap \"Launcher\"", "tap resetLauncherSettingsButton", "tap cancel_button", "tap close_button",
                "tap WindowsFontIconButton", "tap powerButton", "tap \"Restart launcher\"", "dump");
            Assert.Contains("startService", output[11]);
            Assert.Contains("\"This PC\"", output[12]);
            Assert.True(Setting(device, "settings", "enableGestures").GetValue<bool>());
            string deviceId = Prefs(device)["deviceId"].GetValue<string>();

            output = HostSession.Run(device, "key ctrl+P", "tap \"Launcher\"", "tap resetLauncherSettingsButton", "tap ok_button");
            Assert.Contains("dialog: ConfirmationDialog", output[3]);
            Assert.Contains("startService", output[4]);
            Assert.False(Setting(device, "settings", "enableGestures")?.GetValue<bool>() ?? false);
            Assert.Equal(deviceId, Prefs(device)["deviceId"].GetValue<string>());
        }

        [Fact]
        public void PinnedShortcutsAreAcceptedOnceAtTheNextCreationAndLaunch()
        {
            string device = NewDevice();
            var output = HostSession.Run(device, "tap cancel_button", "pin com.example.mail compose", "dump",
                "tap WindowsFontIconButton", "tap powerButton", "tap \"Restart launcher\"", "pin com.example.mail inbox",
                "tap WindowsFontIconButton", "tap powerButton", "tap \"Restart launcher\"", "tap \"Compose\"", "dump");
            Assert.DoesNotContain("\"Compose\"", output[3]);
            Assert.Contains("intent: shortcut com.example.mail/compose", output[11]);
            Assert.Equal(1, Count(output[12], "\"Compose\""));
            Assert.Equal(1, Count(output[12], "\"Inbox\""));
        }

        [Fact]
        public void InstallAndUninstallRefreshTheAppListsAndRemoveTheUninstalledAppsIcons()
        {
            string device = NewDevice();
            HostSession.Run(device, "tap cancel_button");
            EditPrefs(device, prefs => prefs["desktopApps"].AsArray().Add(
                "{\"x\":2,\"y\":1,\"desktopId\":0,\"packageName\":\"com.example.camera\",\"label\":\"Camera\",\"type\":0,\"name\":\"com.example.camera.Main\"}"));

            var output = HostSession.Run(device, "dump", "install com.example.notes \"Notes\"", "uninstall com.example.camera",
                "wait 3500", "dump", "tap WindowsFontIconButton", "dump");
            Assert.Contains("\"Camera\"", output[1]);
            Assert.DoesNotContain("\"Camera\"", output[5]);
            Assert.Contains("\"Notes\"", output[7]);
            Assert.Contains("\"Mail\"", output[7]);
            Assert.DoesNotContain("\"Camera\"", output[7]);
            Assert.DoesNotContain("com.example.camera", Prefs(device)["desktopApps"].ToJsonString());
        }

        [Fact]
        public void PowerBroadcastsShowToastsAndOtherAlertsShowNone()
        {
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
            Assert.DoesNotContain("review:", HostSession.Run(device, "wait 300")[0]);
            EditPrefs(device, prefs => prefs["timeOfInstall"] = DateTime.UtcNow.AddDays(-16).ToString(CultureInfo.InvariantCulture));
            var output = HostSession.Run(device, "wait 300");
            Assert.Contains("review: in-app review flow shown", output[0] + output[1]);
        }
    }
}
