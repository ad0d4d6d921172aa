using System.Reactive.Threading.Tasks;
using DryIoc;
using HearingInstrument.StandIn;
using Syrora.OneApp.Module.HearingAids.Core;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;

namespace OneApp.Modules.Tests;

public sealed class HearingAidsJobTests
{
    /// <summary>
    /// The overview on the HAL wrapper (026) over the paired hearing-instrument stand-in (one aid, left, GATT remote
    /// control): its state and battery level come from the instrument; a battery time estimate is made only for
    /// instruments on the remote protocol with disposable batteries (the wrapper's rule), so the GATT aid shows none.
    /// </summary>
    [Fact]
    public async Task OverviewShowsThePairedHearingAidsStateAndBatteryWhileTheTabIsShown()
    {
        using var host = new AppHost(withModuleUi: true);
        var aids = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Module.ReusableBlocks.Core.ReusableBlocksCoreComposition.Configure(host.Container);
        _ = new HearingInstrumentRemoteControl(aids.Device, new Dictionary<int, (byte, string, bool, bool)> { [0] = (1, "General", false, true) },
            mainRange: (0, 20), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
        HearingAidsCoreComposition.Configure(host.Container);
        // The overview starts the firmware update and pairing modules (not used here) through their facades; pairing's
        // routing leads to troubleshooting.
        Syrora.OneApp.Module.WFU.Core.Composition.WfuCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
        // The hearing aids UI (045) registers the tab view model so (RegisterTab).
        host.Container.Register<HearingAidsOverviewViewModel>();
        host.StartServices();
        await aids.PairAndActivateAsync();
        var overview = host.Resolve<HearingAidsOverviewViewModel>();

        overview.OnNavigatedTo();
        var hearingAids = overview.HearingAids;
        for (var attempt = 0; attempt < 100 && (hearingAids.Left.State != HiState.Activated || hearingAids.Left.BatteryLevel == null); attempt++)
            await Task.Delay(50);

        Assert.Equal(HiState.Activated, hearingAids.Left.State);
        Assert.Equal(HiState.Unpaired, hearingAids.Right.State);
        Assert.True(hearingAids.AnyHiPaired);
        Assert.Equal(OneApp.Libs.Tests.HalInstrumentModel.GapDeviceName, hearingAids.Name);
        Assert.Equal(80, (int)hearingAids.Left.BatteryLevel!.Value);
        Assert.Null(hearingAids.Left.BatteryTimeLeft);
        overview.BeforeNavigatedFrom();
    }

    /// <summary>
    /// Find my hearing aids from the overview (045 with its core, in the app's window): the map shows the position stored
    /// for the paired left aid; its back button leaves the map. The phone's location fixes are 030's Android tracker: absent.
    /// </summary>
    [Fact]
    public async Task FindMyHearingAidsMapShowsTheStoredPositionOfThePairedAidAndItsBackButtonLeaves()
    {
        using var host = new AppHost();
        var aids = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Module.HearingAids.UI.HearingAidsComposition.Configure(host.Container);
        Syrora.OneApp.Module.WFU.Core.Composition.WfuCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
        host.Container.RegisterInstance((Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationTracker)AbsentService.Create(typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationTracker)));
        host.StartServices();
        await aids.PairAndActivateAsync();
        await host.Resolve<IFmhaLocalStorage>().StoreLocation(Syrora.OneApp.Lib.InternalFramework.Side.Left, new Microsoft.Maui.Devices.Sensors.Location(55.6761, 12.5683));
        var mappings = (System.Collections.Concurrent.ConcurrentDictionary<Type, Type>)typeof(Syrora.OneApp.Lib.UI.Navigation.Extensions.RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
        try
        {
            await host.Resolve<IEntryPointNavigationFlow>().GoToFindMyHearingAids(true);
            var map = Assert.IsType<FindMyHearingAidsViewModel>(host.CurrentViewModel);
            for (var attempt = 0; attempt < 100 && map.LeftHiDetails == null; attempt++)
                await Task.Delay(50);

            Assert.True(map.LeftIsPaired);
            Assert.Equal((55.6761, 12.5683), (map.LeftHiDetails!.Location.Latitude, map.LeftHiDetails.Location.Longitude));
            await ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)map.GoBackCommand).Execute().ToTask();
            Assert.Null(host.CurrentViewModel);
        }
        finally
        {
            // The page map is process-wide: the other composition tests must not meet these pages in their containers.
            foreach (var viewModel in mappings.Where(m => m.Value.Assembly == typeof(Syrora.OneApp.Module.HearingAids.UI.HearingAidsComposition).Assembly).Select(m => m.Key).ToList())
                mappings.TryRemove(viewModel, out _);
        }
    }

    /// <summary>
    /// The tap control settings of the paired aid (045 in the app's window) fit the phone's screen (1080 pixels at
    /// density 2.75): the page's column is no wider than the display in device-independent units.
    /// </summary>
    [Fact]
    public async Task TapControlSettingsFitTheScreenWidth()
    {
        using var host = new AppHost();
        var aids = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Module.HearingAids.UI.HearingAidsComposition.Configure(host.Container);
        Syrora.OneApp.Module.WFU.Core.Composition.WfuCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
        host.Container.RegisterInstance((Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationTracker)AbsentService.Create(typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationTracker)));
        host.StartServices();
        await aids.PairAndActivateAsync();
        var mappings = (System.Collections.Concurrent.ConcurrentDictionary<Type, Type>)typeof(Syrora.OneApp.Lib.UI.Navigation.Extensions.RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
        try
        {
            await host.Resolve<IEntryPointNavigationFlow>().GoToHearingAidTapControlSettings();
            var width = AppHost.OnMainThread(() => host.NavigationPage.Navigation.NavigationStack.Last()
                .FindByName<Microsoft.Maui.Controls.ScrollView>("MaxWidthScrollView").WidthRequest);

            var display = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo;
            Assert.InRange(width, 1, display.Width / display.Density);
        }
        finally
        {
            foreach (var viewModel in mappings.Where(m => m.Value.Assembly == typeof(Syrora.OneApp.Module.HearingAids.UI.HearingAidsComposition).Assembly).Select(m => m.Key).ToList())
                mappings.TryRemove(viewModel, out _);
        }
    }

    /// <summary>
    /// The battery warnings log of the paired aid (GATT, as the first test's): as on the battery settings screen, the GATT
    /// aid has the 10% warning and not the low-battery one, so the log reads the 10% warning from its consent and marks
    /// the low-battery one not available.
    /// </summary>
    [Fact]
    public async Task BatteryWarningsLogOfTheGattAidReadsTheTenPercentWarning()
    {
        using var host = new AppHost(withModuleUi: true);
        var aids = new HearingAidsOnThePhone(host);
        var events = new RecordedHearingAidsEvents();
        host.Container.RegisterInstance<Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.IHearingAidsEventLogger>(events, IfAlreadyRegistered.Replace);
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Module.ReusableBlocks.Core.ReusableBlocksCoreComposition.Configure(host.Container);
        HearingAidsCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.WFU.Core.Composition.WfuCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
        host.StartServices();
        await aids.PairAndActivateAsync();

        await host.Resolve<Syrora.OneApp.Module.HearingAids.Core.Battery.Logpoints.IBatteryNotificationsLogger>()
            .LogBatteryNotificationsChangedEventAsync(Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models.BatteryNotificationsTriggeredBy.StateChanged);

        var logged = events.BatteryToggles.Last();
        Assert.Equal("NotAvailable", logged.LowBattery);
        Assert.Contains(logged.TenPercent, new[] { "Enabled", "Disabled" });
    }

    private sealed class RecordedHearingAidsEvents : Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.IHearingAidsEventLogger
    {
        public List<Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models.ToggleState> BatteryToggles { get; } = new();

        public void LogBatteryNotificationEvent(Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models.BatteryNotificationsTriggeredBy triggeredBy,
            Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models.ToggleState toggle)
        {
            lock (BatteryToggles)
                BatteryToggles.Add(toggle);
        }

        public void LogBatteryStateChangedEvent(Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models.BatteryStateChangedEventData batteryStateChangedEventData) { }

        public void LogKeepConnectionAliveStateEvent(bool keepConnectionAliveEnabled, Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models.KeepAliveTriggeredBy keepAliveTriggeredBy) { }

        public void LogTapCallControlStateEvent(bool compatibleEndUserDevice, Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models.TapCallControlState tapCallControlState) { }
    }
}
