/*
 * Runs single jobs of several modules inside an app host: counters written to and read back from
 * the counter repository, the support mail composed with a zipped log package, the kill-switch
 * capability kept after the server stops sending it, navigation locked after the kill-switch
 * screen, the battery time shown, video instructions opened in the browser, and notification
 * settings logged from consents. Several tests end with one counter-repository query, so the
 * database migration finishes before the host is disposed. The small private types at the end
 * record what the browser, event logger and battery tracker receive.
 */
using System.Reactive;
using DryIoc;
using System.Reactive.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Startup.Core.Killswitch;
using Syrora.OneApp.Module.Startup.Core.ViewModels;

namespace OneApp.Modules.Tests;

public sealed class ModuleJobTests
{
    [Fact]
    public async Task HearingFitnessCountersAreStoredInSqliteAndTheLatestSessionIsReadBack()
    {
        using var host = new AppHost();
        host.StartServices();
        var repository = host.Resolve<ICounterRepository>();
        var now = DateTimeOffset.Now;

        // Two counters for the same serial number are inserted a day apart; the later one (session
        // 12, seven hours' wear) is the one expected back as the last daily counter.
        await repository.InsertAsync(Counter("SN-7", 11, TimeSpan.FromHours(5), now.AddDays(-1)));
        await repository.InsertAsync(Counter("SN-7", 12, TimeSpan.FromHours(7), now));

        var last = await repository.GetLastCounterFor("SN-7", SamplingType.Daily);
        Assert.Equal(12, last.SessionIncrementalId);
        Assert.Equal(TimeSpan.FromHours(7), last.WearTime);
        // The end times are compared as Unix seconds, so sub-second parts of the end time do not
        // affect the check.
        Assert.Equal(now.ToUnixTimeSeconds(), last.NativeSessionEnd!.Value.ToUnixTimeSeconds());
    }

    [Fact]
    public async Task SupportMailIsComposedToTheSupportAddressWithTheAppLogsPackage()
    {
        using var host = new AppHost();
        using var rsa = System.Security.Cryptography.RSA.Create(2048);
        // Only the RSA public modulus goes into the capability as the consumer-email encryption
        // key; the key pair lives only for this test.
        var modulus = Convert.ToBase64String(rsa.ExportParameters(false).Modulus!);
        host.Cloud.SetCapability("OneApp", "{\"consumer_emails\":{\"encryption_public_key\":{\"key\":\"" + modulus + "\"}}}");
        host.StartServices();
        // The logger is configured and one entry is written, then the log is closed and flushed,
        // so the entry is on disk before the mail's log package is built.
        host.Resolve<IAppLoggerConfigurator>().EnsureLoggerConfigured();
        host.Resolve<IAppLogger<ModuleJobTests>>().Information("Hearing aids paired: {Count}", 2);
        Serilog.Log.CloseAndFlush();

        await host.Resolve<IConsumerSupportFacade>().Start(new ConsumerSupportNavigationParameter(true, "support@example.test"));
        var viewModel = Assert.IsType<ConsumerSupportViewModel>(host.CurrentViewModel);
        // The command is cast to ReactiveCommand so its execution can be awaited before the outbox
        // is checked.
        await ((ReactiveUI.ReactiveCommand<Unit, Unit>)viewModel.OpenEmailCommand).Execute();

        var mail = Assert.Single(host.Mail.Outbox);
        Assert.Equal(new[] { "support@example.test" }, mail.To);
        Assert.False(viewModel.IsEmailCannotCompose);
        var attachment = Assert.Single(mail.Attachments!);
        // The attachment's file name is looked up in the host's outbox folder and opened as a zip,
        // which must contain the app log archive.
        using var package = new ZipFile(Path.Combine(host.Root, "outbox", Path.GetFileName(attachment.FullPath)));
        Assert.NotNull(package.GetEntry("AppLogs.zip"));
        // The app-start database migration runs on; the host is disposed only after it.
        await host.Resolve<ICounterRepository>().GetLastCounterFor("none", SamplingType.Daily);
    }

    [Fact]
    public async Task KillSwitchFromTheServerIsReportedAndKeptForTheNextLaunch()
    {
        using var host = new AppHost();
        host.Cloud.SetCapability("Killswitch", "{\"application_deactivated\":true,\"redirect_url\":\"https://example.test/new-app\"}");
        host.StartServices();
        Syrora.OneApp.Module.Startup.Core.StartupCoreComposition.Configure(host.Container);

        // The first read comes from the server's capability: the app is deactivated, with a
        // redirect URL.
        var fromServer = await host.Resolve<IKillswitchCapabilityProvider>().KillswitchCapability.FirstAsync();
        Assert.True(fromServer.ApplicationDeactivated);
        Assert.Equal("https://example.test/new-app", fromServer.RedirectUrl);

        // The server now reports the app active, yet the next read still reports it deactivated,
        // so the earlier deactivation is kept.
        host.Cloud.SetCapability("Killswitch", "{\"application_deactivated\":false}");
        var cached = await host.Resolve<IKillswitchCapabilityProvider>().KillswitchCapability.FirstAsync();
        Assert.True(cached.ApplicationDeactivated);
        await host.Resolve<ICounterRepository>().GetLastCounterFor("none", SamplingType.Daily);
    }

    /// <summary>Once the kill switch's screen is shown (as the kill switch shows it, on the main thread), the navigations
    /// asked for later end at once and leave it shown.</summary>
    [Fact]
    public async Task NavigationsAfterTheKillSwitchScreenEndAndKeepItShown()
    {
        using var host = new AppHost();
        _ = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Module.Startup.UI.StartupComposition.Configure(host.Container);
        // The tag given here is the one the later GoBackAsync calls pass, and the screen receives
        // the redirect URL as its parameter.
        await AppHost.OnMainThread(() => host.Resolve<INavigationServiceTerminator>()
            .NavigateToAndTerminateFurtherNavigations<AppNoLongerAvailableViewModel, string>(new NavigationTag("KILLSWITCHTAG"), "https://example.test/new-app"));

        var navigation = host.Resolve<INavigationService>();
        // Each back navigation is awaited with a ten-second limit, so a navigation that never ends
        // fails the test instead of hanging it; two are made so that repeated ones are shown to
        // end as well.
        await navigation.GoBackAsync(new NavigationTag("KILLSWITCHTAG")).WaitAsync(TimeSpan.FromSeconds(10));
        await navigation.GoBackAsync(new NavigationTag("KILLSWITCHTAG")).WaitAsync(TimeSpan.FromSeconds(10));

        Assert.IsType<AppNoLongerAvailableViewModel>(host.CurrentViewModel);
    }

    [Fact]
    public async Task BatteryTimeLeftIsShownPessimisticAndRoundedToTheDisplaySteps()
    {
        using var host = new AppHost();
        // Only the hearing aids core is composed; its battery tracker input is a tracker reporting
        // 100 minutes on the left side and no right-side value.
        Syrora.OneApp.Module.HearingAids.Core.HearingAidsCoreComposition.Configure(host.Container);
        // The instruments' battery estimate comes through the HAL wrapper (026), which this test does not run: a plain instrument stand-in.
        host.Container.RegisterInstance<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.IBatteryTimeTracker>(
            new InstrumentBatteryTime(new(TimeSpan.FromMinutes(100), null)));

        var shown = await host.Resolve<Syrora.OneApp.Module.HearingAids.Core.Battery.IBatteryDisplayTimeTracker>().FirstAsync();

        // The 100-minute estimate is shown as 90 minutes, below the estimate.
        Assert.Equal(TimeSpan.FromMinutes(90), shown.Left);
        // The absent right-side estimate stays absent.
        Assert.Null(shown.Right);
    }

    [Fact]
    public async Task VideoInstructionsOpenedInThePhonesBrowserRunTheCallersFollowUp()
    {
        using var host = new AppHost();
        // The capability carries one English video-instructions link, which the facade is expected
        // to open.
        host.Cloud.SetCapability("OneApp", "{\"help_and_support_links\":{\"video_instructions\":{\"en\":{\"link\":\"https://example.test/videos\"}}}}");
        host.StartServices();
        var browser = new PhoneBrowser();
        // Use puts the recording browser into the container, so the facade's open call reaches it.
        host.Container.Use<Microsoft.Maui.ApplicationModel.IBrowser>(browser);
        var followedUp = false;

        // Three callbacks are passed; only the third is watched, and it must have run by the time
        // Open returns.
        await host.Resolve<Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport.VideoInstructions.IVideoInstructionsFacade>()
            .Open(() => Task.CompletedTask, () => Task.CompletedTask, () => { followedUp = true; return Task.CompletedTask; });

        Assert.Equal(new Uri("https://example.test/videos"), Assert.Single(browser.Opened));
        Assert.True(followedUp);
        await host.Resolve<ICounterRepository>().GetLastCounterFor("none", SamplingType.Daily);
    }

    /// <summary>The notification settings logged at app ready take each notification from its own consent: a rejected goal-achieved
    /// consent leaves the withdrawn progress summary and connection reminder off.</summary>
    [Fact(Timeout = 30000)]
    public async Task NotificationSettingsAreLoggedFromEachNotificationsOwnConsent()
    {
        using var host = new AppHost();
        host.StartServices();
        var consents = host.Resolve<IConsentDefinitionProvider>();
        var storage = host.Resolve<IConsentStorage>();
        // One consent is rejected and two are withdrawn before the logger exists, so the logger
        // reads these states from storage.
        await storage.RejectAsync(consents.HfGoalAchievedNotificationConsent);
        await storage.WithdrawAsync(consents.HfProgressSummaryNotificationConsent);
        await storage.WithdrawAsync(consents.HfConnectionReminderNotificationConsent);
        var events = new NotificationSettingsEvents();

        using var logger = new Syrora.OneApp.Module.AboutTheApp.Core.Notifications.NotificationSettingsEventLogger(events, consents, storage);
        // Start raises the settings event asynchronously; the test awaits the completion source
        // with a ten-second limit, inside the test's 30-second timeout.
        logger.Start();

        // The goal-achieved value is discarded; only the two withdrawn consents are checked, and
        // both must be off.
        var (_, progressSummary, connectionReminder) = await events.Logged.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.False(progressSummary);
        Assert.False(connectionReminder);
        await host.Resolve<ICounterRepository>().GetLastCounterFor("none", SamplingType.Daily);
    }

    /// <summary>The phone's browser, which opens every link it is given.</summary>
    private sealed class PhoneBrowser : Microsoft.Maui.ApplicationModel.IBrowser
    {
        public List<Uri> Opened { get; } = new();

        public Task<bool> OpenAsync(Uri uri, Microsoft.Maui.ApplicationModel.BrowserLaunchOptions options)
        {
            Opened.Add(uri);
            return Task.FromResult(true);
        }
    }

    /// <summary>The in-app notification event logger, keeping the notification settings it is given.</summary>
    private sealed class NotificationSettingsEvents : Syrora.OneApp.Lib.LogPoints.Contracts.Features.InAppNotification.IInAppNotificationEventLogger
    {
        /// <summary>
        /// Only the first settings event sets the result; TrySetResult ignores later ones instead
        /// of throwing.
        /// </summary>
        public TaskCompletionSource<(bool GoalAchieved, bool ProgressSummary, bool ConnectionReminder)> Logged { get; } = new();

        public void LogInAppNotificationReceivedEvent(Guid notificationId) { }

        public void LogInAppNotificationDisplayedEvent(Guid notificationId) { }

        public void LogLinkFromNotificationClickedEvent(Guid notificationId) { }

        public void LogNotificationSettingsEvent(bool goalAchieved, bool progressSummaryEnabled, bool connectionReminderEnabled) =>
            Logged.TrySetResult((goalAchieved, progressSummaryEnabled, connectionReminderEnabled));
    }

    private sealed class InstrumentBatteryTime(Syrora.OneApp.Lib.Hal.Session.Contracts.HiData<TimeSpan?> estimate)
        : Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.IBatteryTimeTracker
    {
        public bool IsSupported() => true;

        /// <summary>
        /// Each subscriber gets the one estimate followed by completion, so FirstAsync in the
        /// battery test returns at once.
        /// </summary>
        public IDisposable Subscribe(IObserver<Syrora.OneApp.Lib.Hal.Session.Contracts.HiData<TimeSpan?>> observer) =>
            Observable.Return(estimate).Subscribe(observer);
    }

    /// <summary>
    /// Builds a daily counter with most optional fields null; the session end fills several
    /// timestamp arguments, the wear time fills two, and the argument order follows Counter's
    /// constructor.
    /// </summary>
    private static Counter Counter(string serialNumber, long session, TimeSpan wearTime, DateTimeOffset sessionEnd) =>
        new(Guid.NewGuid(), serialNumber, sessionEnd, SamplingType.Daily, session,
            null, null, null, wearTime, null,
            null, null, null, null, null, null, null,
            sessionEnd, null, null, wearTime, null,
            sessionEnd, sessionEnd, TimeSpan.Zero, TimeSpan.FromMinutes(5), null, false, false);
}
