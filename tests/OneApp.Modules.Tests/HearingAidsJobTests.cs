using System.Reactive.Linq;
using DryIoc;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Module.Contracts.Wfu;
using Syrora.OneApp.Module.HearingAids.Core;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;

namespace OneApp.Modules.Tests;

public sealed class HearingAidsJobTests
{
    [Fact]
    public async Task OverviewShowsThePairedHearingAidsStateAndBatteryWhileTheTabIsShown()
    {
        using var host = new AppHost();
        var left = new Instrument(Side.Left, "port-L", new Identification("SN-L", 5, 21), new Firmware(new Version(3, 1)));
        var session = new InstrumentSession(left);
        HearingAidsCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<ISessionStateTracker>(session);
        host.Container.RegisterInstance<IHiChangeDetector>(session);
        host.Container.RegisterInstance<IDeviceInfo>(new PhoneDeviceInfo());
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
        host.Container.RegisterInstance<IBatteryLevelsTracker>(new InstrumentBatteries(new(new BatteryLevel(Percentage.Create(80)!.Value, false), null!)));
        host.Container.RegisterInstance<IBatteryTimeTracker>(new InstrumentBatteryTime(new(TimeSpan.FromHours(10), null)));
        // The firmware update and pairing modules are not started from the overview here.
        host.Container.RegisterInstance<IWfuFacade>((IWfuFacade)AbsentService.Create(typeof(IWfuFacade)));
        host.Container.RegisterInstance(typeof(Syrora.OneApp.Module.Contracts.PairingFlow.IPairingFlowFacade), AbsentService.Create(typeof(Syrora.OneApp.Module.Contracts.PairingFlow.IPairingFlowFacade)));
        // The hearing aids UI (045, not built yet) registers the tab view model so (RegisterTab).
        host.Container.Register<HearingAidsOverviewViewModel>();
        var overview = host.Resolve<HearingAidsOverviewViewModel>();

        overview.OnNavigatedTo();
        var hearingAids = overview.HearingAids;
        for (var attempt = 0; attempt < 100 && hearingAids.Left.State != HiState.Activated; attempt++)
            await Task.Delay(50);

        Assert.Equal(HiState.Activated, hearingAids.Left.State);
        Assert.Equal(HiState.Unpaired, hearingAids.Right.State);
        Assert.True(hearingAids.AnyHiPaired);
        Assert.Equal("Test hearing aid", hearingAids.Name);
        Assert.Equal(80, (int)hearingAids.Left.BatteryLevel!.Value);
        Assert.NotNull(hearingAids.Left.BatteryTimeLeft);
        overview.BeforeNavigatedFrom();
        Assert.Null(hearingAids.Left.BatteryTimeLeft);
    }

    /// <summary>The instruments' battery levels as the HAL wrapper (026, not built) reports them.</summary>
    private sealed class InstrumentBatteries(HiData<BatteryLevel> levels) : IBatteryLevelsTracker
    {
        public HiData<BatteryLevel> CurrentLevels => levels;

        public IDisposable Subscribe(IObserver<HiData<BatteryLevel>> observer) => Observable.Return(levels).Subscribe(observer);
    }

    private sealed class InstrumentBatteryTime(HiData<TimeSpan?> estimate) : IBatteryTimeTracker
    {
        public bool IsSupported() => true;

        public IDisposable Subscribe(IObserver<HiData<TimeSpan?>> observer) => Observable.Return(estimate).Subscribe(observer);
    }
}
