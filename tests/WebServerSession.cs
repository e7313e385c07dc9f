using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    /// <summary>Runs the web replacement server (stubs/WebServer) on a folder, on a free loopback port.</summary>
    public sealed class WebServerSession : IDisposable
    {
        readonly Process process;

        public WebServerSession(string root)
        {
            Root = root;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "LauncherWebServer.dll")}\" --root \"{root}\" --port {port}")
            {
                RedirectStandardOutput = true,
            });
            Assert.StartsWith("listening", process.StandardOutput.ReadLine());
            BaseUrl = $"http://127.0.0.1:{port}";
        }

        public string Root { get; }

        /// <summary>The value of the app's LAUNCHER_WEB_BASE setting that points it at this server.</summary>
        public string BaseUrl { get; }

        /// <summary>Serves content at https://HOST/PATH as the app addresses it.</summary>
        public void Serve(string hostAndPath, string content)
        {
            string file = Path.Combine(Root, hostAndPath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        /// <summary>The bodies posted to https://HOST/PATH, oldest first.</summary>
        public string[] Posts(string hostAndPath)
        {
            string folder = Path.Combine(Root, hostAndPath + ".posts");
            return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Select(File.ReadAllText).ToArray() : Array.Empty<string>();
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }
}
