using System.Collections.Concurrent;
using System.Reflection;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;

namespace OneApp.Modules.Tests;

public sealed class ModuleCompositionTests
{
    /// <summary>
    /// Services only parts that cannot run here register: the HAL wrapper (026, not built), the Android platform
    /// services (Firebase, Bluetooth, location, settings, store link, legacy storage, notifications, watch session), the troubleshooting and hearing fitness modules (058, 046, not built), the
    /// remote control and hearing aids analytics loggers (no implementation in the log points part yet).
    /// They are given as absent services (no instrument, no platform events).
    /// </summary>
    /// <summary>
    /// Screens of the firmware update flow that read the running flow's update data when they are created (the flow
    /// navigates to them only once it has it).
    /// </summary>
    private static readonly Type[] NeedRunningFlow =
    {
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.BatteryLowViewModel),
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateSuccessViewModel),
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateInProgressViewModel),
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateAvailableViewModel),
    };

    /// <summary>
    /// Account screens that need the running app when created: the profile's page actions read the MAUI application's
    /// services, and the sign-up screens read Lib.UI's translation resources (not embedded in this build).
    /// </summary>
    private static readonly Type[] NeedRunningApp =
    {
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels.MyProfileViewModel),
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels.MyProfileSignedInViewModel),
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels.CreateAccountViewModel),
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.SendEmail.ViewModels.SendEmailViewModel),
    };

    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.Hal.Pairing.Contracts.IPairingManager),
        typeof(Syrora.OneApp.Lib.Hal.Pairing.Contracts.IReconnectionManager),
        typeof(Syrora.OneApp.Lib.Hal.Pcs.Contracts.IReleasePackageInstaller),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.IBatteryLevelsTracker),
        typeof(Syrora.OneApp.Lib.Hal.Session.Contracts.ISessionManager),
        typeof(Syrora.OneApp.Lib.Hal.Wfu.Contracts.IFittingDataBackupRepository),
        typeof(Syrora.OneApp.Lib.Hal.Wfu.Contracts.IWfuManager),
        typeof(Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation.IHearingInstrumentGenerationValidator),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.IVolumePersistencyManager),
        typeof(Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation.IHearingInstrumentBrandValidator),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications.INotificationPermission),
        typeof(Syrora.OneApp.Lib.UI.Core.Notifications.ILocalNotificationService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ILeAudioFeatureDetector),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration.IUserInterfaceControlManager),
        typeof(Syrora.OneApp.Lib.Hal.Pcs.Contracts.IHiidPackageInstaller),
        typeof(Syrora.OneApp.Lib.Storage.Contracts.Migration.ILegacyDataManager),
        typeof(Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth.IBluetoothAdapter),
        typeof(Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger.IFirebaseLoggerConfigurator),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ITurnOnBluetoothService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo),
        typeof(Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink.IApplicationStoreLinkFacade),
        typeof(Syrora.OneApp.Module.Contracts.Troubleshooting.ITroubleshootingFacade),
        typeof(Syrora.OneApp.Module.Contracts.HearingFitness.IHearingFitnessFacade),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Watch.IAppleWatchSessionManager),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program.IProgramManager),
    };

    [Fact]
    public void ModuleUiCompositionsRegisterViewModelsThatResolveFromTheContainer()
    {
        using var host = new AppHost(withModuleUi: true);
        var instrument = new Instrument(Side.Left, "port-L", new Identification("SN-100", 5, 21), new Firmware(new Version(3, 1)));
        var session = new InstrumentSession(instrument);
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Lib.MobileDevice.MobileDeviceComposition.Configure(host.Container);
        Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(host.Container);
        Syrora.OneApp.Module.Startup.UI.StartupComposition.Configure(host.Container);
        Syrora.OneApp.Module.AboutTheApp.UI.AboutTheAppComposition.Configure(host.Container);
        Syrora.OneApp.Module.ReusableBlocks.UI.ReusableBlocksComposition.Configure(host.Container);
        Syrora.OneApp.Module.WFU.UI.Composition.WfuComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.UI.PairingFlowComposition.Configure(host.Container);
        Syrora.OneApp.Module.InAppNotifications.UI.Composition.InAppNotificationsComposition.Configure(host.Container);
        Syrora.OneApp.Module.Authentication.UI.AuthenticationComposition.Configure(host.Container);
        // The hearing aids UI (045) is not built: its core registers the facade the other modules start.
        Syrora.OneApp.Module.HearingAids.Core.HearingAidsCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<ISessionStateTracker>(session);
        host.Container.RegisterInstance<IHiChangeDetector>(session);
        host.Container.RegisterInstance<IDeviceInfo>(new PhoneDeviceInfo());
        foreach (var service in NotBuildableHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service));

        var viewModels = ((ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Keys;
        var failures = new List<string>();
        var resolved = 0;
        foreach (var viewModel in viewModels.Except(NeedRunningFlow).Except(NeedRunningApp))
        {
            try
            {
                host.Container.Resolve(viewModel);
                resolved++;
            }
            catch (Exception e)
            {
                failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
        Assert.Equal(viewModels.Count - NeedRunningFlow.Length - NeedRunningApp.Length, resolved);
    }
}
