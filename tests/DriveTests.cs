using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // The FTP drive (against Debian's pyftpdlib) and the OneDrive drive (against stubs/DriveServer).
    public class DriveTests
    {
        /// <summary>A server process serving a new folder, Root; stopped on Dispose.</summary>
        sealed class Server : IDisposable
        {
            /// <summary>
            /// Each server gets its own new temporary folder, and the tests write the remote side's
            /// files straight into it.
            /// </summary>
            public readonly string Root = Directory.CreateTempSubdirectory("drive").FullName;
            public string Address, Url;
            Process process;

            /// <summary>Debian's pyftpdlib on port 21 (the code's FTP client always uses the default port) of
            /// the first loopback address where that port is free.</summary>
            public static Server Ftp(string user, string password)
            {
                var server = new Server();
                for (int n = 1; server.Address == null; n++)
                    try { var probe = new TcpListener(IPAddress.Parse("127.0.0." + n), 21); probe.Start(); probe.Stop(); server.Address = "127.0.0." + n; }
                    catch (SocketException) when (n < 50) { }
                // -w gives the user write access, which the delete and upload steps need. The
                // folder is quoted because the temporary path may contain spaces.
                server.process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i {server.Address} -p 21 -w -d \"{server.Root}\" -u {user} -P {password}") { RedirectStandardError = true });
                // Standard error is redirected and then read and thrown away, so the server cannot
                // stall on a full pipe.
                server.process.ErrorDataReceived += (_, _) => { };
                server.process.BeginErrorReadLine();
                // Polls every 100 ms until a connection succeeds. Once about 10 s have passed, the
                // SocketException is no longer caught and escapes.
                for (int waited = 0; ; waited += 100)
                    try { using var client = new TcpClient(server.Address, 21); return server; }
                    catch (SocketException) when (waited < 10000) { Thread.Sleep(100); }
            }

            /// <summary>stubs/DriveServer on a free loopback port, for the bearer of the token.</summary>
            public static Server Drive(string token)
            {
                var server = new Server();
                server.process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "DriveServer.dll")}\" --root \"{server.Root}\" --token {token}") { RedirectStandardOutput = true });
                // ReadLine blocks until the server prints its first line, so that line also serves
                // as the ready signal; the second space-separated word is the base URL. If the
                // server exits before printing, ReadLine returns null and Split throws.
                server.Url = server.process.StandardOutput.ReadLine().Split(' ')[1];
                return server;
            }

            public void Dispose()
            {
                // Waiting for the exit makes sure the process is gone before the next test starts
                // another.
                process.Kill();
                process.WaitForExit();
            }
        }

        /// <summary>The app's own setting OneDriveGraphBaseUrl, saved after a first start, points at the drive.</summary>
        static void PointOneDriveAt(string device, Server drive)
        {
            // This file exists only after the app has started once on the device, so a run must
            // come before this call.
            string prefsFile = Path.Combine(device, "data", "shared_prefs", "MainActivity.json");
            var prefs = JsonNode.Parse(File.ReadAllText(prefsFile));
            // agnosticSettings is a JSON document kept as a string inside the prefs, so it is
            // parsed separately and written back as a string.
            var agnostic = JsonNode.Parse((string)prefs["agnosticSettings"]);
            // The stored value is the server's base URL followed by /v1.0.
            agnostic["oneDriveGraphBaseUrl"] = drive.Url + "/v1.0";
            prefs["agnosticSettings"] = agnostic.ToJsonString();
            File.WriteAllText(prefsFile, prefs.ToJsonString());
        }

        /// <summary>
        /// The token goes into the JSON unescaped, so it must contain no quote or backslash.
        /// </summary>
        static void Account(string device, string token) =>
            File.WriteAllText(Path.Combine(device, "device.json"), $"{{\"microsoftAccount\":{{\"username\":\"anna@example.com\",\"token\":\"{token}\"}}}}");

        /// <summary>
        /// Everything from the first dialog window onward. With no dialog in the dump, IndexOf
        /// gives -1 and the range throws.
        /// </summary>
        static string Dialog(string dump) => dump[dump.IndexOf("window: Dialog")..];

        [Fact]
        public void FtpDriveIsSetUpValidatedBrowsedUploadedDownloadedDeletedAndSignedOut()
        {
            using var ftp = Server.Ftp("anna", "s3cret");
            File.WriteAllText(Path.Combine(ftp.Root, "a.txt"), "a");
            Directory.CreateDirectory(Path.Combine(ftp.Root, "old"));
            File.WriteAllText(Path.Combine(ftp.Root, "old", "x.txt"), "x");
            Directory.CreateDirectory(Path.Combine(ftp.Root, "docs"));
            File.WriteAllText(Path.Combine(ftp.Root, "docs", "b.txt"), "remote b");

            string device = HostSession.NewDevice();
            string documents = Path.Combine(device, "sdcard", "Documents");
            Directory.CreateDirectory(Path.Combine(documents, "upfolder"));
            Directory.CreateDirectory(Path.Combine(documents, "inbox"));
            File.WriteAllText(Path.Combine(documents, "up1.txt"), "local 1");
            File.WriteAllText(Path.Combine(documents, "upfolder", "in.txt"), "local in");

            // Each field takes three commands: tap its button, type the text, then tap the same
            // button again.
            string[] field(int n, string value) => new[] { $"tap editValueButton#{n}", $"type editValueText {value}", $"tap editValueButton#{n}" };
            var commands = new List<string> {
                "tap \"This PC\"", "tap \"Files memory container\"", "tap \"FTP drive\"", "wait 500", "dump",   // 5: not set up
                "tap ok_button", "wait 500" };                                                                   // 6: opens Personalize
            // The leading space and upper-case scheme are typed exactly as shown; the later
            // successful validation shows the app accepts them.
            commands.AddRange(field(1, " FTP://" + ftp.Address));
            commands.AddRange(field(2, "anna"));
            commands.AddRange(field(3, "wrong"));
            commands.AddRange(new[] { "tap validateFtpConnection", "wait 5000", "tap validationResultsIcon", "dump" });
            int wrongPassword = commands.Count;   // output[i] is what command i - 1 printed
            commands.Add("tap ok_button");
            commands.AddRange(field(3, "s3cret"));
            commands.AddRange(new[] { "tap validateFtpConnection", "wait 1500", "tap validationResultsIcon", "dump" });
            int validated = commands.Count;
            commands.Add("tap ok_button");
            // The root dump is the third command added below, at commands.Count + 2, so its output
            // sits one place further on.
            int browse = commands.Count + 3;
            commands.AddRange(new[] { "tap \"FTP drive\"", "wait 1000", "dump",                                  // browse: the root
                "longtap \"a.txt\"", "tap \"Delete\"", "tap ok_button", "wait 800",
                "longtap \"old\"", "tap \"Delete\"", "tap ok_button", "wait 800",
                "tap \"This PC\"", "wait 300", "tap \"Documents\"", "wait 500",                                   // a second window: C:
                "longtap \"up1.txt\"", "tap \"Copy\"", "longtap \"docs\"", "tap \"Paste\"", "wait 2000",
                "longtap \"upfolder\"", "tap \"Copy\"", "longtap \"docs\"", "tap \"Paste\"", "wait 2000",
                "longtap \"docs\"", "tap \"Copy\"", "longtap \"inbox\"", "tap \"Paste\"", "wait 2500",
                "tap \"docs\"", "wait 800", "dump",
                "tap \"b.txt\"", "longtap \"b.txt\"", "tap \"Signout\"", "tap \"upfolder\" #2", "wait 500",
                "tap signoutFtpAccount", "tap ok_button", "wait 300", "dump" });
            var output = HostSession.Run(device, commands.ToArray());

            // output[5] is what the fifth command, the first dump, printed, before any settings
            // were entered.
            Assert.Contains("\"Could not connect to the FTP server.\"", Dialog(output[5]));
            Assert.Contains("530", Dialog(output[wrongPassword]));        // the server's own answer to the wrong password
            Assert.Contains("\"Connected to the FTP server.\"", Dialog(output[validated]));
            Assert.Contains("\"a.txt\"", output[browse]);
            // Only docs remains: both deletions went through and both uploads landed inside docs.
            Assert.Equal(new[] { "docs" }, Directory.GetFileSystemEntries(ftp.Root).Select(Path.GetFileName));
            // List.IndexOf matches whole strings, so it finds the plain tap on docs and not the
            // long taps. Its dump comes two commands later, so its output is three places on.
            Assert.Contains("\"upfolder\"", output[commands.IndexOf("tap \"docs\"") + 3]);
            Assert.Equal("local 1", File.ReadAllText(Path.Combine(ftp.Root, "docs", "up1.txt")));
            Assert.Equal("local in", File.ReadAllText(Path.Combine(ftp.Root, "docs", "upfolder", "in.txt")));
            // The download of docs runs after both uploads, so the copied folder also holds the
            // uploaded upfolder.
            Assert.Equal("remote b", File.ReadAllText(Path.Combine(documents, "inbox", "docs", "b.txt")));
            Assert.Equal("local in", File.ReadAllText(Path.Combine(documents, "inbox", "docs", "upfolder", "in.txt")));
            // An FTP file is not opened; the item menu's sign-out leaves the FTP drive unreachable.
            int signout = commands.IndexOf("tap \"b.txt\"") + 1;
            Assert.Contains("toast: Files on the FTP drive cannot be opened here.", output[signout]);
            // The toast may be printed by the sign-out tap or by the tap on upfolder that follows
            // it, so both outputs are searched.
            Assert.Contains("toast: The launcher has no permission to open FTP drive//docs/upfolder.", output[signout + 3] + output[signout + 4]);

            // The settings keep host, user and password encrypted, and sign-out empties them.
            string prefs = File.ReadAllText(Path.Combine(device, "data", "shared_prefs", "MainActivity.json"));
            // Neither the password nor the host may appear in plain text in the saved settings.
            Assert.DoesNotContain("s3cret", prefs);
            Assert.DoesNotContain(ftp.Address, prefs);
            Assert.Contains("\"anna\"", output[validated]);
            string signedOut = output[^2];
            Assert.DoesNotContain("\"anna\"", signedOut);
            Assert.DoesNotContain(ftp.Address, signedOut);
        }

        [Fact]
        public void OneDriveIsRegisteredBrowsedFilledFromAndToCAndSignedOut()
        {
            // The server accepts only this token, so the expired-token step below is refused.
            using var drive = Server.Drive("good-token");
            File.WriteAllText(Path.Combine(drive.Root, "one.txt"), "one");
            Directory.CreateDirectory(Path.Combine(drive.Root, "docs"));
            File.WriteAllText(Path.Combine(drive.Root, "docs", "two.txt"), "remote two");
            string device = HostSession.NewDevice();
            string documents = Path.Combine(device, "sdcard", "Documents");
            Directory.CreateDirectory(Path.Combine(documents, "inbox"));
            File.WriteAllText(Path.Combine(documents, "up.txt"), "local up");
            string[] fileExplorerSettings = { "tap WindowsFontIconButton", "tap personalizeButton", "wait 300", "tap \"File explorer\"", "wait 300" };
            string[] openOneDrive = { "tap \"This PC\"", "wait 300", "tap \"Files memory container\"", "tap \"OneDrive\"", "wait 1000" };

            // No Microsoft account on the device: the sign-in is cancelled and the register button stays.
            var cancelled = HostSession.Run(device, fileExplorerSettings.Concat(new[] { "tap registerOneDriveAccount", "wait 500", "dump" }).ToArray());
            // cancelled[6] is the output of the tap on the register button, the sixth command.
            Assert.Contains("signin: Microsoft account: cancelled", cancelled[6]);
            Assert.Contains("#registerOneDriveAccount", cancelled[8]);
            Assert.DoesNotContain("#signoutOneDriveAccount", cancelled[8]);

            // The drive's address is the app's own setting; the account's token is one the drive refuses.
            PointOneDriveAt(device, drive);
            Account(device, "expired-token");
            var refused = HostSession.Run(device, openOneDrive.Append("dump").ToArray());
            Assert.Contains("signin: Microsoft account: anna@example.com", refused[4]);
            Assert.Contains("toast: The launcher has no permission to open OneDrive.", refused[4]);
            Assert.DoesNotContain("\"one.txt\"", refused[6]);

            Account(device, "good-token");
            var output = HostSession.Run(device, fileExplorerSettings.Concat(openOneDrive).Concat(new[] { "dump",
                "tap \"This PC\"", "wait 300", "tap \"Documents\"", "wait 300",
                "longtap \"up.txt\"", "tap \"Copy\"", "longtap \"docs\"", "tap \"Paste\"", "wait 2000",
                "longtap \"one.txt\"", "tap \"Delete\"", "tap ok_button", "wait 800",
                "tap \"docs\"", "wait 800", "dump",
                "longtap \"two.txt\"", "tap \"Copy\"", "longtap \"inbox\"", "tap \"Paste\"", "wait 2000",
                "tap signoutOneDriveAccount", "wait 500", "dump" }).ToArray());
            // fileExplorerSettings and openOneDrive add ten commands before the dump, so its
            // output is output[11].
            string browsed = output[11];
            Assert.Contains("#signoutOneDriveAccount", browsed);
            Assert.Contains("\"anna@example.com\"", browsed);
            Assert.Contains("\"one.txt\"", browsed);
            Assert.Contains("\"up.txt\"", output[^10]);
            Assert.Equal("local up", File.ReadAllText(Path.Combine(drive.Root, "docs", "up.txt")));
            Assert.False(File.Exists(Path.Combine(drive.Root, "one.txt")));
            Assert.Equal("remote two", File.ReadAllText(Path.Combine(documents, "inbox", "two.txt")));
            Assert.Contains("#registerOneDriveAccount", output[^2]);
            Assert.DoesNotContain("#signoutOneDriveAccount", output[^2]);
            Assert.DoesNotContain("\"anna@example.com\"", output[^2]);
        }

        [Fact]
        public void OneDriveSharesMovesWithinAndCopiesLargeFilesAndFoldersBothWays()
        {
            using var drive = Server.Drive("good-token");
            File.WriteAllText(Path.Combine(drive.Root, "one.txt"), "one");
            Directory.CreateDirectory(Path.Combine(drive.Root, "archive"));
            Directory.CreateDirectory(Path.Combine(drive.Root, "docs"));
            string device = HostSession.NewDevice();
            string documents = Path.Combine(device, "sdcard", "Documents");
            Directory.CreateDirectory(Path.Combine(documents, "inbox"));
            Directory.CreateDirectory(Path.Combine(documents, "photos", "sub"));
            File.WriteAllText(Path.Combine(documents, "photos", "sub", "b.txt"), "b");
            // 5 * 1024 * 1024 + 7 = 5,242,887 bytes. The fixed seed makes the content identical on
            // every run, so the byte comparison below is repeatable.
            byte[] big = new byte[5 * 1024 * 1024 + 7];   // above the simple-upload limit: sent in chunks
            new Random(1).NextBytes(big);
            File.WriteAllBytes(Path.Combine(documents, "big.bin"), big);
            Account(device, "good-token");

            // Without the app's own setting, the Graph address goes through LAUNCHER_WEB_BASE.
            var output = HostSession.Run(device, new Dictionary<string, string> { ["LAUNCHER_WEB_BASE"] = drive.Url }, "tap \"This PC\"", "wait 300", "tap \"Files memory container\"", "tap \"OneDrive\"", "wait 1000",
                "longtap \"one.txt\"", "tap \"Share\"", "wait 800",                                          // 7
                "longtap \"one.txt\"", "tap \"Cut\"", "longtap \"archive\"", "tap \"Paste\"", "wait 2000",
                "tap \"This PC\"", "wait 300", "tap \"Files memory container\"", "wait 500", "dump",          // 18
                "tap \"Documents\"", "wait 500",
                "longtap \"big.bin\"", "tap \"Copy\"", "longtap \"docs\"", "tap \"Paste\"", "wait 3000",
                "longtap \"photos\"", "tap \"Copy\"", "longtap \"docs\"", "tap \"Paste\"", "wait 2500",
                "longtap \"archive\"", "tap \"Copy\"", "longtap \"inbox\"", "tap \"Paste\"", "wait 2500",
                "longtap \"archive\"", "tap \"Signout\"", "wait 500", "tap \"archive\"", "wait 500");       // the item menu's sign-out

            Assert.Contains(drive.Url + "/share/view/one.txt", output[7]);
            Assert.Equal("one", File.ReadAllText(Path.Combine(drive.Root, "archive", "one.txt")));
            Assert.False(File.Exists(Path.Combine(drive.Root, "one.txt")));
            Assert.Contains("MB free of 5120 MB", output[18]);
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(drive.Root, "docs", "big.bin")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(drive.Root, "docs", "photos", "sub", "b.txt")));
            Assert.Equal("one", File.ReadAllText(Path.Combine(documents, "inbox", "archive", "one.txt")));
            Assert.Contains("toast: The launcher has no permission to open OneDrive/archive.", output[^3]);
        }
    }
}
