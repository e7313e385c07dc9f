using System.Diagnostics;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    /// <summary>Runs the host program (stubs/Host) on a device folder, as the README's start command
    /// does, feeds it commands and returns what it printed, one block per command.</summary>
    public static class HostSession
    {
        /// <summary>A new device folder with apps.json listing these apps (package, label).</summary>
        public static string NewDevice(params (string Package, string Label)[] apps)
        {
            string folder = Directory.CreateTempSubdirectory("device").FullName;
            string json = string.Join(",", apps.Select(a => $"{{\"package\":\"{a.Package}\",\"activity\":\"{a.Package}.Main\",\"label\":\"{a.Label}\"}}"));
            File.WriteAllText(Path.Combine(folder, "apps.json"), "[" + json + "]");
            return folder;
        }

        /// <summary>Starts the launcher on the device, runs the commands and quits: element 0 is what the
        /// start printed, element i what command i printed.</summary>
        public static List<string> Run(string device, params string[] commands) => Run(device, new Dictionary<string, string>(), commands);

        /// <summary>As Run, with these environment variables for the host (e.g. LAUNCHER_WEB_BASE).</summary>
        public static List<string> Run(string device, Dictionary<string, string> environment, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "LauncherHost.dll")}\" --device \"{device}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var (name, value) in environment)
                start.Environment[name] = value;
            using var process = Process.Start(start);
            var errors = process.StandardError.ReadToEndAsync();
            foreach (var command in commands.Append("quit"))
                process.StandardInput.WriteLine(command);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000), "the host did not quit");
            Assert.True(process.ExitCode == 0, "the host failed: " + errors.Result + output);
            Assert.DoesNotContain("Exception", errors.Result);

            var blocks = new List<string> { "" };
            foreach (var line in output.Split('\n'))
            {
                if (line.StartsWith("> "))
                    blocks.Add("");
                else
                    blocks[blocks.Count - 1] += line + "\n";
            }
            return blocks;
        }
    }
}
