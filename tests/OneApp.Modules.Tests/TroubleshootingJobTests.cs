using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids.Android;

namespace OneApp.Modules.Tests;

public sealed class TroubleshootingJobTests
{
    [Fact]
    public async Task PairAgainStepUnpairsTheAidsAndHandsOverToPairing()
    {
        using var host = new AppHost();
        Syrora.OneApp.Lib.UI.Core.UICoreComposition.Configure(host.Container);
        TroubleshootingCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<IPairingManager>(new PairingDevice(new InstrumentSession(), new InstrumentsGroup(null, null)));
        foreach (var service in NotRunningHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service));
        var pairingStarted = false;

        await host.Resolve<ITroubleshootingFacade>().Start(new TroubleshootingParameter(
            new TroubleshootingNotifications(OnFinishedWithUnpairAction: () =>
            {
                pairingStarted = true;
                return Task.CompletedTask;
            }),
            TroubleshootingSolution.PairAgainYourHearingAids_Android));
        await Run(Assert.IsType<PairAgainHearingAidsToDeviceViewModel>(host.Navigation.Current).UnpairCommand);
        await Run(Assert.IsType<PairAgainHearingAidsToDeviceBottomSheetViewModel>(host.Navigation.Current).PairAgain);

        Assert.True(pairingStarted);
        Assert.Null(host.Navigation.Current);
    }

    /// <summary>Services of parts that do not run here: the Android platform (the alert bar's interactions).</summary>
    private static readonly Type[] NotRunningHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ITurnOnBluetoothService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher),
        typeof(Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth.IBluetoothAdapter),
    };

    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();
}
