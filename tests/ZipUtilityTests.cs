using Com.TalmeRex.Launcher.WinX.Utility;
using Xunit;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // File explorer compress/extract (FileExplorerService): a folder is zipped beside itself and
    // extracted next to the archive into a folder named after the text before ".zip".
    public class ZipUtilityTests
    {
        [Fact]
        public void ZipThenUnzipRestoresTheFolderBesideTheArchive()
        {
            string root = Directory.CreateTempSubdirectory("zip").FullName;
            string folder = Path.Combine(root, "Photos");
            Directory.CreateDirectory(Path.Combine(folder, "Trip"));
            File.WriteAllText(Path.Combine(folder, "Trip", "a.txt"), "sea");

            Assert.True(ZipUtility.TryZip(folder));
            Directory.Delete(folder, true);

            Assert.True(ZipUtility.TryUnzip(folder + ".zip"));
            Assert.Equal("sea", File.ReadAllText(Path.Combine(folder, "Trip", "a.txt")));
        }

        [Fact]
        public void UnzipOfABrokenArchiveReportsFailure()
        {
            string root = Directory.CreateTempSubdirectory("zip").FullName;
            string broken = Path.Combine(root, "broken.zip");
            File.WriteAllText(broken, "not a zip");

            Assert.False(ZipUtility.TryUnzip(broken));
        }
    }
}
