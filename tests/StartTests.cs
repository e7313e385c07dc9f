using System.Text.Json.Nodes;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // The launcher starts as Android starts it, shows its first-run desktop and the taskbar,
    // and a second start reads the saved layout.
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheDefaultDesktopTaskbarAndStartMenu()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"), ("com.example.camera", "Camera"));

            // The first start asks once to become the default launcher; the user declines.
            var output = HostSession.Run(device, "tap cancel_button", "dump", "tap WindowsFontIconButton", "dump", "key BACK", "dump").Skip(1).ToList();

            string desktop = output[1];
            Assert.Contains("\"This PC\"", desktop);
            Assert.Contains("\"Recycle bin\"", desktop);
            Assert.Contains("#WindowsFontIconButton", desktop);
            Assert.Contains(DateTime.Now.ToString("HH:"), desktop.Split('\n').Single(l => l.Contains("#TimeButton")));
            Assert.DoesNotContain("#StartMenu_X_Win10", desktop);

            string startMenu = output[3];
            Assert.Contains("#StartMenu_X_Win10", startMenu);
            Assert.Contains("\"Camera\"", startMenu);
            Assert.Contains("\"Mail\"", startMenu);

            Assert.DoesNotContain("#StartMenu_X_Win10", output[5]);
        }

        [Fact]
        public void SecondStartShowsTheSavedDesktopNotTheFirstRunDefaults()
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            Assert.Contains("\"Welcome\"", HostSession.Run(device, "dump")[1]);

            // The saved desktop loses its "Welcome" entry; a start that reads it shows none.
            string prefsFile = Path.Combine(device, "data", "shared_prefs", "MainActivity.json");
            var prefs = JsonNode.Parse(File.ReadAllText(prefsFile));
            var desktopApps = prefs["desktopApps"].AsArray();
            desktopApps.Remove(desktopApps.Single(e => e.GetValue<string>().Contains("\"Welcome\"")));
            File.WriteAllText(prefsFile, prefs.ToJsonString());

            string desktop = HostSession.Run(device, "dump")[1];
            Assert.Contains("\"This PC\"", desktop);
            Assert.DoesNotContain("\"Welcome\"", desktop);
        }
    }
}
