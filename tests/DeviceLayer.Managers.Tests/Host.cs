using System.Xml.Linq;
using HearingInstrument.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// The device layer composed the way the programs compose it (MpConfig composition, 120 common + 087 extensions),
/// with what the host supplies: the medium (the wired hearing-instrument stand-in), the instrument model written into
/// a configuration database (MpConfig) by MpConfig's own package writer (the managers read it through the bridge
/// providers, 133), and no remote-assistance cloud. As a model provider for other compositions the host answers
/// through the same bridge providers.
/// </summary>
internal sealed class Host : ITransformationModelProvider, IHiidModelProvider, IRuntimeModelProvider, IActionModelProvider,
    ICoreDumpModelProvider, IUtlServiceContractProvider, IRemoteNegotiatedVersionProvider, IRemoteAssistanceCloudProxy
{
    public Host(Action<IServiceCollection> configure = null, Action<DeviceLayer.Engines.Tests.ModelFixture> model = null)
    {
        Device = new HearingInstrumentDevice().WithHiid(20264711);
        Medium = new HearingInstrumentMediumService(Device, "Left");
        Model = new DeviceLayer.Engines.Tests.ModelFixture
        {
            HiidInterface = InstrumentModel.HiidInterface,
            HiidMappings = InstrumentModel.HiidMappings,
            HiidMemoryMap = InstrumentModel.HiidMemoryMap,
            HiidReaders = [InstrumentModel.VersionReader, InstrumentModel.VersionVectorReader, InstrumentModel.DateReader],
            HiidWriters = [InstrumentModel.VersionWriter, InstrumentModel.VersionVectorWriter, InstrumentModel.DateWriter],
            RuntimeMemoryMap = new(InstrumentModel.RuntimeMemoryMap),
            RuntimeCommandMap = new(InstrumentModel.RuntimeCommandMap),
            RuntimeCommandMapVersion = InstrumentModel.RuntimeCommandMapVersion,
            DefaultProductionSettings = InstrumentModel.DefaultProductionSettings,
            ActionsInterface = InstrumentModel.ActionsInterface,
            ActionsBindings = InstrumentModel.ActionsBindings,
            ActionWorkflows = [.. InstrumentModel.ActionWorkflows.Values],
        };
        model?.Invoke(Model);
        Model.Host = services =>
        {
            // What the platform composition (122 on Windows) adds: medium detection and its manager.
            new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(services);
            services.AddSingleton<IMediumDetection>(new WiredMediumDetection());
            services.AddSingleton<IMediumService>(Medium);
            services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new InstrumentBrands());
            // As the Android composition (068) does: the stored instrument settings in the host's data folder.
            var dataFolder = Directory.CreateTempSubdirectory("hal").FullName;
            services.AddTransient<Syrora.MpHal.ChipService.RemoteAssistance.IHIConfigurationStorage>(provider => new Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage(
                dataFolder, provider.GetRequiredService<Syrora.MpHal.LoggingInterface.ILogger<Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage>>()));
            services.AddSingleton<IRemoteNegotiatedVersionProvider>(this);
            services.AddSingleton<IRemoteAssistanceCloudProxy>(this);
            configure?.Invoke(services);
        };
        Services = Model.Compose();
    }

    /// <summary>
    /// The instrument model the configuration database holds.
    /// </summary>
    public DeviceLayer.Engines.Tests.ModelFixture Model { get; }

    public HearingInstrumentMediumService Medium { get; }

    public HearingInstrumentDevice Device { get; }

    /// <summary>
    /// Detects the instrument of the wired medium and connects it with the given option in session "session"; gives its port.
    /// </summary>
    public async Task<string> ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption option)
    {
        var connectionManager = Get<Syrora.MpHal.HIConnectionManager.IHIConnectionManager>();
        string port = null;
        connectionManager.InstrumentDetected += (_, e) => port = e.Instrument.Port;
        connectionManager.CreateSession("session", new Syrora.MpHal.HIConnectionManager.SessionInfo { ApplicationId = 1, ApplicationVersion = new Version(1, 0) });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connectionManager.DetectAsync("session");
        await WaitUntilAsync(() => port != null);
        await connectionManager.ConnectAsync("session", port, "20264711", option);
        return port;
    }

    /// <summary>
    /// The host fits instruments of every brand.
    /// </summary>
    private sealed class InstrumentBrands : Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider
    {
        public IEnumerable<string> SupportedInternalInstrumentBrandIds => ["*"];
    }

    public IServiceProvider Services { get; }

    /// <summary>
    /// The managers raise their events to the client on a queue of their own: waits (up to 5 s) until the condition holds.
    /// </summary>
    public static async Task WaitUntilAsync(Func<bool> condition)
    {
        for (var waited = 0; !condition() && waited < 5000; waited += 10)
        {
            await Task.Delay(10);
        }
    }

    public T Get<T>() => Services.GetRequiredService<T>();

    private ITransformationModelProvider Transformations => Get<ITransformationModelProvider>();
    private IHiidModelProvider Hiid => Get<IHiidModelProvider>();
    private IRuntimeModelProvider Runtime => Get<IRuntimeModelProvider>();
    private IActionModelProvider Actions => Get<IActionModelProvider>();
    private ICoreDumpModelProvider CoreDump => Get<ICoreDumpModelProvider>();

    public XElement GetEffectsInterface(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetEffectsInterface(hiidProperties);
    public XElement GetEffectsTransformations(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetEffectsTransformations(hiidProperties);
    public XElement[] GetEffectsDataFlows(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetEffectsDataFlows(hiidProperties);
    public XElement[] GetEffectsWorkers(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetEffectsWorkers(hiidProperties);
    public HwTransformationsPackage GetHwTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetHwTransformationsPackage(hiidProperties);
    public XElement[] GetHwTransformationWorkers(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetHwTransformationWorkers(hiidProperties);
    public HiidInterfaceInfo GetCompatibleHiidInterface(Version hiidVersion) => Hiid.GetCompatibleHiidInterface(hiidVersion);
    public XElement GetHiidMappings(Version hiidVersion) => Hiid.GetHiidMappings(hiidVersion);
    public XElement GetHiidMappings(Version hiidVersion, int esPlatformTargetUid) => Hiid.GetHiidMappings(hiidVersion, esPlatformTargetUid);
    public XElement[] GetHiidReaders(Version hiidVersion) => Hiid.GetHiidReaders(hiidVersion);
    public XElement[] GetHiidReaders(Version hiidVersion, int esPlatformTargetUid) => Hiid.GetHiidReaders(hiidVersion, esPlatformTargetUid);
    public XElement[] GetHiidWriters(Version hiidVersion) => Hiid.GetHiidWriters(hiidVersion);
    public XElement[] GetHiidWriters(Version hiidVersion, int esPlatformTargetUid) => Hiid.GetHiidWriters(hiidVersion, esPlatformTargetUid);
    public XElement GetHiidMemoryMap(Version hiidVersion) => Hiid.GetHiidMemoryMap(hiidVersion);
    public XElement GetHiidMemoryMap(Version hiidVersion, int esPlatformTargetUid) => Hiid.GetHiidMemoryMap(hiidVersion, esPlatformTargetUid);

    public XElement GetProdRegsMap(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetProdRegsMap(hiidProperties);
    public ProdRegsTransformationsPackage GetProdRegsTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetProdRegsTransformationsPackage(hiidProperties);
    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration) => Transformations.ConvertHipcConfigurationToHiid(hipcConfiguration);
    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration, Version version) => Transformations.ConvertHipcConfigurationToHiid(hipcConfiguration, version);
    public CompatibilityInformation GetCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties) => Runtime.GetCompatibilityInformation(hiidProperties);
    public XElement GetFdsmEffectsMappings(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetFdsmEffectsMappings(hiidProperties);
    public string[] GetSimulationEffects(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetSimulationEffects(hiidProperties);
    public string ConvertHiidPropertyToHipcEntity(string parameterName, object value) => Transformations.ConvertHiidPropertyToHipcEntity(parameterName, value);
    public string[] GetAvailableVents(IReadOnlyDictionary<string, object> hipcConfiguration) => Transformations.GetAvailableVents(hipcConfiguration);
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, out T constant) => Transformations.TryGetConstant(key, hipcConfiguration, out constant);
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selectionGates, out T constant) => Transformations.TryGetConstant(key, hipcConfiguration, selectionGates, out constant);
    public T GetSelectionFrame<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration) => Transformations.GetSelectionFrame<T>(key, hipcConfiguration);
    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration) => Transformations.GetConstant<T>(key, hipcConfiguration);
    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selections) => Transformations.GetConstant<T>(key, hipcConfiguration, selections);
    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string variant) => Transformations.GetVariant(hipcConfiguration, variant);
    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string programTemplate, string variant) => Transformations.GetVariant(hipcConfiguration, programTemplate, variant);
    public XElement GetDefaultProductionEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetDefaultProductionEffectsConfiguration(hiidProperties);
    public XElement[] GetProdRegsWorkers(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetProdRegsWorkers(hiidProperties);
    public byte[] GetProdRegsFunctionsLibrary(IReadOnlyDictionary<string, object> hiidProperties) => Transformations.GetProdRegsFunctionsLibrary(hiidProperties);
    public bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties) => Runtime.IsReleasePackageSupported(hiidProperties);
    public XElement GetRuntimeMemoryMap(IReadOnlyDictionary<string, object> hiidProperties) => Runtime.GetRuntimeMemoryMap(hiidProperties);
    public XElement GetRuntimeCommandMap(IReadOnlyDictionary<string, object> hiidProperties) => Runtime.GetRuntimeCommandMap(hiidProperties);
    public XElement GetDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties) => Runtime.GetDefaultProductionSettings(hiidProperties);
    public XElement GetActionInterface(IReadOnlyDictionary<string, object> hiidProperties) => Actions.GetActionInterface(hiidProperties);
    public XElement GetActionBindings(IReadOnlyDictionary<string, object> hiidProperties) => Actions.GetActionBindings(hiidProperties);
    public XElement[] GetActionHelpers(IReadOnlyDictionary<string, object> hiidProperties) => Actions.GetActionHelpers(hiidProperties);
    public XElement GetActionWorkflow(IReadOnlyDictionary<string, object> hiidProperties, string actionName) => Actions.GetActionWorkflow(hiidProperties, actionName);

    public XElement GetCoreDumpMemoryMap(IReadOnlyDictionary<string, object> hiidProperties, int esPlatformTargetUid) => CoreDump.GetCoreDumpMemoryMap(hiidProperties, esPlatformTargetUid);
    public XElement GetCoreDumpMemoryMapByApplicationType(IReadOnlyDictionary<string, object> hiidProperties, ApplicationType applicationType) => CoreDump.GetCoreDumpMemoryMapByApplicationType(hiidProperties, applicationType);

    public UtlServiceContract[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services) => Get<IUtlServiceContractProvider>().GetCompatibleUtlServiceContracts(services);
    public UtlServiceContract GetCompatibleUtlServiceContract(uint serviceId, Version version) => Get<IUtlServiceContractProvider>().GetCompatibleUtlServiceContract(serviceId, version);
    public Version GetNegotiatedVersion() => new(24, 2);
    public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback) => throw new NotSupportedException();
    public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback, TimeSpan faultTimeout) => throw new NotSupportedException();
    public Task<MessageResponse> SendMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message) => throw new NotSupportedException();
    public Task CloseChannelAsync(string remoteAssistanceId, string channelId) => throw new NotSupportedException();
    public Task ClearChannelAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken) => throw new NotSupportedException();
}
