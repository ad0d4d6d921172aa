using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.PairingFlow.Core;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

namespace OneApp.Modules.Tests;

public sealed class PairingJobTests
{
    [Fact]
    public async Task NewHearingAidsAreDetectedConfirmedAndConnectedThroughThePairingFlow()
    {
        using var host = new AppHost();
        var left = new Instrument(Side.Left, "port-L", new Identification("SN-L", 5, 21), new Firmware(new Version(3, 1)));
        var right = new Instrument(Side.Right, "port-R", new Identification("SN-R", 5, 21), new Firmware(new Version(3, 1)));
        var session = new InstrumentSession();
        var device = new PairingDevice(session, new InstrumentsGroup(left, right));
        PairingFlowCoreComposition.Configure(host.Container);
        Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(host.Container);
        host.Container.RegisterInstance<ISessionStateTracker>(session);
        host.Container.RegisterInstance<IHiChangeDetector>(session);
        host.Container.RegisterInstance<IPairingManager>(device);
        host.Container.RegisterInstance<ISessionManager>(device);
        host.Container.RegisterInstance<IHearingInstrumentGenerationValidator>(device);
        host.Container.RegisterInstance<IHearingInstrumentBrandValidator>(device);
        host.Container.RegisterInstance<IDeviceInfo>(new PhoneDeviceInfo());
        host.Container.RegisterInstance<ILocationInfo>(new PhoneLocation());
        foreach (var service in NotRunningHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service));
        host.StartServices();
        var finished = false;

        await host.Resolve<IPairingFlowFacade>().Start(new PairingFlowCallbacks(() =>
        {
            finished = true;
            return Task.CompletedTask;
        }));
        await Run(Current<PairWithHearingAidsViewModel>(host).PairNowCommand);
        await Run(Current<CheckTheBatteriesViewModel>(host).OnUnderstandCommand);
        await Run(Current<RestartHearingAidsViewModel>(host).GoNextCommand);
        var confirm = await Eventually(() => host.Navigation.Current as ConfirmHearingAidsViewModel);
        await Run(confirm.OnAgreeCommand);
        var connecting = await Eventually(() => host.Navigation.Current as ConnectingToHearingAidsViewModel);
        await Eventually(() => connecting.PairingResult == PairingResult.Success ? connecting : null);
        await Run(connecting.ContinueCommand);

        Assert.True(finished);
        Assert.Same(left, device.Selected!.Left);
        Assert.Same(right, device.Selected.Right);
        Assert.True(session.CurrentState.AllInstrumentsActivated());
    }

    /// <summary>
    /// Services of parts that do not run here: HAL wrapper, Android platform, troubleshooting module, the running MAUI
    /// app (screen changes, lifetime events).
    /// </summary>
    private static readonly Type[] NotRunningHere =
    {
        typeof(IReconnectionManager),
        typeof(Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.IConnectionMonitor),
        typeof(Syrora.OneApp.Lib.Hal.Pcs.Contracts.IHiidPackageInstaller),
        typeof(Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth.IBluetoothAdapter),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ITurnOnBluetoothService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher),
        typeof(Syrora.OneApp.Lib.UI.Core.Navigation.IScreenChangeTracker),
        typeof(Syrora.OneApp.Lib.UI.Core.Services.IAppLifetimeEventsSource),
        typeof(Syrora.OneApp.Module.Contracts.Troubleshooting.ITroubleshootingFacade),
    };

    private static T Current<T>(AppHost host) => Assert.IsType<T>(host.Navigation.Current);

    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();

    private static async Task<T> Eventually<T>(Func<T?> probe) where T : class
    {
        for (var attempt = 0; attempt < 200; attempt++)
        {
            if (probe() is { } found)
                return found;
            await Task.Delay(50);
        }

        throw new TimeoutException($"{typeof(T).Name} not reached");
    }
}
