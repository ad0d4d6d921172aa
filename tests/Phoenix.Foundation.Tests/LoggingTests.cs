/*
 * Covers the composed logging writing a record to its file, usage logging saving only what its
 * whitelist lets through, and the log level read from a log4net file. The first two tests resolve
 * through CompositionTests' provider; the last builds LogLevelCache directly over a temporary
 * configuration file.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Foundation.Tests;

public class LoggingTests
{
    [Fact]
    public void LoggingWritesItsRecordToTheLogFile()
    {
        using var provider = CompositionTests.ComposeLogging();
        var logging = provider.GetRequiredService<ILogging<LoggingTests>>();
        // A fresh GUID in the message lets the assertion find this run's record even if the file
        // also holds records from earlier runs.
        var marker = Guid.NewGuid().ToString();

        logging.Info($"composed logging {marker}");

        var logFile = provider.GetRequiredService<ILogFileProvider>().GetLogFilesPaths().Single();
        // FileShare.ReadWrite lets the read open alongside a handle that still has the file open
        // for writing.
        using var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        Assert.Contains($"INFO  Phoenix.Foundation.Tests.LoggingTests - composed logging {marker}", reader.ReadToEnd());
    }

    [Fact]
    public void UsageLoggingSavesWhitelistedEventsOnly()
    {
        using var provider = CompositionTests.ComposeLogging();
        var usageLogging = provider.GetRequiredService<IApplicationUsageLogging>();
        var directory = Path.Combine(Path.GetTempPath(), "h7-usage-" + Guid.NewGuid().ToString("N"));
        var whitelist = provider.GetRequiredService<IListKnownGodzillaEvents>().GetWhitelistedEvents().ToList();
        usageLogging.Initialize(new AnalyticsConfiguration(Guid.NewGuid(), null, "Phoenix", "1.0", "Windows", "brand", "market", directory, 10, false, whitelist), "DK");

        usageLogging.TrackException(new InvalidOperationException("not sent"));
        usageLogging.TrackEvent(new ApplicationPerformanceEvent(ActionType.Detect, 12));

        // Every JSON file under the directory counts, at any depth; Assert.Single then requires
        // that the exception alone was saved and the performance event produced no file.
        var saved = Directory.GetFiles(directory, "*.json", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
        Assert.Single(saved);
        Assert.Contains("System.InvalidOperationException", saved[0]);
        Assert.DoesNotContain("not sent", saved[0]);
        Directory.Delete(directory, true);
    }

    /// <summary>
    /// Serves as both the provider and the configuration passed to LogLevelCache; its change event
    /// discards every handler, so no reload is ever triggered.
    /// </summary>
    private sealed class ConfigurationFile(string path) : ILoggingConfigurationProvider, ILoggingConfiguration
    {
        public string Log4NetConfigurationPath => path;
        public event EventHandler ConfigurationChanged { add { } remove { } }
        public void Dispose() { }
    }

    [Fact]
    public void AnInfoRootLevelLeavesDebugLoggingOff()
    {
        var path = Path.Combine(Path.GetTempPath(), "h7-level-" + Guid.NewGuid().ToString("N") + ".log4net");
        File.WriteAllText(path, "<configuration><log4net><root><level value=\"INFO\" /></root></log4net></configuration>");
        try
        {
            var configuration = new ConfigurationFile(path);
            var cache = new LogLevelCache(configuration, configuration);

            Assert.Equal(Microsoft.Extensions.Logging.LogLevel.Information, cache.ConfigurationLogLevel);
            Assert.False(cache.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug));
            Assert.True(cache.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Information));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
