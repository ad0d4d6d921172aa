using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using HearingInstrument.StandIn;
using PhoneBluetoothStandIn;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MediumService;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper;
using Syrora.OneApp.Lib.MobileDevice;
using Syrora.OneApp.Lib.LogPoints.Composition;

namespace OneApp.Modules.Tests;

/// <summary>
/// The phone's mobile-device services and the HAL wrapper (026) composed into the app's container as the app composes
/// them (HalWrapperComposition: MpHal, MpConfig and the wrapper's modules), with what the phone gives the HAL from the
/// device layer's stand-ins: the medium with the hearing-instrument stand-in on it and its detection, the instrument
/// model (test data) in place of the model database that is not shipped. As tests/OneApp.Libs.Tests' HalHost.
/// </summary>
internal sealed class HearingAidsOnThePhone
{
    public HearingAidsOnThePhone(AppHost app)
    {
        App = app;
        Models = new DeviceLayer.Managers.Tests.Host(model: OneApp.Libs.Tests.HalInstrumentModel.Apply);
        OneApp.Libs.Tests.HalInstrumentModel.WithWrapperHiid(Models.Device);
        var container = app.Container;
        // As the app's container (155 ContainerConfiguration): the Microsoft DI adapter's rules.
        container.WithDependencyInjectionAdapter();
        LogPointsComposition.Configure(container);
        MobileDeviceComposition.Configure(container);
        Phone = PhoneBluetooth.Install(container);
        HalWrapperComposition.Configure(container);
        container.RegisterInstance<IMediumService>(Models.Medium, IfAlreadyRegistered.Replace);
        container.RegisterInstance<IMediumDetection>(new WiredMediumDetection(), IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<ITransformationModelProvider>(), IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IHiidModelProvider>(), IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IRuntimeModelProvider>(), IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IActionModelProvider>(), IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<IUtlServiceContractProvider>(), IfAlreadyRegistered.Replace);
        container.RegisterInstance(Models.Get<Syrora.MpConfig.IQueryHardwareAbstractionModel>(), IfAlreadyRegistered.Replace);
        // As the Android platform composition (068) does: the stored instrument settings in the app's data folder.
        var dataFolder = Path.Combine(app.Root, "hal");
        Directory.CreateDirectory(dataFolder);
        container.RegisterDelegate<Syrora.MpHal.ChipService.RemoteAssistance.IHIConfigurationStorage>(r => new Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage(
            dataFolder, r.Resolve<Syrora.MpHal.LoggingInterface.ILogger<Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage>>()), Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
    }

    public AppHost App { get; }

    public PhoneBluetooth Phone { get; }

    public DeviceLayer.Managers.Tests.Host Models { get; }

    /// <summary>The hearing aid (one, on the left) next to the phone.</summary>
    public HearingInstrumentDevice Device => Models.Device;

    /// <summary>The HAL session starts (as the app's start does); gives once it has its id.</summary>
    public async Task StartSessionAsync()
    {
        App.Resolve<ISessionManager>().Initialize();
        await App.Resolve<ISessionStateTracker>().Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(20));
    }

    /// <summary>
    /// The hearing aid is detected, paired and connected through the wrapper's pairing manager; the session goes
    /// interactive as the pairing flow ends, and the remote control activates the aid.
    /// </summary>
    public async Task PairAndActivateAsync()
    {
        await StartSessionAsync();
        var pairing = App.Resolve<IPairingManager>();
        var group = await pairing.DetectHearingInstrumentsAsync(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await pairing.SelectHearingInstrumentsAsync(group);
        await pairing.ConnectHearingInstrumentsAsync(group, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await App.Resolve<ISessionManager>().SetSessionModeAsync(new InteractiveSessionMode());
        await App.Resolve<ISessionStateTracker>().FirstAsync(s => s.LeftConnectionStatus is ActivatedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(30));
    }
}
