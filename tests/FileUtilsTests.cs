/*
 * Checks FileUtils against real folders under the temp path: probing writability, recognising an
 * installation by its two required files, and normalising a trailing backslash.
 */
using System.IO;
using Xunit;

namespace WinoseLauncher.Tests
{
    // <summary>
    // The checks on folders that the database and export dialogs rest on
    // </summary>
    public class FileUtilsTests
    {
        [Fact]
        public void OnlyAnExistingWritableFolderIsWritable()
        {
            // The probe file can be created here and is deleted on close, so the result is true.
            Assert.True(FileUtils.IsDirectoryWritable(Path.GetTempPath()));
            // The folder does not exist, so File.Create throws an IOException and the method
            // returns false.
            Assert.False(FileUtils.IsDirectoryWritable(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
            // A folder where no file can be created also gives false, through one of the caught
            // exceptions.
            Assert.False(FileUtils.IsDirectoryWritable("/proc"));
        }

        [Fact]
        public void InstallationNeedsManageScriptAndPython()
        {
            var location = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(location, "winose"));
            File.WriteAllText(Path.Combine(location, "winose", "manage.py"), "");

            // Only manage.py exists yet, and both files are required.
            Assert.False(FileUtils.CheckWinoseLocation(location));

            Directory.CreateDirectory(Path.Combine(location, "python"));
            File.WriteAllText(Path.Combine(location, "python", "python.exe"), "");

            Assert.True(FileUtils.CheckWinoseLocation(location));
            // The trailing backslash is trimmed and re-added, giving the same paths.
            Assert.True(FileUtils.CheckWinoseLocation(location + "\\"));
            // Empty and null stop at the IsNullOrEmpty check before any file lookup.
            Assert.False(FileUtils.CheckWinoseLocation(""));
            Assert.False(FileUtils.CheckWinoseLocation(null));
        }

        [Fact]
        public void EnsureBackslashLeavesOneTrailingBackslash()
        {
            Assert.Equal("C:\\Old\\", FileUtils.EnsureBackslash("C:\\Old"));
            Assert.Equal("C:\\Old\\", FileUtils.EnsureBackslash("C:\\Old\\"));
            // An empty string is returned unchanged, not turned into a lone backslash.
            Assert.Equal("", FileUtils.EnsureBackslash(""));
        }
    }
}
