using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using HearingInstrument.StandIn;
using PhoneBluetoothStandIn;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MediumService;
using Syrora.OneApp.Lib.Hal.Wrapper;
using Syrora.OneApp.Lib.MobileDevice;

namespace OneApp.Libs.Tests;

/// <summary>
/// The libraries of <see cref="AppHost"/> plus the phone's mobile-device services and the HAL wrapper composed as
/// the app composes them (HalWrapperComposition: MpHal, MpConfig and the wrapper's modules). What the phone would
/// give the HAL comes from the device layer's stand-ins: the medium with the hearing-instrument stand-in on it and
/// its detection; the instrument model (HIID, memory map, actions) replaces the model database that is not shipped.
/// </summary>
internal sealed class HalHost : IDisposable
{
    public HalHost()
    {
        App = new AppHost();
        // The instrument model with the HIID properties the wrapper reads of a detected instrument.
        Models = new DeviceLayer.Managers.Tests.Host(model: HalInstrumentModel.Apply);
        Models.Device.WithWrapperHiid();
        var container = App.Container;
        // As the app's container (155 ContainerConfiguration): the Microsoft DI adapter's rules.
        container.WithDependencyInjectionAdapter();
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
        var dataFolder = Directory.CreateTempSubdirectory("hal-app").FullName;
        container.RegisterDelegate<Syrora.MpHal.ChipService.RemoteAssistance.IHIConfigurationStorage>(r => new Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage(
            dataFolder, r.Resolve<Syrora.MpHal.LoggingInterface.ILogger<Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage>>()), Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
    }

    public AppHost App { get; }

    public PhoneBluetooth Phone { get; }

    public DeviceLayer.Managers.Tests.Host Models { get; }

    public HearingInstrumentDevice Device => Models.Device;

    public T Resolve<T>() => App.Resolve<T>();

    /// <summary>
    /// Opens the encrypted database as the app start does (its start service); the other start services are not
    /// run here: 030's background life-time logger needs the log points' IMobileDeviceEventLogger (028), which this host
    /// does not compose.
    /// </summary>
    public void StartDatabase() =>
        ((Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices.IAppStartService)Resolve<Syrora.OneApp.Lib.Storage.ImplementationContracts.Database.ISqliteConnectionProvider>()).Start();

    public void Dispose() => App.Dispose();
}
