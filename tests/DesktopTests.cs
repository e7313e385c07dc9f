using System.Text.Json.Nodes;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Services;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // The desktop, from the launcher's start in the host.
    public class DesktopTests
    {
        /// <summary>
        /// The app's preferences as the host keeps them in the device folder. Each desktopApps item
        /// is itself a JSON string, so an entry is parsed twice and has to be written back as a
        /// string.
        /// </summary>
        static string Prefs(string device) => Path.Combine(device, "data", "shared_prefs", "MainActivity.json");

        /// <summary>The saved desktop entries (desktopApps), by label.</summary>
        static Dictionary<string, JsonNode> Desktop(string device) =>
            JsonNode.Parse(File.ReadAllText(Prefs(device)))["desktopApps"].AsArray()
                .Select(e => JsonNode.Parse(e.GetValue<string>())).GroupBy(e => (string)e["label"] ?? (string)e["packageName"]).ToDictionary(g => g.Key, g => g.Last());

        /// <summary>
        /// Seven commands, so the outputs of commands appended after this list start at index 8.
        /// The leading wait keeps the first long press a second clear of the start's page scroll.
        /// </summary>
        static readonly string[] AddMailAndCamera =
        {
            "wait 1000", "tap WindowsFontIconButton", "longtap \"Mail\"", "menu \"Add to desktop\"",
            "longtap \"Camera\"", "menu \"Add to desktop\"", "key BACK",
        };

        [Fact]
        public void TheFirstRunDesktopPlacesTheDefaultAppsAndOfficeAppsReplaceTheirInstallLinks()
        {
            string device = HostSession.NewDevice(("com.android.chrome", "Chrome"), ("com.android.settings", "Settings"), ("com.android.vending", "Play Store"));

            // Index 0 of the outputs is what the start prints and index N is the N-th command's.
            // The dump comes before Word is installed, and the part before WindowsTaskBar is the
            // desktop.
            string desktop = HostSession.Run(device, "dump", "install com.microsoft.office.word \"Word\"")[1].Split("WindowsTaskBar")[0];
            foreach (var label in new[] { "Chrome", "Settings", "Play Store", "This PC", "Recycle bin", "Microsoft Office", "Welcome" })
                Assert.Contains("#label1 \"" + label + "\"", desktop);
            // A single dot under the pager indicator means one desktop page on a first run.
            Assert.Single(desktop.Split("#pagerdotindicator")[1].Split('\n'), l => l.Trim() == "ImageView");

            // Word, installed after the dump above, now shows in the folder in place of its
            // install link. Excel is not installed, so it keeps its link.
            string office = HostSession.Run(device, "tap \"Microsoft Office\"", "dump")[2].Split("#window_logo")[1];
            Assert.Contains("#label1 \"Word\"", office);
            Assert.Contains("#label1 \"Install Excel\"", office);
            Assert.DoesNotContain("Install Word", office);
        }

        [Fact]
        public void AnIconPastTheLastColumnOfASmallerGridMovesIntoItAndKeepsItsRowAndSpan()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            HostSession.Run(device);
            var prefs = JsonNode.Parse(File.ReadAllText(Prefs(device)));
            var apps = prefs["desktopApps"].AsArray().Select(e => JsonNode.Parse(e.GetValue<string>())).ToList();
            var bin = apps.Single(e => (string)e["label"] == "Recycle bin");
            bin["x"] = 5;
            bin["y"] = 2;
            // The entries are written back as JSON strings, the form the app saves them in.
            prefs["desktopApps"] = new JsonArray(apps.Select(e => (JsonNode)e.ToJsonString()).ToArray());
            // Settings is also a JSON string. Only cellsX is set, so the grid is 3 columns wide.
            prefs["settings"] = "{\"cellsX\":3}";
            File.WriteAllText(Prefs(device), prefs.ToJsonString());

            HostSession.Run(device);
            var saved = Desktop(device)["Recycle bin"];
            // With cellsX 3 the columns are 0 to 2, so x 5 moves to the last one, 2, while y stays
            // 2.
            Assert.Equal(2, (int)saved["x"]);
            Assert.Equal(2, (int)saved["y"]);
            Assert.Equal(1, (int)saved["spanX"]);
        }

        [Fact]
        public void LongPressOnTheDesktopShowsItsMenuWhoseNewFolderAddsAFolder()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));

            // A long press within a second of a page scroll (the start shows the first page) is no long press.
            var output = HostSession.Run(device, "wait 1000", "longtap pagerdesktop", "menu \"New folder\"", "dump",
                "wait 1000", "longtap pagerdesktop", "menu \"Hide taskbar\"", "wait 1000", "longtap pagerdesktop");

            // Index 1 is the wait, so index 2 is the long press's menu.
            Assert.Contains("dialog: popup window:", output[2]);
            Assert.Contains("Change background", output[2]);
            Assert.Contains("Add widget", output[2]);
            // Nothing cut: no paste. The taskbar shows: it can be hidden, and then shown again.
            Assert.DoesNotContain("Paste", output[2]);
            Assert.DoesNotContain("Show taskbar", output[2]);
            Assert.Contains("#label1 \"New folder\"", output[4]);
            // Index 7 is the Hide taskbar choice, and index 9 is the menu opened after it.
            Assert.Contains("toast:", output[7]);
            Assert.Contains("Show taskbar", output[9]);
            Assert.DoesNotContain("Hide taskbar", output[9]);
            var folder = Desktop(device)["New folder"];
            // A folder is saved with type 2 and a GUID as its packageName.
            Assert.Equal(2, (int)folder["type"]);
            Assert.True(Guid.TryParse((string)folder["packageName"], out _));

            // A device without the shortcut and widget pickers: the menu leaves out their items.
            File.WriteAllText(Path.Combine(device, "device.json"), "{\"missingActivities\":[\"android.intent.action.PICK_ACTIVITY\",\"android.appwidget.action.APPWIDGET_PICK\"]}");
            // Each Run is a new start, so device.json, written just above, is read by this one.
            output = HostSession.Run(device, "wait 1000", "longtap pagerdesktop");
            Assert.Contains("Change background", output[2]);
            Assert.DoesNotContain("Add widget", output[2]);
            Assert.DoesNotContain("Add shortcut", output[2]);
        }

        [Fact]
        public void AppsDraggedOrPastedIntoAFolderOpenInItsWindowAndMoveOutAgain()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"), ("com.example.camera", "Camera"));

            var output = HostSession.Run(device, AddMailAndCamera.Concat(new[]
            {
                "longtap pagerdesktop", "menu \"New folder\"", "drag \"Mail\" \"New folder\"",
                "longtap \"Camera\"", "menu \"Cut\"", "longtap \"New folder\"", "menu \"Paste\"", "dump",
                "tap \"New folder\"", "dump", "longtap \"Mail\"", "menu \"Move out of folder\"", "tap \"Camera\"",
            }).ToArray());

            // The seven AddMailAndCamera commands take indices 1 to 7. So 15 is the dump after the
            // paste, 17 the dump with the folder open, and 20 the Camera tap.
            Assert.DoesNotContain("\"Mail\"", output[15].Split("WindowsTaskBar")[0]);
            Assert.DoesNotContain("\"Camera\"", output[15].Split("WindowsTaskBar")[0]);
            string window = output[17].Split("#window_logo")[1].Split("WindowsTaskBar")[0];
            Assert.Contains("\"Mail\"", window);
            Assert.Contains("\"Camera\"", window);
            Assert.Contains("intent: android.intent.action.MAIN com.example.camera/.Main", output[20]);
            var desktop = Desktop(device);
            // Camera, pasted into the folder, keeps the folder's GUID as parentId. Mail, moved
            // out, has none.
            Assert.Equal((string)desktop["New folder"]["packageName"], (string)desktop["Camera"]["parentId"]);
            Assert.True(string.IsNullOrEmpty((string)desktop["Mail"]["parentId"]));
        }

        [Fact]
        public void AFolderIsLockedWithTheDeviceCredentialAndOpensOnlyAfterIt()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"), ("com.example.camera", "Camera"));
            // Without keyguardSecure the screen lock is off, so securing is refused with a toast
            // and IsSecure stays false.
            Assert.Contains("toast: The screen lock is off.", HostSession.Run(device, "wait 1000", "longtap \"Welcome\"", "menu \"Add folder security\"")[3]);
            Assert.False((bool)Desktop(device)["Welcome"]["IsSecure"]);

            File.WriteAllText(Path.Combine(device, "device.json"), "{\"keyguardSecure\":true}");
            var output = HostSession.Run(device, "wait 1000", "tap WindowsFontIconButton", "longtap \"Mail\"", "menu \"Add to desktop\"", "key BACK",
                "drag \"Mail\" \"Welcome\"", "longtap \"Welcome\"", "menu \"Add folder security\"", "result OK", "longtap \"Welcome\"", "key BACK",
                "tap WindowsFontIconButton", "dump");
            // Index 8 is the security choice. The "result OK" at 9 stands for the confirmed
            // credential.
            Assert.Contains("intent: android.app.action.CONFIRM_DEVICE_CREDENTIAL", output[8]);
            Assert.Contains("Remove folder security", output[10]);
            Assert.True((bool)Desktop(device)["Welcome"]["IsSecure"]);
            // The secured folder's app is no longer listed in the start menu.
            Assert.Contains("\"Camera\"", output[13]);
            Assert.DoesNotContain("\"Mail\"", output[13]);

            // A new start has no recent authentication: opening asks again; cancelled, the folder stays shut.
            output = HostSession.Run(device, "tap \"Welcome\"", "result CANCELED", "dump", "tap \"Welcome\"", "result OK", "dump");
            Assert.Contains("intent: android.app.action.CONFIRM_DEVICE_CREDENTIAL", output[1]);
            Assert.DoesNotContain("\"Introduction\"", output[3]);
            Assert.Contains("\"Introduction\"", output[6]);
        }

        [Fact]
        public void IconsMoveToTheNextPageAndAreRemovedAndAFrozenLayoutBlocksBoth()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"), ("com.example.camera", "Camera"));

            var output = HostSession.Run(device, AddMailAndCamera.Concat(new[]
            {
                "longtap \"Mail\"", "menu \"Move to next desktop\"", "wait 1000",
                "longtap \"Camera\"", "menu \"Remove from desktop\"",
                "longtap \"Welcome\"", "menu \"Align or resize\"", "tap upButton2", "tap closeDialog2",
                "longtap \"Microsoft Office\"", "menu \"Delete\"", "tap cancel_button", "longtap \"Microsoft Office\"", "menu \"Delete\"", "tap ok_button", "dump",
            }).ToArray());

            var desktop = Desktop(device);
            // The move starts from the first page, so Mail ends up with desktopId 1.
            Assert.Equal(1, (int)desktop["Mail"]["desktopId"]);
            Assert.False(desktop.ContainsKey("Camera"));
            Assert.Equal(2, (int)desktop["Welcome"]["spanX"]);
            // The Delete choice at 18 opens the confirmation, which is cancelled at 19. The folder
            // stays, so the long press at 20 finds it instead of printing "error:".
            Assert.Contains("dialog: ConfirmationDialog", output[18]);
            Assert.DoesNotContain("error", output[20]);
            // Deleted after the confirmation (not after the cancel), with the folder's content.
            Assert.False(desktop.ContainsKey("Microsoft Office"));
            Assert.False(desktop.ContainsKey("Install Word"));
            // Two dots remain, the second page holding Mail.
            Assert.Equal(2, output[23].Split("#pagerdotindicator")[1].Split("WindowsTaskBar")[0].Split("ImageView").Length - 1);

            // Freeze layout: the move back and a new folder are refused with a toast; nothing changes.
            var prefs = JsonNode.Parse(File.ReadAllText(Prefs(device)));
            // This replaces the whole settings string, so other saved settings are dropped for
            // this run.
            prefs["settings"] = "{\"freezeLayout\":true}";
            File.WriteAllText(Prefs(device), prefs.ToJsonString());
            output = HostSession.Run(device, "wait 1000", "longtap \"Mail\"", "menu \"Move to previous desktop\"", "longtap pagerdesktop", "menu \"New folder\"");
            Assert.Contains("toast:", output[3]);
            Assert.Contains("toast:", output[5]);
            desktop = Desktop(device);
            Assert.Equal(1, (int)desktop["Mail"]["desktopId"]);
            Assert.False(desktop.ContainsKey("New folder"));
        }

        [Fact]
        public void TappingIconsLaunchesTheAppOrOpensTheLink()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"), ("com.example.camera", "Camera"));

            var output = HostSession.Run(device, AddMailAndCamera.Concat(new[] { "tap \"Camera\"", "tap \"Welcome\"", "tap \"Introduction\"", "tap \"This PC\"", "dump" }).ToArray());

            // Index 8 is the Camera tap, 10 the link inside the opened Welcome folder, and 12 the
            // dump with This PC's window.
            Assert.Contains("intent: android.intent.action.MAIN com.example.camera/.Main", output[8]);
            Assert.Contains("intent: android.intent.action.VIEW https://youtu.be/DxV63Qr2zio", output[10]);
            Assert.Contains(output[12].Split('\n'), l => l.Contains("#window_logo") && l.EndsWith("This PC\""));
        }

        [Fact]
        public void TheBackgroundIsABuiltInWallpaperAColourAPickedImageOrTheBingImageOfTheWebReplacement()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            Directory.CreateDirectory(Path.Combine(device, "sdcard"));
            File.WriteAllBytes(Path.Combine(device, "sdcard", "hills.png"), png);
            using var web = new WebServerSession(Directory.CreateTempSubdirectory("web").FullName);
            web.Serve("www.bing.com/HPImageArchive.aspx", "{\"images\":[{\"title\":\"Quiet hills\",\"urlBase\":\"/th?id=OHR.Hills\",\"fullstartdate\":\"202612140800\",\"copyright\":\"Hills (c) Someone\"}]}");
            File.WriteAllBytes(Path.Combine(web.Root, "www.bing.com", "th"), png);

            var output = HostSession.Run(device, new Dictionary<string, string> { ["LAUNCHER_WEB_BASE"] = web.BaseUrl },
                "wait 1000", "longtap pagerdesktop", "menu \"Change background\"", "tap \"Background\"", "tap imageView#3", "tap \"Start slideshow\"", "wait 1000", "tap radioColor", "dump",
                "tap radioSystemWallpaper", "tap selectWallpaperButton", "result CANCELED", "tap selectWallpaperButton", "result OK " + Path.Combine(device, "sdcard", "hills.png"),
                "tap radioBingWallpaper", "wait 1000", "dump");

            // One wallpaper for the pick and one for the slideshow's first step, none after.
            Assert.Equal(2, string.Concat(output[5..10]).Split("intent: set wallpaper bitmap").Length - 1);
            // output[5..10] holds indices 5 to 9, from the tap on the third image view to this
            // dump.
            Assert.Contains("#desktopColorSettingControl", output[9]);
            Assert.Contains("intent: android.intent.action.CHOOSER", output[11]);
            // The cancelled chooser at 12 sets no wallpaper.
            Assert.DoesNotContain("wallpaper", output[12]);
            Assert.Contains("intent: set wallpaper bitmap", output[14]);
            // The pick at 14 sets a bitmap, and switching to Bing at 15 sets one again, either at
            // once or during the wait at 16.
            Assert.Contains("intent: set wallpaper bitmap", output[15] + output[16]);
            Assert.Contains("#bingWallPaperTitle \"Picture of the day: Quiet hills\"", output[17]);
            var settings = JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(Prefs(device)))["settings"]);
            Assert.Equal(3, (int)settings["wallPaperIndex"]);
            Assert.Equal(3, (int)settings["backgroundType"]);
            Assert.Equal("Hills (c) Someone", (string)settings["bingCopyright"]);
        }

        [Fact]
        public void AWidgetPickedFromTheDevicesProvidersIsBoundConfiguredAndPlaced()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            File.WriteAllText(Path.Combine(device, "device.json"), "{\"widgets\":[" +
                "{\"package\":\"com.example.clock\",\"class\":\"com.example.clock.ClockWidget\",\"label\":\"Clock\",\"minWidth\":110,\"minHeight\":40}," +
                "{\"package\":\"com.example.mail\",\"class\":\"com.example.mail.InboxWidget\",\"label\":\"Inbox\",\"minWidth\":250,\"minHeight\":110,\"configure\":\"com.example.mail.InboxConfig\",\"bindAllowed\":true}]}");

            var output = HostSession.Run(device, "wait 1000", "longtap pagerdesktop", "menu \"Add widget\"", "dump", "tap \"Clock\"", "result OK",
                "longtap pagerdesktop", "menu \"Add widget\"", "tap \"Inbox\"", "result CANCELED", "dump");

            // The picker, dumped at index 4, lists both providers from device.json.
            Assert.Contains("#label \"Inbox\"", output[4]);
            // Clock has no bindAllowed, so tapping it asks for bind permission. Inbox has
            // bindAllowed, so it goes straight to its configuration at 9.
            Assert.Contains("intent: android.appwidget.action.APPWIDGET_BIND", output[5]);
            Assert.Contains("intent: android.appwidget.action.APPWIDGET_CONFIGURE com.example.mail/.InboxConfig", output[9]);
            // The bound clock is placed; the inbox whose configuration was cancelled is not.
            Assert.Single(output[11].Split('\n'), l => l.Contains("LauncherAppWidgetHostView"));
            var widgets = Desktop(device).Values.Where(e => (int)e["type"] == 1).ToList();
            // A widget entry's packageName holds the provider package after its '#'.
            Assert.Equal("com.example.clock", ((string)Assert.Single(widgets)["packageName"]).Split('#')[1]);
        }

        [Fact]
        public void AShortcutPickedThroughTheActivityPickerIsPlacedAndLaunches()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            // This is a text replacement, so the label text has to match apps.json exactly.
            File.WriteAllText(Path.Combine(device, "apps.json"), File.ReadAllText(Path.Combine(device, "apps.json"))
                .Replace("\"label\":\"Mail\"", "\"label\":\"Mail\",\"shortcuts\":[{\"id\":\"compose\",\"label\":\"Compose\"}]"));

            var output = HostSession.Run(device, "wait 1000", "longtap pagerdesktop", "menu \"Add shortcut\"", "result OK com.example.mail", "result OK",
                "longtap pagerdesktop", "menu \"Add shortcut\"", "result CANCELED", "tap \"Compose\"");

            Assert.Contains("intent: android.intent.action.PICK_ACTIVITY", output[3]);
            // "result OK com.example.mail" names an installed package, so the host answers with an
            // intent carrying that package, not a data URI. Mail is then asked for a shortcut,
            // answered at 5.
            Assert.Contains("intent: android.intent.action.CREATE_SHORTCUT com.example.mail/.Main", output[4]);
            // The picker cancelled at 8 gives a toast and places nothing.
            Assert.Contains("toast:", output[8]);
            Assert.Contains("intent: android.intent.action.MAIN com.example.mail/.Main extras={shortcut_id=compose}", output[9]);
            // Only one shortcut is placed from the two tries.
            Assert.Single(Desktop(device).Values, e => (int)e["type"] == 4 || (string)e["label"] == "Compose");
        }

        [Fact]
        public void APickedGifStartsTheLiveWallpaperServiceOnceTheSystemScreenIsConfirmed()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            Directory.CreateDirectory(Path.Combine(device, "sdcard"));
            string gif = Path.Combine(device, "sdcard", "waves.gif");
            File.WriteAllBytes(gif, Convert.FromBase64String("R0lGODlhAQABAIAAAP8AAP///yH5BAAAAAAALAAAAAABAAEAAAICRAEAOw=="));

            var output = HostSession.Run(device, "wait 1000", "longtap pagerdesktop", "menu \"Change background\"", "tap \"Background\"",
                "tap radioSystemWallpaper", "tap selectWallpaperButton", "result OK " + gif, "result OK", "wait 300");

            // Index 7 is the GIF pick: it asks for the live wallpaper screen instead of setting a
            // bitmap. The "result OK" at 8 confirms that screen.
            Assert.Contains("intent: android.service.wallpaper.CHANGE_LIVE_WALLPAPER", output[7]);
            Assert.DoesNotContain("set wallpaper bitmap", output[7]);
            Assert.Contains("live wallpaper: com.talmerex.launcher.winx/Com.TalmeRex.Launcher.WinX.Services.LiveWallpaper.LiveWallpaperService", output[8]);
            Assert.Contains("live wallpaper: frame drawn", output[8] + output[9]);
            var settings = JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(Prefs(device)))["settings"]);
            // liveWallperSettings is the key as the app saves it.
            Assert.EndsWith("waves.gif", (string)settings["liveWallperSettings"]["filePath"]);
        }

        [Fact]
        public void ADesktopEntryIsFoundByPackageAndByActivityNameUnlessEitherSideHasNone()
        {
            var list = new[] { new AppUniqueInfo("com.x", "A"), new AppUniqueInfo("com.x", "B"), new AppUniqueInfo("com.y") };

            // An empty activity name matches the first entry of the package.
            Assert.Equal("A", AppServiceBase.FindUniqueItem(list, new AppUniqueInfo("com.x", "")).Name);
            Assert.Equal("B", AppServiceBase.FindUniqueItem(list, new AppUniqueInfo("com.x", "B")).Name);
            // When both names are set and differ, nothing matches.
            Assert.Null(AppServiceBase.FindUniqueItem(list, new AppUniqueInfo("com.x", "C")));
            // A list entry without an activity name matches any name in its package.
            Assert.Equal("com.y", AppServiceBase.FindUniqueItem(list, new AppUniqueInfo("com.y", "Z")).PackageName);
            Assert.Null(AppServiceBase.FindUniqueItem(list, new AppUniqueInfo("com.z")));
        }
    }
}
