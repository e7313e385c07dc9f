/*
 * Drives the taskbar and its flyouts by running the host on device folders whose device.json, from
 * Taskbar.DeviceJson, describes battery, Wi-Fi, telephony, audio, location, contacts, calendar and
 * notification access. Taskbar.Device writes that description and optional saved settings before
 * the first start; the tests then run command scripts and check the per-command blocks, and some
 * read the prefs file back afterwards. The test classes are split so that xUnit runs them in
 * parallel, except PaidCalendarTests, which shares the in-process launcher collection and adds a
 * purchase around its run.
 */
using System.Text.Json.Nodes;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // The taskbar, its flyouts, the quick-action tray and the notification centre, each
    // through MainActivity started as the host starts it. The classes run in parallel.
    static class Taskbar
    {
        /// <summary>
        /// Values here reach the screens as shown: battery level 0.8 appears as "80%", the Home
        /// network is connected, and only the first contact is starred.
        /// </summary>
        public const string DeviceJson = """
            {"battery": {"level": 0.8, "state": "Charging"},
             "wifi": {"enabled": true, "connected": "Home", "scan": [{"ssid": "Home", "level": -50, "capabilities": "[WPA2-PSK-CCMP]"}, {"ssid": "Cafe", "level": -70}]},
             "telephony": {"operator": "Carrier", "signalLevel": 3, "callState": "idle"},
             "audio": {"ring": 5, "music": 7, "notification": 5, "ringerMode": "normal"},
             "location": {"latitude": 48.1, "longitude": 11.5, "altitude": 520},
             "contacts": [{"id": 1, "name": "Alice", "starred": 1}, {"id": 2, "name": "Bob"}],
             "calendar": {"calendars": [{"id": 1, "name": "Personal"}], "events": []},
             "settings": {"secure": {"enabled_notification_listeners": "com.talmerex.launcher.winx/Com.TalmeRex.Launcher.WinX.Services.LauncherNotificationListenerService"}}}
            """;

        /// <summary>A device with Mail and Camera and device.json; settings, when given, are the saved launcher settings.</summary>
        public static string Device(string settings = null, string deviceJson = DeviceJson)
        {
            // Both apps are listed so that Start menu and taskbar tests can pin and launch them.
            string device = HostSession.NewDevice(("com.example.mail", "Mail"), ("com.example.camera", "Camera"));
            File.WriteAllText(Path.Combine(device, "device.json"), deviceJson);
            if (settings != null)
            {
                Directory.CreateDirectory(Path.Combine(device, "data", "shared_prefs"));
                // Settings are stored as one JSON string under "settings", the form the launcher
                // reads; the folders are created first because no start has written them yet.
                File.WriteAllText(Prefs(device), new JsonObject { ["settings"] = settings }.ToJsonString());
            }
            return device;
        }

        public static string Prefs(string device) => Path.Combine(device, "data", "shared_prefs", "MainActivity.json");

        public static JsonNode Pref(string device, string key) => JsonNode.Parse(File.ReadAllText(Prefs(device)))[key];

        /// <summary>
        /// Each array element is itself a JSON string, so it is parsed before reading packageName;
        /// the order of the list is the saved order.
        /// </summary>
        public static List<string> Packages(string device, string key) =>
            Pref(device, key).AsArray().Select(a => (string)JsonNode.Parse(a.GetValue<string>())["packageName"]).ToList();

        /// <summary>The line of a dump that holds this id.</summary>
        public static string Line(string dump, string id) => dump.Split('\n').FirstOrDefault(l => l.Contains("#" + id + " ") || l.EndsWith("#" + id)) ?? "";

        public static void Has(string block, params string[] parts)
        {
            foreach (var part in parts)
                Assert.Contains(part, block);
        }
    }

    public class TaskbarTests
    {
        [Fact]
        public void TaskbarButtonsOpenTheirPanelsPegsFollowWindowsAndRecentAppsJoin()
        {
            string device = Taskbar.Device("""{"showBluetoothButton":true,"showRecentAppsOnTaskbar":true,"recentviewAppsCount":4}""");

            // Index i is command i: block 3 is the dump after the Wi-Fi tap, 5 after the first
            // battery tap, 7 after the second; 10 is the dump after opening "This PC", 12 and 14
            // after each peg tap, 18 after launching Mail and going home.
            var output = HostSession.Run(device, "dump", "tap WifiButton", "dump", "tap BatteryButton", "dump", "tap BatteryButton", "dump",
                "tap BluetoothButton", "tap \"This PC\"", "dump", "tap windowPegIcon", "dump", "tap windowPegIcon", "dump",
                "tap WindowsFontIconButton", "tap \"Mail\"", "key HOME", "dump");

            Assert.Contains(DateTime.Now.ToString("HH:"), Taskbar.Line(output[1], "TimeButton"));
            Assert.Contains("\"80%\"", Taskbar.Line(output[1], "BatteryButtonTextView"));
            Assert.Contains("#WifiDialog", output[3]);
            Assert.Contains("#PowerDialog", output[5]);
            // Opening the battery flyout closes the Wi-Fi one, and tapping the battery button
            // again closes its own.
            Assert.DoesNotContain("#WifiDialog", output[5]);
            Assert.DoesNotContain("#PowerDialog", output[7]);
            Assert.Contains("intent: android.settings.BLUETOOTH_SETTINGS", output[8]);
            Taskbar.Has(output[10], "WindowPegControl", "WindowsViewLayout");
            // The first peg tap hides the window, the second brings it back; a recent app only
            // joins the taskbar once Mail has been launched.
            Assert.DoesNotContain("WindowsViewLayout", output[12]);
            Assert.Contains("WindowsViewLayout", output[14]);
            Assert.DoesNotContain("PinnedAppControl", output[14]);
            Assert.Contains("PinnedAppControl", output[18]);
        }

        [Fact]
        public void AppsPinnedToTheTaskbarAndStartAreSavedReorderedAndUnpinned()
        {
            string device = Taskbar.Device();

            // Skip(1) drops the start block, so output[k] is command k+1: output[7] is the tap
            // pinning Mail to start, output[15] the final tap on Camera's taskbar icon.
            var output = HostSession.Run(device, "tap cancel_button", "tap WindowsFontIconButton", "longtap \"Mail\"", "tap \"Pin to taskbar\"",
                "longtap \"Camera\"", "tap \"Pin to taskbar\"", "longtap \"Mail\"", "tap \"Pin to start\"", "longtap \"Camera\"", "tap \"Pin to start\"",
                "longtap \"Camera\"", "tap \"Move up\"", "key BACK", "drag Camera Mail", "key BACK", "tap Camera").Skip(1).ToList();

            Assert.Contains("1 apps pinned to start", output[7]);
            Assert.Contains("intent: android.intent.action.MAIN com.example.camera/.Main", output[15]);
            // "Move up" and the drag both put Camera ahead of Mail, and the saved lists must keep
            // that order.
            Assert.Equal(new[] { "com.example.camera", "com.example.mail" }, Taskbar.Packages(device, "pinnedToTaskBarApps"));
            Assert.Equal(new[] { "com.example.camera", "com.example.mail" }, Taskbar.Packages(device, "pinnedApps"));

            // In the new start Mail is second on the taskbar, so its menu in block 1 offers "Move
            // left".
            output = HostSession.Run(device, "longtap Mail", "tap \"Unpin from taskbar\"", "tap WindowsFontIconButton", "longtap \"Mail\"", "tap \"Unpin from start\"");

            Assert.Contains("Move left", output[1]);
            Assert.Equal(new[] { "com.example.camera" }, Taskbar.Packages(device, "pinnedToTaskBarApps"));
            Assert.Equal(new[] { "com.example.camera" }, Taskbar.Packages(device, "pinnedApps"));
        }
    }

    public class TrayFlyoutTests
    {
        [Fact]
        public void WifiFlyoutListsTheScanShowsTheConnectedNetworkAndOpensSettings()
        {
            string device = Taskbar.Device();

            var output = HostSession.Run(device, "tap WifiButton", "dump", "tap \"Cafe\"", "tap wifiConnectButton",
                "tap WifiButton", "tap wifiToggleButton", "tap airplaneModeButton");

            // The connected network is WPA2-protected, and the network without capabilities is
            // listed as open.
            Taskbar.Has(output[2], "\"Connected, Password protected\"", "#ssidTextView \"Cafe\"", "\"Open\"");
            Assert.Contains("intent: android.settings.WIFI_SETTINGS", output[4]);
            // Block 6 is the Wi-Fi toggle inside the reopened flyout, block 7 the airplane mode
            // button.
            Assert.Contains("intent: android.settings.panel.action.WIFI", output[6]);
            Assert.Contains("intent: android.settings.AIRPLANE_MODE_SETTINGS", output[7]);
        }

        [Fact]
        public void BatteryFlyoutShowsLevelAndStateAsItOpensAndOpensSaverSettings()
        {
            var output = HostSession.Run(Taskbar.Device(), "tap BatteryButton", "dump", "tap powerSaverButton");

            Assert.Contains("\"80%\"", Taskbar.Line(output[2], "batteryValue"));
            Assert.Contains("\"Charging\"", Taskbar.Line(output[2], "chargingState"));
            Assert.Contains("intent: android.settings.BATTERY_SAVER_SETTINGS", output[3]);
        }

        [Fact]
        public void CellFlyoutShowsCarrierSignalAndCallState()
        {
            string device = Taskbar.Device("""{"showCellSignalButton":true}""");

            var output = HostSession.Run(device, "tap CellSignalButton", "dump", "tap phoneStrengthText");

            Assert.Contains("\"Carrier\"", Taskbar.Line(output[2], "networkCarrierName"));
            Assert.Contains("\"Idle\"", Taskbar.Line(output[2], "callStateText"));
            Assert.Contains("\"Good signal\"", output[2]);
            Assert.Contains("intent: android.settings.AIRPLANE_MODE_SETTINGS", output[3]);
        }

        [Fact]
        public void LanguagesFlyoutListsTheSupportedLanguagesAndOpensLocaleSettings()
        {
            var output = HostSession.Run(Taskbar.Device(), "tap QuickActionOptionsButton", "tap \"Languages\"", "dump", "tap changeLanguageSettings");

            // Block 3 is the dump after choosing "Languages" in the quick action menu.
            Taskbar.Has(output[3], "#languagesMenuButton", "\"English\"", "\"German\"");
            Assert.Contains("intent: android.settings.LOCALE_SETTINGS", output[4]);
        }

        [Fact]
        public void CollapsedTrayHidesTheTrayButtonsAndItsButtonsOpenTheirFlyouts()
        {
            string device = Taskbar.Device("""{"collapseSystemTray":true}""");

            // With the tray collapsed, the tray buttons move into the dialog opened by
            // ShowHiddenTrayButtons; choosing one there opens its flyout and closes the collapsed
            // dialog.
            var output = HostSession.Run(device, "dump", "tap ShowHiddenTrayButtons", "dump", "tap layoutCollapsedTrayButtonWifi", "dump",
                "tap ShowHiddenTrayButtons", "tap layoutCollapsedTrayButtonContacts", "dump");

            Assert.DoesNotContain("#WifiButton", output[1]);
            Assert.Contains("#layoutCollapsedTrayButtonWifi", output[3]);
            Assert.Contains("\"80%\"", Taskbar.Line(output[3], "BatteryButtonTextView"));
            Assert.Contains("#WifiDialog", output[5]);
            Assert.DoesNotContain("#CollapsedSystemTrayDialog", output[5]);
            Assert.Contains("#PeopleDialog", output[8]);
        }
    }

    public class SlowFlyoutTests
    {
        [Fact]
        public void LocationFlyoutShowsTheDevicePositionAsItOpens()
        {
            var output = HostSession.Run(Taskbar.Device(), "tap QuickActionOptionsButton", "tap \"Location\"", "dump");

            // 520 m is also shown in feet: 520 × 3.28084 = 1706.04, printed with a thousands
            // separator.
            Taskbar.Has(output[3], "\"Latitude: 48.1\"", "\"Longitude: 11.5\"", "\"Altitude: 520.00 m (1,706.04 ft)\"");
        }

        [Fact]
        public void MemoryFlyoutShowsRamAndTheDrivesOfTheDeviceFolderAndOpensADrive()
        {
            string device = Taskbar.Device();
            // The expected size comes from the drive that holds the device folder, in GB: a total
            // of 512 × 1024³ bytes shows as "512.00".
            var drive = new DriveInfo(Path.GetPathRoot(device));

            var output = HostSession.Run(device, "tap QuickActionOptionsButton", "tap \"Memory\"", "dump", "tap diskSpaceSettingsButton",
                "tap \"Internal storage (C:)\"", "dump");

            Taskbar.Has(output[3], "\"RAM\"", "\"Internal storage (C:)\"", $"free of {drive.TotalSize / 1024.0 / 1024 / 1024:0.00} GB");
            // Only that one drive is listed, so no second drive letter appears.
            Assert.DoesNotContain("(D:)", output[3]);
            Assert.Contains("intent: android.settings.MEMORY_CARD_SETTINGS", output[4]);
            Taskbar.Has(output[6], "FolderView", "WindowPegControl");
        }
    }

    public class PanelTests
    {
        [Fact]
        public void VolumeFlyoutSwitchesRingerModesKeepsAndRestoresLevelsAndSetsDoNotDisturb()
        {
            string device = Taskbar.Device();

            // Each tap is followed by a wait before the dump; block 3 is the opened flyout, 6
            // after Vibrate, 11 after Silent then Normal, 14 after the switch, 17 after setting
            // the third volume bar to 10.
            var output = HostSession.Run(device, "tap VolumeButton", "wait 1500", "dump", "tap vibrateRadioButton", "wait 1500", "dump",
                "tap silentRadioButton", "wait 1500", "tap normalRadioButton", "wait 1500", "dump", "tap switchView", "wait 1500", "dump",
                "type volumeBar#3 10", "wait 1500", "dump");

            // The ringer bar is the first volume bar after the "Ringer" label, since several bars
            // show values.
            string ringer(string dump) => dump.Split('\n').SkipWhile(l => !l.Contains("\"Ringer\"")).First(l => l.Contains("#volumeBar"));
            // "[7/15]" is the music level 7 of 15 from device.json; the ringer starts at 5 of 7.
            Taskbar.Has(output[3], "[7/15]", "\"Normal\" [checked]");
            Assert.Contains("[5/7]", ringer(output[3]));
            Assert.Contains("\"Vibrate\" [checked]", output[6]);
            Assert.Contains("[0/7]", ringer(output[6]));
            // Vibrate then Silent: the levels saved on leaving Normal are the ones restored.
            Assert.Contains("\"Normal\" [checked]", output[11]);
            Assert.Contains("[5/7]", ringer(output[11]));
            // The ringer level restored on returning to Normal is also saved in the settings.
            Assert.Contains("\"ringerVolume\":5", Taskbar.Pref(device, "settings").GetValue<string>());
            Assert.Contains("\"Do Not Disturb is on\"", output[14]);
            Assert.Contains("[10/15]", output[17]);
        }

        [Fact]
        public void ClockFlyoutShowsTheMonthAndOpensAlarmsCalendarAndItsSettings()
        {
            // Events in the calendar are premium: an unpaid user sees the month without them.
            var output = HostSession.Run(Taskbar.Device(), "tap TimeButton", "wait 1000", $"tap \"{DateTime.Today.Day}\"", "dump",
                "tap TimeTextView", "tap DateView", "tap indicators_date_settings", "wait 1500", "dump");

            Taskbar.Has(output[4], $"\"{DateTime.Today:MMMM yyyy}\"");
            Assert.Matches("#TimeTextView \"\\d\\d:\\d\\d:\\d\\d\"", output[4]);
            Assert.Contains("intent: android.intent.action.SHOW_ALARMS", output[5]);
            Assert.Contains("intent: android.intent.action.VIEW content://com.android.calendar/time/", output[6]);
            Taskbar.Has(output[9], "#window_logo", "PersonalizeTimeSettings");
        }

        [Fact]
        public void ContactsFlyoutListsFiltersFavouritesAddsEditsAndDeletesAfterConfirming()
        {
            // Block 4 shows favourites only, so the unstarred contact is absent; after it is added
            // to favourites, block 9 shows it. Block 16 follows a cancelled delete and still lists
            // the first contact; block 20 follows the confirmed delete.
            var output = HostSession.Run(Taskbar.Device(), "tap ContactsButton", "dump", "tap FavoriteContactsButton", "dump",
                "tap FavoriteContactsButton", "longtap \"Bob\"", "tap \"Add to favorites\"", "tap FavoriteContactsButton", "dump",
                "longtap \"Bob\"", "tap \"Edit\"", "tap ContactsViewAddNewContactButton",
                "longtap \"Alice\"", "tap \"Delete\"", "tap cancel_button", "dump",
                "longtap \"Alice\"", "tap \"Delete\"", "tap ok_button", "dump");

            Taskbar.Has(output[2], "\"Alice\"", "\"Bob\"");
            Assert.DoesNotContain("\"Bob\"", output[4]);
            Assert.Contains("\"Bob\"", output[9]);
            Assert.Contains("intent: android.intent.action.EDIT content://com.android.contacts/contacts/lookup/lookup2/2", output[11]);
            Assert.Contains("intent: android.intent.action.INSERT", output[12]);
            Assert.Contains("dialog: ConfirmationDialog", output[14]);
            Assert.Contains("\"Alice\"", output[16]);
            Assert.DoesNotContain("\"Alice\"", output[20]);
            Assert.Contains("\"Bob\"", output[20]);
        }
    }

    // With a test's own purchase the clock flyout shows the events of the selected calendars, each once.
    [Collection(InProcessLauncher.Name)]
    public class PaidCalendarTests
    {
        [Fact]
        public void PaidUserSeesEachEventOfTheSelectedCalendarsOnce()
        {
            string day = DateTime.Today.ToString("yyyy-MM-dd'T'");
            // Two calendars with one event each today are described, but only calendar 1 is
            // selected in the settings.
            string device = Taskbar.Device("""{"showEventsInCalendar":true,"selectedCalendars":[1]}""", Taskbar.DeviceJson.Replace("""[{"id": 1, "name": "Personal"}], "events": []""",
                $$"""[{"id": 1, "name": "Work"}, {"id": 2, "name": "Home"}], "events": [{"calendarId": 1, "title": "Dentist", "start": "{{day}}10:00"}, {"calendarId": 2, "title": "Gym", "start": "{{day}}18:00"}]"""));
            // The purchase must be added before the in-process start so that the launcher sees a
            // paid user.
            Android.BillingClient.Api.BillingStandIn.AddPurchaseForTest("com.talmerex.launcher.winx.inapp.professional");
            try
            {
                // Events may load after the first dump, so the dump is repeated up to 20 times
                // until the event appears.
                string dump = InProcessLauncher.Run(device, "tap TimeButton", "dump")[2];
                for (int tries = 0; !dump.Contains("Dentist") && tries < 20; tries++)
                    dump = InProcessLauncher.Run(null, "dump")[1];
                // The selected calendar's event appears once with its calendar name, and the
                // unselected calendar's event not at all.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(dump, "\"Dentist / Work\""));
                Assert.DoesNotContain("Gym", dump);

                // With events shown as an agenda, its first size step up from the default makes it larger, not the smallest.
                dump = InProcessLauncher.Run(null, "tap cancel_button", "key ctrl+P", "tap \"Pages\"", "tap \"Show agenda view\"", "tap agendaViewIncreaseSizeButton", "dump")[6];
                Assert.Contains("#agendaViewSizeTextView \"Agenda size: 750\"", dump);
            }
            finally
            {
                // The app keeps its app service across starts in one process; the next device gets a new one.
                MainActivityBase.MainActivityInstance.AppServiceNeedsDisposingBeforeRestart = true;
                InProcessLauncher.Stop();
                // Purchases are cleared after the launcher stops, so no later test starts as a
                // paid user.
                Android.BillingClient.Api.BillingStandIn.ClearPurchasesForTest();
            }
        }
    }

    public class ActionCentreTests
    {
        [Fact]
        public void EveryQuickActionTileActsAndTheEditedSelectionIsSaved()
        {
            // [..^1] drops the closing brace of the trimmed description so NFC and hardware
            // features can be added inside the same object.
            string device = Taskbar.Device("""{"selectedQuickActions":[1,4,5,6,7,9,10,16,11,12,13,14,15,17,18,19,20,8]}""", Taskbar.DeviceJson.TrimEnd()[..^1] +
                ""","nfc": {"enabled": true}, "features": ["android.hardware.telephony", "android.hardware.wifi", "android.hardware.bluetooth", "android.hardware.camera.flash"]}""");
            var tiles = new (string Tile, string Result)[]
            {
                ("Bluetooth", "intent: android.settings.BLUETOOTH_SETTINGS"), ("Mobile hotspot", "com.android.settings/.TetherSettings"),
                ("Show status bar", "intent: expand notifications panel"), ("Airplane mode", "intent: android.settings.AIRPLANE_MODE_SETTINGS"),
                ("0%", "intent: android.settings.DISPLAY_SETTINGS"), ("NFC", "intent: android.settings.panel.action.NFC"),
                ("Data usage", "intent: android.settings.DATA_USAGE_SETTINGS"), ("Flashlight", "torch: on"),
                ("Location", "#locationMenuButton"), ("Cellular", "#CellSignalDialog"), ("Languages", "#languagesMenuButton"),
                ("Memory", "#memoryMenuButton"), ("Wi-Fi", "#WifiDialog"), ("Volume", "#VolumeDialog"), ("Battery", "#PowerDialog"),
                ("Contacts", "#PeopleDialog"),
            };
            // Turning on Do not disturb and opening the volume flyout gives block 5.
            var commands = new List<string> { "tap QuickActionOptionsButton", "tap \"Do not disturb\"", "tap VolumeButton", "wait 1500", "dump" };
            foreach (var (tile, _) in tiles)
                commands.AddRange(new[] { "key BACK", "tap QuickActionOptionsButton", $"tap \"{tile}\"", "dump" });
            // The last run of commands unselects the second tile, closes editing and changes
            // brightness before a final dump.
            commands.AddRange(new[] { "key BACK", "tap QuickActionOptionsButton", "tap editQuickActionsButton", "tap unselectButton#2",
                "tap doneEditingQuickActionsButton", "tap autoBrightnessOnOffSwitch", "type brightnessBar 50", "dump" });

            var output = HostSession.Run(device, commands.ToArray());

            Assert.Contains("\"Do Not Disturb is on\"", output[5]);
            for (int i = 0; i < tiles.Length; i++)
                Assert.True(output[8 + 4 * i].Contains(tiles[i].Result) || output[9 + 4 * i].Contains(tiles[i].Result), tiles[i].Tile);
            // Run adds a "quit" command with its own block, so output[^1] is quit's block and
            // output[^2] is the final dump.
            Assert.Contains("#brightnessPercetageTextView \"49%\"", output[^2]);
            // The saved selection is again a JSON string inside the settings, parsed to get the id
            // list.
            var saved = JsonNode.Parse(Taskbar.Pref(device, "settings").GetValue<string>())["selectedQuickActions"].AsArray().Select(n => (int)n).ToList();
            Assert.DoesNotContain(4, saved);
            Assert.Contains(13, saved);
            // A new start must show the edited selection.
            string restarted = HostSession.Run(device, "tap QuickActionOptionsButton", "dump")[2];
            Assert.Contains("\"Wi-Fi\"", restarted);
            Assert.DoesNotContain("\"Bluetooth\"", restarted);
        }

        [Fact]
        public void NotificationsShowInTheCentreAndAsBadgesOpenTheirIntentAndAreClearedOneAppOrAll()
        {
            string device = Taskbar.Device();

            // Block 12 is the dump of the notification centre after all five notifications and a
            // wait; block 13 opens the Mail group's second row, block 16 follows closing the first
            // group, and block 22 follows clearing all.
            var output = HostSession.Run(device, "tap WindowsFontIconButton", "longtap \"Camera\"", "tap \"Pin to taskbar\"", "key BACK",
                "notify com.example.mail \"Hello\" \"First mail\" \"mail://inbox/1\"",
                "notify com.example.mail \"Again\" \"Second mail\" \"mail://inbox/2\"", "notify com.example.camera \"Photo\" \"Saved\"",
                "notify com.example.camera \"Video\" \"Saved\"", "notify android \"System\" \"Hidden\"", "wait 3500", "tap QuickActionOptionsButton", "dump",
                "tap notificationFirstRow#2", "tap closeButton1", "wait 3500", "dump", "notify com.example.camera \"Photo\" \"Saved\"", "wait 3500",
                "tap notificationFirstRow#1", "tap clearAllNotificationsButton", "wait 3500", "dump");

            // Each app's latest notification is shown and both badges count 2, one per
            // notification of that app; the notification from package android is not shown.
            Taskbar.Has(output[12], "\"Again : Second mail\"", "\"Video : Saved\"", "#badgeText2 \"2\"", "#badgeText1 \"2\"");
            Assert.DoesNotContain("Hidden", output[12]);
            Assert.Contains("intent: android.intent.action.VIEW mail://inbox/2 com.example.mail", output[13]);
            Assert.Contains("intent: android.intent.action.MAIN com.example.camera/.Main", output[19]);
            Assert.DoesNotContain("\"Video : Saved\"", output[16]);
            Assert.DoesNotContain("#badgeText2", output[16]);
            Assert.Contains("#appNameLabel1 \"Mail\"", output[16]);
            // Clearing all leaves the empty message and no notification content.
            Assert.DoesNotContain("#contentLabel1", output[22]);
            Assert.Contains("#notificationEmptyMessage", output[22]);

            // Without notification access the centre offers the switch to the access settings instead.
            output = HostSession.Run(Taskbar.Device(deviceJson: "{}"), "tap QuickActionOptionsButton", "tap switchView");
            Assert.Contains("intent: android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS", output[2]);
        }
    }
}
