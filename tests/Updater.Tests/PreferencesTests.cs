/*
 * Writes preferences to the updater's preferences file and reads them back, then checks how an
 * unreadable file and a missing file are read. Both tests use the fixed file name from Config and
 * delete the file at the end, so later reads start without it.
 */
using System;
using System.IO;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.UpdateController;
using Galmeria.Genesis.SoftwareUpdater.UpdateController.Persisting;
using Xunit;

[Collection("Updater")]
public class PreferencesTests
{
    public PreferencesTests(UpdaterFixture fixture)
    {
    }

    [Fact]
    public void Preferences_are_written_and_read_back()
    {
        var snooze = new DateTime(2030, 1, 2, 3, 4, 5);
        // Each field gets a non-default value, so a field dropped in the round trip would fail an
        // assert. ClientID is not set here and is compared as the value it got at construction.
        var preferences = new Preferences
        {
            AutomaticUpdateCheckInterval = AutomaticUpdateInterval.Daily,
            AutomaticDownloadEnabled = true,
            AutomaticInstallEnabled = false,
            SnoozeUpdate = snooze,
            SnoozeInstall = snooze.AddDays(1)
        };

        PreferenceAccess.WritePreferencesToFile(preferences);
        var read = PreferenceAccess.ReadPreferencesFromFile();

        Assert.Equal(AutomaticUpdateInterval.Daily, read.AutomaticUpdateCheckInterval);
        Assert.True(read.AutomaticDownloadEnabled);
        Assert.False(read.AutomaticInstallEnabled);
        Assert.Equal(snooze, read.SnoozeUpdate);
        Assert.Equal(snooze.AddDays(1), read.SnoozeInstall);
        Assert.Equal(preferences.ClientID, read.ClientID);
        File.Delete(Config.PreferencesFileName);
    }

    [Fact]
    public void An_unreadable_preferences_file_is_reported_and_a_missing_one_gives_the_defaults()
    {
        Directory.CreateDirectory(Config.ApplicationUpdaterFolder);
        // A file with Hourly as its interval must make the read throw PreferencesException.
        File.WriteAllText(Config.PreferencesFileName, "<Preferences><AutomaticUpdateCheckInterval>Hourly</AutomaticUpdateCheckInterval></Preferences>");
        Assert.Throws<PreferencesException>(() => PreferenceAccess.ReadPreferencesFromFile());

        File.Delete(Config.PreferencesFileName);
        // With the file deleted, the read returns the defaults, among them a weekly check.
        Assert.Equal(AutomaticUpdateInterval.Weekly, PreferenceAccess.ReadPreferencesFromFile().AutomaticUpdateCheckInterval);
    }
}
