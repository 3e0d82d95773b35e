/*
 * Runs the install host's Main with install and uninstall arguments against a fresh temporary
 * folder, then checks the disk: install leaves the given version in Version.txt, uninstall removes
 * the folder, and uninstalling a folder that never existed still returns normally.
 */
using System.IO;
using Xunit;

namespace UninstalActions.Tests
{
    // Drives the custom actions as the setup program does, through the example host
    public class UninstalActionsTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own random temp
        /// folder; the extra "app" level means dir does not exist until install creates it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "app");

        [Fact]
        public void InstallWritesVersionFileIntoPathFolder()
        {
            InstallHost.Program.Main(new[] { "install", dir, "1.2.3" });
            Assert.Equal("1.2.3", File.ReadAllText(Path.Combine(dir, "Version.txt")));
        }

        [Fact]
        public void UninstallDeletesPathFolder()
        {
            InstallHost.Program.Main(new[] { "install", dir, "1.2.3" });
            InstallHost.Program.Main(new[] { "uninstall", dir });
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void UninstallOfMissingFolderDoesNotFail()
        {
            // Nothing was installed first, so the test passes only if Main returns without
            // throwing and leaves no folder behind.
            InstallHost.Program.Main(new[] { "uninstall", dir });
            Assert.False(Directory.Exists(dir));
        }
    }
}
