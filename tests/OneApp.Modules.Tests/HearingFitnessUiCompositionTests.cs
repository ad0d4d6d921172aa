using System.Collections.Concurrent;
using System.Reflection;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.HearingFitness.UI;

namespace OneApp.Modules.Tests;

public sealed class HearingFitnessUiCompositionTests
{
    /// <summary>
    /// Services only parts that cannot run here give (Android Bluetooth adapter and permission, calendar settings, local
    /// notifications), and the
    /// hearing fitness analytics logger (no implementation in the log points part yet): absent services.
    /// </summary>
    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth.IBluetoothAdapter),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceCalendarSettings),
        typeof(Syrora.OneApp.Lib.UI.Core.Notifications.ILocalNotificationService),
    };

    [Fact]
    public void HearingFitnessUiCompositionRegistersViewModelsThatResolveFromTheContainer()
    {
        using var host = new AppHost(withModuleUi: true);
        var session = new InstrumentSession(new Instrument(Side.Left, "port-L", new Identification("SN-100", 5, 21), new Firmware(new Version(3, 1))));
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Lib.MobileDevice.MobileDeviceComposition.Configure(host.Container);
        Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(host.Container);
        HearingFitnessComposition.Configure(host.Container);
        host.Container.RegisterInstance<ISessionStateTracker>(session);
        host.Container.RegisterInstance<IHiChangeDetector>(session);
        host.Container.RegisterInstance<IDeviceInfo>(new PhoneDeviceInfo());
        foreach (var service in NotBuildableHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service));

        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        var viewModels = mappings
            .Where(mapping => mapping.Value.Assembly == typeof(HearingFitnessComposition).Assembly)
            .Select(mapping => mapping.Key)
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
        Assert.Equal(7, viewModels.Count);
    }
}
