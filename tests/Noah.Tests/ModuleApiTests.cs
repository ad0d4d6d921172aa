/*
 * Tests ModuleApiFactory end to end. Connecting must start exactly one Noah proxy console process.
 * A fitting action is saved and read back through patient, action and session queries. After
 * disposal the proxy process must go away, and an ActionAdded event for the saved action must have
 * been received. Processes are counted by reading /proc, so the count works only where /proc
 * exists.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ModuleApi;
using Microsoft.Extensions.Logging.Abstractions;

namespace Noah.Tests;

public class ModuleApiTests
{
    private sealed class Log4NetConfiguration : ILoggingConfigurationProvider
    {
        /// <summary>
        /// The log4net configuration is read from the NoahProxy folder beside the test binaries.
        /// </summary>
        public string Log4NetConfigurationPath => Path.Combine(AppContext.BaseDirectory, "NoahProxy", "log4net.config");
    }

    /// <summary>
    /// Processes running the Noah proxy console on this application's pipe, which 297 names after the
    /// proxy and the application (Linux: read from /proc).
    /// </summary>
    private static int ProxyProcessCount()
    {
        // /proc/<pid>/cmdline separates arguments with NUL bytes, so the NULs around the pipe name
        // make it match only a whole argument.
        var pipeArgument = "\0Phoenix.NoahProxy.Console." + AppDomain.CurrentDomain.FriendlyName + "\0";
        return Directory.GetDirectories("/proc").Count(d => SafeRead(Path.Combine(d, "cmdline")).Contains(pipeArgument));
    }

    private static string SafeRead(string file)
    {
        // A process can exit or be unreadable between listing and reading; such entries count as
        // no match.
        try { return File.ReadAllText(file); } catch (IOException) { return string.Empty; } catch (UnauthorizedAccessException) { return string.Empty; }
    }

    [Fact]
    public async Task ModuleApiStartsTheNoahProxyAndSavesAFittingThroughIt()
    {
        var factory = new ModuleApiFactory(new Logging<ModuleApiFactory>(loggerFactory: NullLoggerFactory.Instance), new Log4NetConfiguration(), null);
        var events = new List<NoahNotificationEventArgs>();
        int actionId;
        using (var moduleApi = factory.Create())
        {
            moduleApi.EventReceived += (_, e) => { lock (events) events.Add(e); };

            Assert.Equal(ModuleConnectionResult.Ok, await moduleApi.Connect(7));
            Assert.Equal(1, ProxyProcessCount());
            var patient = await moduleApi.GetCurrentPatient();
            // The 70-character description is expected back as 63 characters.
            var action = moduleApi.CreateAction(4, new string('x', 70), DateTime.Now, new byte[] { 1, 2, 3 }, 500, new byte[] { 7 }, 1);
            actionId = await moduleApi.SaveAction(action);
            var saved = Assert.Single(await moduleApi.GetActions(), a => a.Id == actionId);
            var session = await moduleApi.GetCurrentSession();

            Assert.True(patient.Id > 0);
            Assert.Equal(63, saved.Description.Length);
            Assert.Equal(new byte[] { 1, 2, 3 }, await saved.GetPublicData());
            Assert.Contains(session.Actions, a => a.Id == actionId);
        }

        // Polls up to 100 × 100 ms, about 10 seconds, for the proxy process to exit after
        // disposal.
        for (int i = 0; i < 100 && ProxyProcessCount() > 0; i++) await Task.Delay(100);
        Assert.Equal(0, ProxyProcessCount());
        // Events are collected under a lock in the handler and checked only after disposal.
        Assert.Contains(events, e => e.NotificationType == NoahNotificationType.ActionAdded && e.ActionId == actionId);
    }
}
