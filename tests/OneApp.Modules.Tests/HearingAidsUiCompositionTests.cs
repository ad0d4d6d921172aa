using System.Collections.Concurrent;
using System.Reflection;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Syrora.OneApp.Module.HearingAids.UI;

namespace OneApp.Modules.Tests;

public sealed class HearingAidsUiCompositionTests
{
    /// <summary>
    /// Services only parts that cannot run here give (the HAL wrapper's pairing, program and tap control managers, the
    /// Android platform), the pairing, troubleshooting and firmware update modules' facades (the reusable blocks' popups are composed), and the hearing aids / remote control analytics loggers (no
    /// implementation in the log points part yet): absent services.
    /// </summary>
    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.Hal.Pairing.Contracts.IPairingManager),
        typeof(Syrora.OneApp.Lib.Hal.Pairing.Contracts.IReconnectionManager),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.IBatteryLevelsTracker),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.IBatteryTimeTracker),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.IVolumePersistencyManager),
        typeof(Syrora.OneApp.Lib.Hal.Session.Contracts.ISessionManager),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration.IUserInterfaceControlManager),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program.IProgramManager),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ILeAudioFeatureDetector),
        typeof(Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth.IBluetoothAdapter),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ITurnOnBluetoothService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo),
        typeof(Syrora.OneApp.Lib.UI.Core.Notifications.ILocalNotificationService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications.INotificationPermission),
        typeof(Syrora.OneApp.Module.Contracts.PairingFlow.IPairingFlowFacade),
        typeof(Syrora.OneApp.Module.Contracts.Troubleshooting.ITroubleshootingFacade),
        typeof(Syrora.OneApp.Module.Contracts.Wfu.IWfuFacade),
    };

    [Fact]
    public void HearingAidsUiCompositionRegistersViewModelsThatResolveFromTheContainer()
    {
        using var host = new AppHost(withModuleUi: true);
        var session = new InstrumentSession(new Instrument(Side.Left, "port-L", new Identification("SN-100", 5, 21), new Firmware(new Version(3, 1))));
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Lib.MobileDevice.MobileDeviceComposition.Configure(host.Container);
        Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(host.Container);
        Syrora.OneApp.Module.ReusableBlocks.Core.ReusableBlocksCoreComposition.Configure(host.Container);
        HearingAidsComposition.Configure(host.Container);
        host.Container.RegisterInstance<ISessionStateTracker>(session);
        host.Container.RegisterInstance<IHiChangeDetector>(session);
        host.Container.RegisterInstance<IDeviceInfo>(new PhoneDeviceInfo());
        foreach (var service in NotBuildableHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service));

        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        var viewModels = mappings
            .Where(mapping => mapping.Value.Assembly == typeof(HearingAidsComposition).Assembly)
            .Select(mapping => mapping.Key)
            .Append(typeof(HearingAidsOverviewViewModel))
            .ToList();
        // The page map is process-wide: the other composition tests must not meet these pages in their containers.
        foreach (var viewModel in viewModels)
            mappings.TryRemove(viewModel, out _);
        var failures = new List<string>();
        foreach (var viewModel in viewModels)
        {
            try
            {
                Assert.NotNull(host.Container.Resolve(viewModel));
            }
            catch (Exception e)
            {
                failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
        Assert.Equal(10, viewModels.Count);
    }
}
