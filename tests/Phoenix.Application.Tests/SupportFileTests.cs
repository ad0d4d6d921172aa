/*
 * Composes the Windows common services in a plain service collection and logs one line carrying a
 * unique marker. It then saves the support file as a zip in the temp folder and checks two things:
 * the first log file's entry holds that line, and the trace log has an entry.
 */
using System.IO.Compression;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Common.Composition.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator and log files with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class SupportFileTests
{
    /// <summary>
    /// Lets the built-in provider, which has no Lazy&lt;T&gt; support of its own, hand out
    /// Lazy&lt;T&gt; that resolves T on first use; registered as an open generic below.
    /// </summary>
    private sealed class LazyService<T> : Lazy<T>
    {
        public LazyService(IServiceProvider provider) : base(() => provider.GetRequiredService<T>())
        {
        }
    }

    [Fact]
    public void TheSupportFileZipsTheLogFilesAndTheTraceLog()
    {
        var services = new ServiceCollection();
        services.AddTransient(typeof(Lazy<>), typeof(LazyService<>));
        new ContainerConfiguration().Configure(services);
        using var provider = services.BuildServiceProvider();
        // One GUID both marks the log line and names the zip, so neither clashes with another run.
        var marker = Guid.NewGuid().ToString();
        provider.GetRequiredService<ILogging<SupportFileTests>>().Info($"support file {marker}");
        var logFiles = provider.GetRequiredService<ILogFileProvider>();
        var zipPath = Path.Combine(Path.GetTempPath(), $"support-{marker}.zip");

        new SupportFile(logFiles).SaveSupportFile(zipPath);

        using var zip = ZipFile.OpenRead(zipPath);
        // Zip entries are named by file name only, without the log folder.
        var logName = Path.GetFileName(logFiles.GetLogFilesPaths().First());
        using (var reader = new StreamReader(zip.GetEntry(logName)!.Open()))
        {
            Assert.Contains($"support file {marker}", reader.ReadToEnd());
        }
        Assert.NotNull(zip.GetEntry(logFiles.GetTraceLogFileName()));
        zip.Dispose();
        File.Delete(zipPath);
    }
}
