/*
 * Tests start-up helpers one by one. They cover the splash-screen timing storage across cultures
 * and on broken files, the expiry condition built from a build's expiry date, and the
 * single-instance check over named mutexes. The storage tests write and delete the settings file
 * themselves and read it back through a fresh storage.
 */
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Bootstrapper;

namespace Phoenix.Application.Tests;

// The splash settings lie in the installation's data folder, a setting the start tests change.
[Collection("Start")]
public class StartTests
{
    [Fact]
    public void TheSplashScreenTimingsOfTheLastStartAreKeptWhateverTheCultureAndABrokenFileReadsAsNone()
    {
        var storage = new SplashScreenSettingsStorage(new SplashScreenSettingsFile());
        var folder = System.Configuration.ConfigurationManager.AppSettings["CommonApplicationData"];
        // Falls back to the test's base directory when the setting is empty; the test expects the
        // storage to read this same file, since the contents written below must reach Load.
        var path = Path.Combine(string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : folder, "SplashScreenSettings.xml");
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // Saving under de-DE, where 0.25 would print as "0,25", and loading under the
            // invariant culture shows the stored numbers do not follow the current culture.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            storage.Save(new SplashScreenSettings(new List<double> { 0.25, 1.5, 3.75 }));
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(new[] { 0.25, 1.5, 3.75 }, storage.Load().TimeStamps);

            // A file with an empty TimeStamps element must load as an empty list, not fail.
            File.WriteAllText(path, "<SplashScreenSettings><TimeStamps></TimeStamps></SplashScreenSettings>");
            Assert.Empty(storage.Load().TimeStamps);
        }
        finally
        {
            // Restores the culture and removes the file so later tests in the collection start
            // without it.
            CultureInfo.CurrentCulture = culture;
            File.Delete(path);
        }
    }

    [Fact]
    public void AHalfWrittenSplashScreenSettingsFileReadsAsNone()
    {
        var storage = new SplashScreenSettingsStorage(new SplashScreenSettingsFile());
        var folder = System.Configuration.ConfigurationManager.AppSettings["CommonApplicationData"];
        var path = Path.Combine(string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : folder, "SplashScreenSettings.xml");
        try
        {
            // The XML is cut off mid-element, so it is not well formed; Load must still give an
            // empty list.
            File.WriteAllText(path, "<SplashScreenSettings><TimeStamps>0.25,1.5");
            Assert.Empty(storage.Load().TimeStamps);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void TheBuildCountsAsExpiredOnlyAfterItsExpiryDay()
    {
        bool IsExpired(DateTime expiryDate)
        {
            var catalog = new ConditionCatalog();
            ExpiryDateHandler.RegisterExpiryDateCondition(catalog, expiryDate);
            return catalog.IsTrue("IsExpired", null);
        }

        // The condition is false on the expiry day itself and true only once that day has passed,
        // e.g. yesterday's date gives true.
        Assert.False(IsExpired(new PhoenixVersion().ExpiryDate));
        Assert.False(IsExpired(DateTime.Today));
        Assert.True(IsExpired(DateTime.Today.AddDays(-1)));
    }

    [Fact]
    public void AStartFindsAnotherRunningInstanceByItsMutexes()
    {
        // Fresh GUID names keep any other process or earlier run from already holding these
        // mutexes.
        var names = new[] { "PhoenixTest-" + Guid.NewGuid().ToString("N"), "PhoenixTest-" + Guid.NewGuid().ToString("N") };

        SingleInstanceHandler.ObtainMutexes(names);
        Assert.True(SingleInstanceHandler.ZeroInstanceRunningOnMachine());
        SingleInstanceHandler.Release();

        // Created as initially owned, so this thread holds names[1] as another running instance
        // would; it is released before disposal.
        using (var otherInstance = new Mutex(true, names[1]))
        {
            SingleInstanceHandler.ObtainMutexes(names);
            Assert.False(SingleInstanceHandler.ZeroInstanceRunningOnMachine());
            SingleInstanceHandler.Release();
            otherInstance.ReleaseMutex();
        }
    }
}
