/*
 * Drives the Personalize window through the host and checks the dumps and the saved preferences,
 * with settings and agnosticSettings merged into one JSON object. DeviceWithIconPack, WritePack
 * and WritePng build devices with icon packs and pictures, and ExplorerTests reuses WritePng.
 * Personalize prefixes three commands that open the window, so a test's k-th own command prints at
 * index 3 + k. PersonalizePaidTests runs the launcher inside this process with a test purchase
 * added. Its finally block clears the purchase and flags the services for disposal, so later runs
 * start unpaid.
 */
using System.Text.Json.Nodes;
using Android.BillingClient.Api;
using Android.Graphics;
using Android.Stub;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // The Personalize window (start menu > Personalize) and its ribbon pages.
    public class PersonalizeTests
    {
        /// <summary>
        /// Opens the start panel, then Personalize, and waits 300 ms before running the given
        /// commands. These three steps shift every output index by three.
        /// </summary>
        static string[] Personalize(params string[] commands) => new[] { "tap WindowsFontIconButton", "tap personalizeButton", "wait 300" }.Concat(commands).ToArray();

        /// <summary>The saved settings and agnosticSettings, merged (none saved: empty).</summary>
        static JsonObject Settings(string device)
        {
            // Throws when no preferences file exists; each settings value inside the file is
            // itself JSON text.
            var prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(device, "data", "shared_prefs", "MainActivity.json")));
            // settings is stored as a string, so it is parsed a second time; when it is absent,
            // the merge starts from an empty object.
            var merged = prefs["settings"] is JsonNode saved ? JsonNode.Parse(saved.GetValue<string>()).AsObject() : new JsonObject();
            if (prefs["agnosticSettings"] is JsonNode agnostic)
                foreach (var entry in JsonNode.Parse(agnostic.GetValue<string>()).AsObject())
                    merged[entry.Key] = entry.Value?.DeepClone();
            return merged;
        }

        /// <summary>Mail, Camera, the Apex pack "Blue Icons" (Mail mapped to a 7x5 icon, a blue iconback), a theme app that
        /// is no pack, and two installed packs: Camera mapped by a bare "package/class", and one with a malformed scale.</summary>
        internal static string DeviceWithIconPack()
        {
            // barepack and badpack are plain apps until WritePack gives them pack resources below.
            string device = HostSession.NewDevice(("com.example.mail", "Mail"), ("com.example.camera", "Camera"), ("com.example.barepack", "Bare"), ("com.example.badpack", "Bad"));
            var apps = JsonNode.Parse(File.ReadAllText(Path.Combine(device, "apps.json"))).AsArray();
            foreach (var (package, label) in new[] { ("com.example.bluepack", "Blue Icons"), ("com.example.theme", "Plain Theme") })
                apps.Add(new JsonObject { ["package"] = package, ["activity"] = package + ".Main", ["label"] = label, ["categories"] = new JsonArray("com.anddoes.launcher.THEME") });
            File.WriteAllText(Path.Combine(device, "apps.json"), apps.ToJsonString());
            const string camera = "<item component=\"com.example.camera/com.example.camera.Main\" drawable=\"icon_a\" />";
            // bluepack maps Mail in the ComponentInfo{...} form, and its size of 7 makes icon_a
            // 7x5.
            WritePack(device, "com.example.bluepack", "<iconback img1=\"icon_b\" /><scale factor=\"0.8\" /><item component=\"ComponentInfo{com.example.mail/com.example.mail.Main}\" drawable=\"icon_a\" />", 7);
            WritePack(device, "com.example.barepack", camera, 3);
            // badpack repeats the camera mapping but adds a non-numeric scale.
            WritePack(device, "com.example.badpack", camera + "<scale factor=\"big\" />", 3);
            return device;
        }

        /// <summary>
        /// Writes res/values/bools.xml with config_iconpack set to true, and res/xml/appfilter.xml
        /// wrapping the given entries. It also writes two drawables: icon_a at size by size (7x5
        /// when size is 7) and a 9x9 opaque blue icon_b.
        /// </summary>
        static void WritePack(string device, string package, string appfilter, int size)
        {
            string res = Path.Combine(device, "packages", package, "res");
            Directory.CreateDirectory(Path.Combine(res, "values"));
            Directory.CreateDirectory(Path.Combine(res, "xml"));
            File.WriteAllText(Path.Combine(res, "values", "bools.xml"), "<resources><bool name=\"config_iconpack\">true</bool></resources>");
            File.WriteAllText(Path.Combine(res, "xml", "appfilter.xml"), "<resources>" + appfilter + "</resources>");
            WritePng(Path.Combine(res, "drawable", "icon_a.png"), size, size == 7 ? 5 : size);
            WritePng(Path.Combine(res, "drawable", "icon_b.png"), 9, 9, unchecked((int)0xFF0000FF));
        }

        /// <summary>
        /// Writes a width by height PNG filled with one ARGB colour, 0 by default, and creates the
        /// folder first.
        /// </summary>
        internal static void WritePng(string path, int width, int height, int color = 0)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    bitmap.SetPixel(x, y, color);
            using var file = File.Create(path);
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, file);
        }

        [Fact]
        public void InstalledIconPackIsListedAndPickedPerAppIconChangeAsksToBuy()
        {
            string device = DeviceWithIconPack();

            // output[5] is the icon pack list, output[7] the page after picking Blue Icons,
            // output[15] the result of Change icon and output[16] the result of its OK.
            var output = HostSession.Run(device, Personalize("tap \"Notifications\"", "dump", "tap \"Blue Icons\"", "dump", "tap cancel_button",
                "key BACK", "tap WindowsFontIconButton", "longtap \"Mail\"", "menu \"Pin to start\"", "longtap \"Mail\" #2", "menu \"Change icon\"", "dump", "tap ok_button"));

            Assert.Contains("RadioButton \"Blue Icons\"", output[5]);
            // Plain Theme has no pack files, so it is not offered.
            Assert.DoesNotContain("Plain Theme", output[5]);
            Assert.Contains("RadioButton \"Blue Icons\" [checked]", output[7]);
            Assert.Contains("\"The launcher needs to restart.\"", output[7]);
            Assert.Equal("com.example.bluepack", Settings(device)["iconPackPackage"].GetValue<string>());
            // For an unpaid user, Change icon offers the premium purchase, and OK opens the
            // payment dialog.
            Assert.Contains("\"Would you like to buy the premium features?\"", output[15]);
            Assert.Contains("dialog: PaymentDialog", output[16]);
        }

        [Fact]
        public void ThemeStyleAndStartIconAreSavedPremiumStyleSchemeAndSuperDarkFlipBack()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            string picture = Path.Combine(device, "sdcard", "Pictures", "star.png");
            WritePng(picture, 20, 20);
            string red = Path.Combine(device, "sdcard", "Pictures", "red.png");
            WritePng(red, 20, 20, unchecked((int)0xFFC01020));

            // output[5] is the Win11 tap and output[16] the dump after the second icon pick; the
            // first pick was cancelled and set no icon.
            var output = HostSession.Run(device, Personalize("tap \"Win10 classic style\"", "tap \"Win11 style\"", "tap cancel_button",
                "tap \"Light mode\"", "tap cancel_button", "tap \"Super dark mode\"", "tap cancel_button", "type settingsPageTransparencySlider 40",
                "tap changeIconButton", "result CANCELED", "tap changeIconButton", "result OK " + picture, "dump", "tap settingsPageTakeColorFromWallpaperSwitch",
                "tap \"Background\"", "tap radioSystemWallpaper", "tap selectWallpaperButton", "result OK " + red, "wait 5000"));

            // Win11 asks for confirmation; cancelling keeps the classic style, saved as 0.
            Assert.Contains("dialog: ConfirmationDialog", output[5]);
            string page = output[16];
            Assert.Contains("\"Win11 style\"\n", page);
            // Light mode and Super dark mode were both cancelled, so Dark mode stays checked.
            Assert.Contains("\"Dark mode\" [checked]", page);
            Assert.Contains("\"Super dark mode\"\n", page);
            Assert.Contains("\"Transparency: 40%\"", page);
            var settings = Settings(device);
            Assert.Equal(0, settings["launcherStyle"].GetValue<int>());
            Assert.Equal(40, settings["transparency"].GetValue<int>());
            // The start icon is stored as base64 text of the picked PNG.
            Assert.StartsWith("iVBOR", settings["startButtonIcon"].GetValue<string>());
            // The picked red wallpaper gives the theme (a shade of) its red.
            Assert.Equal("#730913", settings["themeColor"].GetValue<string>());
        }

        [Fact]
        public void BackupWritesSevenFilesRestoreReadsThemResetClearsSwitchesSave()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));

            // output[6] is the OK on restore before any backup exists, and output[10] the device
            // admin request.
            var output = HostSession.Run(device, Personalize("tap \"Launcher\"", "tap restoreLauncherSettingsButton", "tap ok_button",
                "tap backupLauncherDataButton", "tap \"Freeze apps layout\"", "tap \"Disable anim\"", "tap \"Make me admin\""));
            Assert.Contains("No backup was found", output[6]);
            // The backup writes seven files to sdcard/Documents/WinXSettingsBackup; their names
            // are compared in sorted order.
            Assert.Equal(new[] { "01288047.bk", "40E91F64.bk", "7F8AD13D.bk", "84DAEB41.bk", "A3EC4F2E.bk", "CB56C9B7.bk", "D6ABF106.bk" },
                Directory.GetFiles(Path.Combine(device, "sdcard", "Documents", "WinXSettingsBackup")).Select(Path.GetFileName).Order().ToArray());
            Assert.Contains("android.app.action.ADD_DEVICE_ADMIN", output[10]);
            Assert.Contains("Com.TalmeRex.Launcher.WinX.Services.DeviceAdmin", output[10]);
            Assert.True(Settings(device)["freezeLayout"].GetValue<bool>());
            Assert.True(Settings(device)["disableAnimations"].GetValue<bool>());

            // The frozen layout refuses a rename; the restore then brings back the backup's unfrozen layout.
            output = HostSession.Run(device, new[] { "longtap \"This PC\"", "menu \"Rename\"" }.Concat(
                Personalize("tap \"Launcher\"", "tap restoreLauncherSettingsButton", "tap ok_button", "wait 500")).ToArray());
            Assert.Contains("toast: The layout is locked.", output[2]);
            Assert.False(Settings(device)["freezeLayout"].GetValue<bool>());

            HostSession.Run(device, Personalize("tap \"Desktop\"", "tap \"Dark app labels\"", "tap \"Launcher\"", "tap resetLauncherSettingsButton", "tap ok_button", "wait 500"));
            // Reset turns dark app labels off, and a missing key counts as false.
            Assert.False(Settings(device)["darkAppLabels"]?.GetValue<bool>() ?? false);
        }

        [Fact]
        public void PaymentDialogListsProductsAndUnpaidPremiumSwitchesFlipBack()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));

            // The start panel's subscription button, a product and OK; again, and "Features" opens the Premium page.
            var output = HostSession.Run(device, "tap WindowsFontIconButton", "tap paymentButton", "dump", "tap \"com.talmerex.winx.sub.monthly ($1.99)\"",
                "tap OkButton", "tap paymentButton", "tap PaymentsFeatureButton", "tap \"Show events in calendar\"", "tap cancel_button",
                "tap \"Use one drive for backup and restore\"", "tap cancel_button", "tap \"Show subscription button on start panel\"", "tap cancel_button", "dump");

            foreach (var product in new[] { "winx.sub.monthly", "launcher.winx.subscription.annual.professional", "launcher.winx.inapp.professional", "launcher.winx.inapp.donation" })
                Assert.Contains("RadioButton \"com.talmerex." + product + " (", output[3]);
            Assert.Contains("intent: billing flow com.talmerex.winx.sub.monthly", output[5]);
            Assert.Contains("dialog: ConfirmationDialog", output[8]);
            // The two cancelled switches read as off, while the subscription button switch reads
            // as checked.
            Assert.Contains("\"Show events in calendar\"\n", output[14]);
            Assert.Contains("\"Use one drive for backup and restore\"\n", output[14]);
            Assert.Contains("\"Show subscription button on start panel\" [checked]", output[14]);
            // Starting the billing flow alone does not mark the user as paid.
            Assert.False(Settings(device)["hasUserPaid"]?.GetValue<bool>() ?? false);
        }

        [Fact]
        public void DesktopStartPanelAndTaskbarPagesSaveAndApply()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));

            // Seekbar inputs are positions, not saved values: gridx 3 saves cellsX 6, column
            // position 1 saves 4 columns, and taskbar position 8 saves 40 percent. output[12] is
            // the refused empty name and output[18] the final dump.
            var output = HostSession.Run(device, Personalize("tap \"Desktop\"", "type personalize_gridx_bar 3", "tap \"Show page marker\"",
                "tap \"Start panel\"", "type control_pinnedAppsColumnsSeekbarView 1", "tap \"Show app search view\"",
                "tap editValueButton", "type editValueText \"\"", "tap editValueButton", "type editValueText Robin", "tap editValueButton",
                "tap \"Taskbar\"", "type taskBarTransparencyProgressBar 8", "tap \"Hide taskbar\"", "dump"));

            Assert.Contains("toast: The name cannot be empty.", output[12]);
            Assert.Contains("\"Transparency: 40%\"", output[18]);
            // The page marker and the taskbar are both gone after their toggles.
            Assert.DoesNotContain("#pagerdotindicator", output[18]);
            Assert.DoesNotContain("#windowsTaskBarHorizontal", output[18]);
            var settings = Settings(device);
            Assert.Equal(6, settings["cellsX"].GetValue<int>());
            Assert.Equal(4, settings["tiledAppsColumnsCount"].GetValue<int>());
            Assert.True(settings["hideAppSearchView"].GetValue<bool>());
            Assert.Equal(40, settings["taskbarTransparency"].GetValue<int>());
            // The empty name was refused, and Robin was saved on the next try.
            Assert.Equal("Robin", settings["userProfileName"].GetValue<string>());
        }

        [Fact]
        public void OtherPagesEachSaveTheirSetting()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            var pages = new (string Page, string Switch, string Setting)[]
            {
                ("Windows", "Switch enable double click", "enableDoubleClick"), ("Gestures", "Enable gestures", "enableGestures"),
                ("Keyboard", "Make context menu", "makeContextMenuAccessible"), ("Colors", "Hide when no notification", "hideNotificationCenterWhenEmpty"),
                ("Search", "Keep query text", "keepQueryText"), ("File explorer", "Use system media view", "useSystemViewerForMediaFiles"),
                ("Apps", "Lock widgets", "lockWidgets"), ("Pages", "Make monday start of the week", "mondayAsFirstCalendarDay"),
                ("Ultimate", "Split desktop view", "splitDesktopView"),
            };

            // Taps each page and then its switch, in order, after the three opening steps.
            HostSession.Run(device, Personalize(pages.SelectMany(p => new[] { $"tap \"{p.Page}\"", $"tap \"{p.Switch}\"" }).ToArray()));

            var settings = Settings(device);
            Assert.All(pages, p => Assert.True(settings[p.Setting].GetValue<bool>(), p.Setting));

            // Applied: one tap no longer opens an icon, a double tap does; files open in the system viewer; search keeps its query;
            // with notification access and no notification, quick actions hide the notification centre; the calendar's week starts on Monday.
            Directory.CreateDirectory(Path.Combine(device, "sdcard", "Documents"));
            File.WriteAllText(Path.Combine(device, "sdcard", "Documents", "a.txt"), "a");
            // device.json grants the launcher's notification listener access, which the
            // notification centre check relies on.
            File.WriteAllText(Path.Combine(device, "device.json"), "{\"settings\": {\"secure\": {\"enabled_notification_listeners\": " +
                "\"com.talmerex.launcher.winx/Com.TalmeRex.Launcher.WinX.Services.LauncherNotificationListenerService\"}}}");
            // output[2] follows a single tap, output[5] the opened a.txt, output[11] the reopened
            // search, output[14] the ctrl+M overlay and output[17] the calendar.
            var output = HostSession.Run(device, "tap \"This PC\"", "dump", "doubletap \"This PC\"", "doubletap \"Documents\"", "doubletap \"a.txt\"",
                "key BACK", "key ctrl+F", "type searchEditText hello", "key BACK", "key ctrl+F", "dump", "key BACK", "key ctrl+M", "dump", "key BACK", "tap TimeButton", "dump");
            // With double click on, a single tap opens no window.
            Assert.DoesNotContain("WindowsViewLayout", output[2]);
            Assert.Contains("intent: android.intent.action.VIEW file://" + Path.Combine(device, "sdcard", "Documents", "a.txt") + " type=text/plain", output[5]);
            Assert.Contains("#searchEditText \"hello\"", output[11]);
            Assert.Contains("#NotificationOverlayMenu", output[14]);
            Assert.DoesNotContain("#notificationsContainer", output[14]);
            // The week header begins with Mon right after the ">" TextView.
            Assert.Matches("TextView \">\"\n +TextView \"Mon\"", output[17]);
        }
    }

    // With a test's own purchase the gates open; the picked pack themes icons; Personalize > Apps resets a custom icon.
    [Collection(InProcessLauncher.Name)]
    public class PersonalizePaidTests
    {
        [Fact]
        public async Task PaidUserGetsCustomIconWin11AndRecolourAndThePackThemesIcons()
        {
            string device = PersonalizeTests.DeviceWithIconPack();
            string picture = Path.Combine(device, "sdcard", "star.png");
            PersonalizeTests.WritePng(picture, 20, 20);
            // Picks Blue Icons in a separate host run, so the pack choice is saved before the
            // in-process starts.
            HostSession.Run(device, "tap WindowsFontIconButton", "tap personalizeButton", "tap \"Notifications\"", "tap \"Blue Icons\"");
            // The purchase is added before the in-process starts and cleared in finally.
            BillingStandIn.AddPurchaseForTest("com.talmerex.launcher.winx.inapp.professional");
            try
            {
                // The app keeps its app and icon pack services across starts in one process; this device gets new ones.
                InProcessLauncher.Run(device);
                // These flags are set after the first start, so the stop disposes the app and icon
                // pack services and the second start builds them for this device.
                MainActivityBase.MainActivityInstance.AppServiceNeedsDisposingBeforeRestart = true;
                MainActivityBase.MainActivityInstance.IconPackServiceNeedsDisposingBeforeRestart = true;
                InProcessLauncher.Stop();
                InProcessLauncher.Run(device);
                var activity = MainActivityBase.MainActivityInstance;
                // Polls every 100 ms, for at most 10 s, until the purchase is seen; the checks
                // below need the paid state.
                for (int waited = 0; !activity.LauncherSettings.HasUserPaid && waited < 10000; waited += 100)
                    Thread.Sleep(100);

                var apps = activity.AppService.GetAllInstalledApps();
                var mail = apps.Single(a => a.PackageName == "com.example.mail");
                var camera = apps.Single(a => a.PackageName == "com.example.camera");
                // Mail is mapped in the pack, so its icon is the 7x5 icon_a.
                Assert.Equal(7, (await activity.AppService.LoadIcon(mail)).IntrinsicWidth);
                // Camera, not mapped: its blank icon shrunk onto the blue iconback.
                Assert.Equal(unchecked((int)0xFF0000FF), ((Android.Graphics.Drawables.BitmapDrawable)await activity.AppService.LoadIcon(camera)).Bitmap.GetPixel(0, 0));
                // barepack's bare package/class mapping still resolves to its 3x3 icon, while
                // badpack's bad scale yields null and the service stays operational.
                Assert.Equal(3, activity.IconPackService.FetchBitmapFromIconPack("com.example.barepack", camera, camera.LauncherActivityInfo).Width);
                Assert.Null(activity.IconPackService.FetchBitmapFromIconPack("com.example.badpack", camera, camera.LauncherActivityInfo));
                Assert.True(activity.IconPackService.IsOperational);

                // output[5] is the Change icon step; the picked 20x20 picture becomes Mail's
                // custom drawable.
                var output = InProcessLauncher.Run(null, "tap WindowsFontIconButton", "longtap \"Mail\"", "menu \"Pin to start\"", "longtap \"Mail\" #2",
                    "menu \"Change icon\"", "tap \"Manual icon change\"", "tap selectAppIconFromImage", "result OK " + picture, "tap cancel_button", "tap cancel_button");
                Assert.Contains("dialog: IconChangeDialog", output[5]);
                Assert.Equal(20, activity.AppService.GetAppsCustomMetadata().GetDrawable(mail).Width);

                // output[4] is the Apps customisations dump, output[10] the Win11 confirmation and
                // output[11] the page after it.
                output = InProcessLauncher.Run(null, "tap personalizeButton", "tap \"Apps\"", "tap \"Icon apps expandable\"", "dump",
                    "tap ctiSlctAllAppsButton", "tap iconPacksResetAllButton", "tap ok_button", "tap cancel_button",
                    "tap \"Personalization\"", "tap \"Win11 style\"", "dump", "tap cancel_button", "tap changeColorButton", "tap thumbnail#5", "tap ok_button");
                // Mail must appear after the customisations list marker.
                Assert.Contains("#label1 \"Mail\"", output[4].Split("#appIconPackCustomizationsListLayout")[1]);
                // Select all followed by Reset all removes Mail's custom icon.
                Assert.Null(activity.AppService.GetAppsCustomMetadata().GetDrawable(mail));
                Assert.Contains("\"Win11 style\" [checked]", output[11]);
                Assert.Contains("dialog: ConfirmationDialog", output[10]);
                Assert.Equal(LauncherStyle.Win11, activity.LauncherSettings.LauncherStyle);
                // The new theme colour recolours the live taskbar.
                var taskbar = (Android.Graphics.Drawables.ColorDrawable)MainThread.Run(() => ViewTree.Find("windowsTaskBarHorizontal")).Background;
                Assert.Equal("#744DA9", activity.LauncherSettings.ThemeColor);
                Assert.Equal(activity.LauncherSettings.ThemeColor, $"#{taskbar.Color.R:X2}{taskbar.Color.G:X2}{taskbar.Color.B:X2}");
            }
            finally
            {
                // These steps run even when an assert fails, so the next in-process start sees no
                // purchase and disposes the services built for this device.
                BillingStandIn.ClearPurchasesForTest();
                MainActivityBase.MainActivityInstance.AppServiceNeedsDisposingBeforeRestart = true;
                MainActivityBase.MainActivityInstance.IconPackServiceNeedsDisposingBeforeRestart = true;
                InProcessLauncher.Stop();
            }
        }
    }
}
