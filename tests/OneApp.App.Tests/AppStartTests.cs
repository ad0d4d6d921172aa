using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json.Nodes;
using DryIoc;
using Xunit.Abstractions;
using Xunit.Sdk;
using Microsoft.Maui.Controls;
using OneApp.Libs.Tests;
using OneApp.Start;
using OneAppCloudServices;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;
using Syrora.OneApp.Module.Contracts.Wfu;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using DeviceLayer.Managers.Tests;

namespace OneApp.App.Tests;

/// <summary>The app started once per test run on a fresh stand-in phone, as its host starts it (one app per process, as on a phone).</summary>
public sealed class StartedApp : IAsyncLifetime
{
    public StartedApp()
    {
        // The model database the app ships with is not here: the device-layer tests' instrument model stands in for it
        // (as in tests/OneApp.Libs.Tests), and the instrument stand-in on the phone's medium carries the identity it
        // describes, with primary application 3.0.0 (firmware the update service serves updates for).
        Start = new(Phone);
        var container = (DryIoc.IContainer)Start.MauiApp.Services;
        container.RegisterInstance(Models.Get<ITransformationModelProvider>(), DryIoc.IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IHiidModelProvider>(), DryIoc.IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IRuntimeModelProvider>(), DryIoc.IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IActionModelProvider>(), DryIoc.IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IUtlServiceContractProvider>(), DryIoc.IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<Syrora.MpConfig.IQueryHardwareAbstractionModel>(), DryIoc.IfAlreadyRegistered.Replace);
        Start.Instrument.WithHiid(Serial).WithWrapperHiid().WriteNvramFile(13, 22, [3, 0, 0]);
        // The firmware update service (loopback stand-in, its endpoint given by the cloud's Wfu capability) serves an update
        // for the instrument's model.
        Start.Cloud.SetCapability("Wfu", "{\"dfu\":{\"endpoint\":\"" + FirmwareService.BaseAddress + "\"}}");
        FirmwareService.PublishPackage(101, "fw-3.2.zip", new JsonObject
        {
            ["UpdatePackageUid"] = "pkg-32", ["ProductCategory"] = "HI", ["InternalInstrumentBrand"] = 2, ["InternalInstrumentModel"] = 101,
            ["PrimaryAppVersion"] = "[3,2,0]", ["MaintenanceAppVersion"] = "[1,0,0]", ["ReleasePackageVersion"] = "[3,2]",
            ["ReleaseNote"] = "Better sound", ["SoftwareRevisionString"] = "[3,2,0]", ["AdditionalUpdatesAvailable"] = false,
        }, [1, 2, 3]);
    }

    private const uint Serial = 20264711;

    /// <summary>The phone's data folder of the app.</summary>
    public string Phone { get; } = Directory.CreateTempSubdirectory("oneapp-test-phone-").FullName;

    public AppStart Start { get; }

    internal DeviceLayer.Managers.Tests.Host Models { get; } = new(model: HalInstrumentModel.Apply);

    public FirmwareUpdateServer FirmwareService { get; } = new(FreePort());

    public Task InitializeAsync() => Start.StartAsync();

    /// <summary>The user closes the app (its data folder stays on the phone).</summary>
    public void Close()
    {
        if (!_closed)
            Start.Dispose();
        _closed = true;
    }

    private bool _closed;

    public Task DisposeAsync()
    {
        Close();
        FirmwareService.Dispose();
        return Task.CompletedTask;
    }

    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>
/// The tests share the started app and run in the order declared here: the last ones go on as a user does (answer the
/// first-launch page and pair the hearing aid through the pairing flow, open and leave the update flow and troubleshooting
/// solutions, sign in, close the app and start it again), which the first-launch tests must not see.
/// </summary>
public sealed class DeclarationOrder : ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
        testCases.OrderBy(t => ((Xunit.Abstractions.IReflectionMethodInfo)t.TestMethod.Method).MethodInfo.MetadataToken);
}

[TestCaseOrderer("OneApp.App.Tests.DeclarationOrder", "OneApp.App.Tests")]
public sealed class AppStartTests(StartedApp app) : IClassFixture<StartedApp>
{
    [Fact]
    public async Task FirstLaunchStartupFlowShowsTheBeforeWeStartPage()
    {
        var page = await app.Start.WaitForFirstPageAsync(TimeSpan.FromSeconds(60));

        Assert.IsType<Syrora.OneApp.Module.Startup.UI.Views.BeforeWeStart>(page);
        Assert.IsType<Syrora.OneApp.Module.Startup.Core.ViewModels.BeforeWeStartViewModel>(page.BindingContext);
    }

    [Fact]
    public async Task AppStartOpensTheHalSessionOnTheInstrumentsMedium()
    {
        var state = app.Start.MauiApp.Services.GetRequiredService<ISessionStateTracker>();
        var sessionId = await state.Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(60));

        // First launch: once the session is open, the session manager finds no paired instrument among the phone's
        // bonded ones (the initial reconnection check) and waits for pairing.
        for (var until = DateTime.UtcNow.AddSeconds(30); app.Start.SessionManager.CurrentSessionMode is not PairingSessionMode && DateTime.UtcNow < until;)
            await Task.Delay(50);

        Assert.IsType<PairingSessionMode>(app.Start.SessionManager.CurrentSessionMode);
        Assert.True(await app.Start.Medium.IsOpenAsync(sessionId));
    }

    /// <summary>
    /// Built only inside a running firmware update, from the flow's context (their constructors read it): UpdateAvailable
    /// resolves in <see cref="UpdateCheckOfThePairedInstrumentShowsTheUpdateAvailablePage"/>, where the update flow runs.
    /// UpdateSuccess follows only a finished update, which the wired instrument stand-in refuses (the chip service opens
    /// no device update session on it; a DFU-capable instrument is needed): not reached here.
    /// </summary>
    private const string InsideARunningFirmwareUpdate = "built from a running firmware update's flow context";

    /// <summary>The registrations that are not built here for a reason other than a missing class, with the reason.</summary>
    private static readonly Dictionary<string, string> NotBuiltHere = new()
    {
        ["Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateAvailableViewModel"] = InsideARunningFirmwareUpdate,
        ["Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateSuccessViewModel"] = InsideARunningFirmwareUpdate,
        ["Syrora.OneApp.Module.WFU.UI.Views.UpdateAvailablePage"] = InsideARunningFirmwareUpdate,
        ["Syrora.OneApp.Module.WFU.UI.Views.UpdateSuccessPage"] = InsideARunningFirmwareUpdate,
        // the watch state's session status comes from the Android widget state (155's SessionStatusTracker), which the app
        // registers with its Android foreground service only
        ["Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.IAppStateTracker"] = "Android-only widget state",
    };

    [Fact]
    public async Task EveryRegistrationOfTheAppsContainerResolves()
    {
        await app.Start.WaitForFirstPageAsync(TimeSpan.FromSeconds(60));
        var container = (DryIoc.IContainer)app.Start.MauiApp.Services;
        // each registration once: a keyed one by its key, the unkeyed ones of a service together, as a list of them is
        // resolved (the app-ready services the startup facade starts once home is shown, the start services, ...)
        var registrations = container.GetServiceRegistrations()
            .Where(r => !r.ServiceType.IsGenericTypeDefinition && !NotBuiltHere.ContainsKey(r.ServiceType.FullName!))
            .GroupBy(r => (r.ServiceType, r.OptionalServiceKey)).Select(g => g.Key).ToList();
        // pages are built on the main thread, as the app's navigation builds them
        var failures = await app.Start.App.Dispatcher.DispatchAsync(() =>
        {
            var failed = new List<string>();
            foreach (var (service, key) in registrations)
            {
                try
                {
                    var resolved = key == null ? container.ResolveMany(service).ToList() : [container.Resolve(service, key, DryIoc.IfUnresolved.Throw)];
                    // the find-my-hearing-aids map's view model polls the aids' signal strength until it is disposed, as the
                    // navigation disposes a removed page's
                    foreach (var map in resolved.Select(r => (r as Page)?.BindingContext ?? r).OfType<FindMyHearingAidsViewModel>())
                        map.Dispose();
                }
                catch (Exception e)
                {
                    failed.Add($"{service.FullName} {key}: {e.GetBaseException().Message}");
                }
            }
            return failed;
        });

        Assert.True(failures.Count == 0, $"{registrations.Count - failures.Count} of {registrations.Count} registrations resolve:\n{string.Join("\n", failures)}");
    }

    [Fact]
    public async Task StartupFlowGoesOnToTheHomePageWithThePairedInstrument()
    {
        var container = (DryIoc.IContainer)app.Start.MauiApp.Services;
        var beforeWeStart = (Syrora.OneApp.Module.Startup.Core.ViewModels.BeforeWeStartViewModel)(await WaitForPageAsync("BeforeWeStart", TimeSpan.FromSeconds(60))).BindingContext;

        // the user answers the first-launch page; the startup flow's pairing step starts the pairing flow, the user pairs the
        // hearing aid (the stand-in, through the phone's Bluetooth) on its pages
        await app.Start.App.Dispatcher.DispatchAsync(() => beforeWeStart.NotNowCommand.Execute(null));
        await Tap<PairWithHearingAidsViewModel>(vm => vm.PairNowCommand);
        await Tap<Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow.LocationPermissionViewModel>(vm => vm.AllowCommand);
        await Tap<CheckTheBatteriesViewModel>(vm => vm.OnUnderstandCommand);
        await Tap<RestartHearingAidsViewModel>(vm => vm.GoNextCommand);
        // One aid is next to the phone: the flow tells its companion was not found; the user continues with the one and
        // agrees once the sheet has closed (its Continue ends when the flow is back at the confirmation step).
        var companionNotFound = await Shown<CompanionNotFoundViewModel>();
        await app.Start.App.Dispatcher.DispatchAsync(() => ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)companionNotFound.ContinueCommand).Execute().ToTask());
        await Tap<ConfirmHearingAidsViewModel>(vm => vm.OnAgreeCommand);
        var connecting = await Shown<ConnectingToHearingAidsViewModel>();
        for (var until = DateTime.UtcNow.AddSeconds(60); connecting.PairingResult != PairingResult.OnlyLeftSuccess && DateTime.UtcNow < until;)
            await Task.Delay(100);
        Assert.Equal(PairingResult.OnlyLeftSuccess, connecting.PairingResult);
        await app.Start.App.Dispatcher.DispatchAsync(() => connecting.ContinueCommand.Execute(null));
        var home = await WaitForPageAsync("HomePage", TimeSpan.FromSeconds(60));

        Assert.IsType<Syrora.OneApp.Module.Startup.Core.ViewModels.HomeViewModel>(home.BindingContext);
        Assert.Equal("20264711", container.Resolve<ISessionStateTracker>().CurrentState.SelectedHearingInstruments.Left.IdentificationData.SerialNumber);
    }

    [Fact]
    public async Task FindMyHearingAidsPlacesTheConnectedHearingAidWhereThePhoneIs()
    {
        await WaitForPageAsync("HomePage", TimeSpan.FromSeconds(60));
        var monitor = app.Start.MauiApp.Services.GetRequiredService<IFmhaMonitor>();

        // the phone (its location tracker) moves while the left aid is connected
        app.Start.Location.MoveTo(new Microsoft.Maui.Devices.Sensors.Location(55.6761, 12.5683));
        var left = await monitor.LeftHiStatusChange.FirstAsync(details => details.State == HAOnMapConnectionState.Connected && details.Location.Latitude == 55.6761)
            .ToTask().WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal(12.5683, left.Location.Longitude);
    }

    [Fact]
    public async Task UpdateCheckOfThePairedInstrumentShowsTheUpdateAvailablePage()
    {
        await app.Start.WaitForFirstPageAsync(TimeSpan.FromSeconds(60));
        var container = (DryIoc.IContainer)app.Start.MauiApp.Services;

        // The first pairing drops the update data found while pairing (026's HiChangeDetector, one of the app-ready services
        // started once home is shown); the app checks again at its update check interval, which the test brings forward.
        var availability = container.Resolve<IUpdateAvailabilityTracker>();
        await availability.FirstAsync(available => !available).ToTask().WaitAsync(TimeSpan.FromSeconds(60));
        availability.Refresh();
        await availability.FirstAsync(available => available).ToTask().WaitAsync(TimeSpan.FromSeconds(60));
        // the update flow as the app starts it (the hearing aids' update entry, the update alert)
        await app.Start.App.Dispatcher.DispatchAsync(() => container.Resolve<IWfuFacade>().Start(null));
        var page = await WaitForPageAsync("UpdateAvailablePage", TimeSpan.FromSeconds(30));
        // the update-available page and view model resolve from the container while the update runs
        var (resolvedPage, resolvedViewModel) = await app.Start.App.Dispatcher.DispatchAsync(() =>
            (container.Resolve<Syrora.OneApp.Module.WFU.UI.Views.UpdateAvailablePage>(), container.Resolve<Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateAvailableViewModel>()));

        Assert.Equal("Better sound", Assert.IsType<Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateAvailableViewModel>(page.BindingContext).ReleaseNotes);
        Assert.IsType<Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateAvailableViewModel>(resolvedPage.BindingContext);
        Assert.Equal("Better sound", resolvedViewModel.ReleaseNotes);
        // the user leaves the update flow
        await app.Start.App.Dispatcher.DispatchAsync(() => resolvedViewModel.GoBackCommand.Execute(null));
        await WaitForPageAsync("HomePage", TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task TroubleshootingSolutionsOfTheAndroidBuildOpenFromTheHomePage()
    {
        await WaitForPageAsync("HomePage", TimeSpan.FromSeconds(60));
        var troubleshooting = app.Start.MauiApp.Services.GetRequiredService<Syrora.OneApp.Module.Contracts.Troubleshooting.ITroubleshootingFacade>();

        foreach (var (solution, page) in new[] { (Syrora.OneApp.Module.Contracts.Troubleshooting.TroubleshootingSolution.PairAgainYourHearingAids_Android, "PairAgainHearingAidsToDevicePage"),
            (Syrora.OneApp.Module.Contracts.Troubleshooting.TroubleshootingSolution.RestartTheApp, "RestartTheAppPage") })
        {
            await app.Start.App.Dispatcher.DispatchAsync(() => troubleshooting.Start(new Syrora.OneApp.Module.Contracts.Troubleshooting.TroubleshootingParameter(solution: solution)));
            var shown = await WaitForPageAsync(page, TimeSpan.FromSeconds(30));
            // the user leaves the solution
            await app.Start.App.Dispatcher.DispatchAsync(() => ((Syrora.OneApp.Lib.UI.Core.ViewModels.IContainBackButton)shown.BindingContext).GoBackCommand.Execute(null));
            await WaitForPageAsync("HomePage", TimeSpan.FromSeconds(30));
        }
    }

    [Fact]
    public async Task UserSignsInFromTheProfileWithTheHostsSignIn()
    {
        await WaitForPageAsync("HomePage", TimeSpan.FromSeconds(60));

        await app.Start.App.Dispatcher.DispatchAsync(() => app.Start.MauiApp.Services.GetRequiredService<Syrora.OneApp.Module.Contracts.Authentication.IMyProfileFacade>().Start());
        await Tap<Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels.MyProfileViewModel>(vm => vm.SignInCommand);
        // the app asks for the marketing consent after sign-in; the user answers not now
        await Tap<Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.ViewModels.MarketingConsentViewModel>(vm => vm.NotNowCommand);
        await Shown<Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels.MyProfileSignedInViewModel>();

        Assert.Equal("user@example.invalid", (await app.Start.SignIn.GetLoggedUserAsync()).Email);
    }

    [Fact]
    public async Task SecondStartOnTheSameDataFolderGoesOnFromTheSplashPageToTheHomePage()
    {
        await app.Start.WaitForFirstPageAsync(TimeSpan.FromSeconds(60));

        // The user closes the app and starts it again: a new process on the same data folder, as the example starts it.
        app.Close();
        using var second = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
            Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", [Path.Combine(AppContext.BaseDirectory, "OneApp.Start.dll"), app.Phone])
            { RedirectStandardOutput = true, RedirectStandardError = true })!;
        var errors = second.StandardError.ReadToEndAsync();
        string line, firstPage = null;
        try
        {
            while ((line = await second.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(120))) != null)
                firstPage ??= line.StartsWith("First page: ") ? line : null;
            await second.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(60));
        }
        finally
        {
            if (!second.HasExited)
                second.Kill(true);
        }

        Assert.True(firstPage == "First page: Syrora.OneApp.Module.Startup.UI.Home.HomePage", $"{firstPage}\n{await errors}");
    }

    /// <summary>The view model of the popup or page on top once it is one of <typeparamref name="T"/>.</summary>
    private async Task<T> Shown<T>() where T : class
    {
        for (var until = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < until; await Task.Delay(100))
            if ((Mopups.Services.MopupService.Instance.PopupStack.LastOrDefault() ?? await app.Start.CurrentPageAsync())?.BindingContext is T viewModel)
                return viewModel;
        throw new TimeoutException($"{typeof(T).Name} not shown (top page: {(await app.Start.CurrentPageAsync())?.GetType().Name})");
    }

    /// <summary>The user taps the command of the page showing <typeparamref name="T"/> (on the main thread).</summary>
    private async Task Tap<T>(Func<T, System.Windows.Input.ICommand> command) where T : class
    {
        var viewModel = await Shown<T>();
        await app.Start.App.Dispatcher.DispatchAsync(() => command(viewModel).Execute(null));
    }

    private async Task<Page> WaitForPageAsync(string name, TimeSpan timeout)
    {
        var until = DateTime.UtcNow + timeout;
        Page page;
        while ((page = await app.Start.CurrentPageAsync())?.GetType().Name != name && DateTime.UtcNow < until)
            await Task.Delay(100);
        Assert.Equal(name, page?.GetType().Name);
        return page;
    }
}
