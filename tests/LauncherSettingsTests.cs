/*
 * Tests LauncherSettings through its constructor and its change notifications, with
 * Properties.Settings.Default set or reloaded first, since that shared object holds the stored
 * values.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace WinoseLauncher.Tests
{
    // <summary>
    // Settings as the main window binds them, saved in the user's settings
    // </summary>
    public class LauncherSettingsTests
    {
        [Fact]
        public void TimeZonesComeFromTheResourceWithBerlinAsDefault()
        {
            // A blank stored time zone lets the constructor fall back to "Europe/Berlin".
            Properties.Settings.Default.TimeZone = "";

            var settings = new LauncherSettings();

            Assert.Contains("UTC", settings.AvailableTimeZones);
            Assert.Contains("America/New_York", settings.AvailableTimeZones);
            Assert.DoesNotContain("", settings.AvailableTimeZones);
            Assert.Equal("Europe/Berlin", settings.TimeZone);
        }

        [Fact]
        public void DatabasePathIsNotifiedAndKeptAfterReload()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var settings = new LauncherSettings();
            var changes = new List<string>();
            settings.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            settings.DatabasePath = folder;
            // Reload drops values that were never saved, so a DatabasePath that survives it was
            // written to the stored settings.
            Properties.Settings.Default.Reload();

            // Setting the path raises exactly two notices, DatabasePath first and HasDataBasePath
            // second.
            Assert.Equal(new[] { "DatabasePath", "HasDataBasePath" }, changes);
            Assert.Equal(folder, settings.DatabasePath);
            Assert.True(settings.HasDataBasePath);

            Directory.Delete(folder);
            // HasDataBasePath is worked out on each read from the folder on disk, so deleting the
            // folder turns it false without a new set.
            Assert.False(settings.HasDataBasePath);
        }
    }
}
