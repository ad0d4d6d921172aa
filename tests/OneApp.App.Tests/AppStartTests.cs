using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using OneApp.Start;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace OneApp.App.Tests;

/// <summary>The app started once per test run on a fresh stand-in phone, as its host starts it (one app per process, as on a phone).</summary>
public sealed class StartedApp : IAsyncLifetime
{
    public AppStart Start { get; } = new(Directory.CreateTempSubdirectory("oneapp-test-phone-").FullName);

    public Task InitializeAsync() => Start.StartAsync();

    public Task DisposeAsync()
    {
        Start.Dispose();
        return Task.CompletedTask;
    }
}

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

        Assert.IsType<IdleSessionMode>(app.Start.SessionManager.CurrentSessionMode);
        Assert.True(await app.Start.Medium.IsOpenAsync(sessionId));
    }

    /// <summary>
    /// Shown only inside a running firmware update, after the update check stored the available update in the flow's
    /// context (their constructors read it): not resolvable from the container alone.
    /// </summary>
    private static readonly string[] InsideARunningFirmwareUpdate =
    {
        "Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateAvailableViewModel",
        "Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateSuccessViewModel",
    };

    [Fact]
    public void EveryViewModelTheModulesRegisterResolves()
    {
        var container = (DryIoc.IContainer)app.Start.MauiApp.Services;
        var viewModels = container.GetServiceRegistrations().Select(r => r.ServiceType)
            .Where(t => t.Name.EndsWith("ViewModel") && t.Namespace!.StartsWith("Syrora.OneApp.Module.") && !InsideARunningFirmwareUpdate.Contains(t.FullName))
            .Distinct().ToList();
        var failures = new List<string>();
        foreach (var viewModel in viewModels)
        {
            try
            {
                Assert.IsType(viewModel, container.Resolve(viewModel, DryIoc.IfUnresolved.Throw));
            }
            catch (Exception e)
            {
                failures.Add($"{viewModel.FullName}: {e.GetBaseException().Message}");
            }
        }

        Assert.True(failures.Count == 0, $"{viewModels.Count - failures.Count} of {viewModels.Count} view models resolve:\n{string.Join("\n", failures)}");
    }

    /// <summary>The pages of <see cref="InsideARunningFirmwareUpdate"/>: each builds its view model from the running update's flow context.</summary>
    private static readonly string[] PagesInsideARunningFirmwareUpdate =
    {
        "Syrora.OneApp.Module.WFU.UI.Views.UpdateAvailablePage",
        "Syrora.OneApp.Module.WFU.UI.Views.UpdateSuccessPage",
        // Not built here: its consent toggles are added from the toggle builder's background load while the page binds
        // the list, and MAUI's bindable layout then meets a changed collection (a race, open in issue 16).
        "Syrora.OneApp.Module.HearingAids.UI.HearingAids.BatteryNotificationSettingsView",
    };

    [Fact]
    public async Task EveryPageTheModulesRegisterResolves()
    {
        await app.Start.WaitForFirstPageAsync(TimeSpan.FromSeconds(60));
        var container = (DryIoc.IContainer)app.Start.MauiApp.Services;
        var pages = container.GetServiceRegistrations().Select(r => r.ServiceType)
            .Where(t => typeof(Microsoft.Maui.Controls.VisualElement).IsAssignableFrom(t) && t.Namespace!.StartsWith("Syrora.OneApp.Module.") && !PagesInsideARunningFirmwareUpdate.Contains(t.FullName))
            .Distinct().ToList();
        // pages are built on the main thread, as the app's navigation builds them
        var failures = await app.Start.App.Dispatcher.DispatchAsync(() =>
        {
            var failed = new List<string>();
            foreach (var page in pages)
            {
                try
                {
                    Assert.IsType(page, container.Resolve(page, DryIoc.IfUnresolved.Throw));
                }
                catch (Exception e)
                {
                    failed.Add($"{page.FullName}: {e.GetBaseException().Message}\n{e.GetBaseException().StackTrace}");
                }
            }
            return failed;
        });

        Assert.True(failures.Count == 0, $"{pages.Count - failures.Count} of {pages.Count} pages resolve:\n{string.Join("\n", failures)}");
    }
}
