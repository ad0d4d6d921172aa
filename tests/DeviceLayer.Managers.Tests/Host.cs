using System.Xml.Linq;
using HearingInstrument.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// The device layer composed the way the programs compose it (120 common + 087 extensions), with
/// what the host supplies: the medium (the wired hearing-instrument stand-in), a small instrument
/// model in place of the configuration database, and no remote-assistance cloud.
/// </summary>
internal sealed class Host : ITransformationModelProvider, IHiidModelProvider, IRuntimeModelProvider, IActionModelProvider,
    IUtlServiceContractProvider, IRemoteNegotiatedVersionProvider, IRemoteAssistanceCloudProxy
{
    public Host(Action<IServiceCollection> configure = null)
    {
        Device = new HearingInstrumentDevice().WithHiid(4711);
        Medium = new HearingInstrumentMediumService(Device, "Left");
        var services = new ServiceCollection();
        new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.Composition.Extensions.ContainerConfiguration().Configure(services);
        // What the platform composition (122 on Windows) adds: medium detection and its manager.
        new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(services);
        services.AddSingleton<IMediumDetection>(new WiredMediumDetection());
        services.AddSingleton<IMediumService>(Medium);
        services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new InstrumentBrands());
        // As the Android composition (068) does: the stored instrument settings in the host's data folder.
        var dataFolder = Directory.CreateTempSubdirectory("hal").FullName;
        services.AddTransient<Syrora.MpHal.ChipService.RemoteAssistance.IHIConfigurationStorage>(provider => new Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage(
            dataFolder, provider.GetRequiredService<Syrora.MpHal.LoggingInterface.ILogger<Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage>>()));
        services.AddSingleton<ITransformationModelProvider>(this);
        services.AddSingleton<IHiidModelProvider>(this);
        services.AddSingleton<IRuntimeModelProvider>(this);
        services.AddSingleton<IActionModelProvider>(this);
        services.AddSingleton<IUtlServiceContractProvider>(this);
        services.AddSingleton<IRemoteNegotiatedVersionProvider>(this);
        services.AddSingleton<IRemoteAssistanceCloudProxy>(this);
        configure?.Invoke(services);
        Services = services.BuildServiceProvider();
    }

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
        connectionManager.CreateSession("session", new Syrora.MpHal.HIConnectionManager.SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connectionManager.DetectAsync("session");
        await connectionManager.ConnectAsync("session", port, "4711", option);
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

    public T Get<T>() => Services.GetRequiredService<T>();

    public XElement EffectsInterface { get; set; } = new("EffectsInterface");
    public XElement EffectsTransformations { get; set; } = new("EffectsTransformations");
    public XElement ActionModel { get; set; } = InstrumentModel.ActionsInterface;
    public XElement ActionBindings { get; set; } = InstrumentModel.ActionsBindings;
    public Dictionary<string, XElement> ActionWorkflows { get; } = InstrumentModel.ActionWorkflows;
    public XElement RuntimeMemoryMap { get; set; } = InstrumentModel.RuntimeMemoryMap;
    public XElement CommandMap { get; set; }

    public XElement GetEffectsInterface(IReadOnlyDictionary<string, object> hiidProperties) => EffectsInterface;
    public XElement GetEffectsTransformations(IReadOnlyDictionary<string, object> hiidProperties) => EffectsTransformations;
    public XElement[] GetEffectsDataFlows(IReadOnlyDictionary<string, object> hiidProperties) => [];
    public XElement[] GetEffectsWorkers(IReadOnlyDictionary<string, object> hiidProperties) => [];
    public HwTransformationsPackage GetHwTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement[] GetHwTransformationWorkers(IReadOnlyDictionary<string, object> hiidProperties) => [];
    public HiidInterfaceInfo GetCompatibleHiidInterface(Version hiidVersion) => hiidVersion.Major == InstrumentModel.HiidVersion.Major ? InstrumentModel.HiidInterface : null;
    public XElement GetHiidMappings(Version hiidVersion) => InstrumentModel.HiidMappings;
    public XElement GetHiidMappings(Version hiidVersion, int esPlatformTargetUid) => InstrumentModel.HiidMappings;
    public XElement[] GetHiidReaders(Version hiidVersion) => [];
    public XElement[] GetHiidReaders(Version hiidVersion, int esPlatformTargetUid) => [];
    public XElement[] GetHiidWriters(Version hiidVersion) => [];
    public XElement[] GetHiidWriters(Version hiidVersion, int esPlatformTargetUid) => [];

    public XElement GetProdRegsMap(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public ProdRegsTransformationsPackage GetProdRegsTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration) => throw new NotSupportedException();
    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration, Version version) => throw new NotSupportedException();
    public CompatibilityInformation GetCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties) => new() { ProdRegsMapVersion = new Version(1, 0) };
    public XElement GetFdsmEffectsMappings(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public string[] GetSimulationEffects(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public string ConvertHiidPropertyToHipcEntity(string parameterName, object value) => throw new NotSupportedException();
    public string[] GetAvailableVents(IReadOnlyDictionary<string, object> hipcConfiguration) => throw new NotSupportedException();
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, out T constant) => throw new NotSupportedException();
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selectionGates, out T constant) => throw new NotSupportedException();
    public T GetSelectionFrame<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration) => throw new NotSupportedException();
    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration) => throw new NotSupportedException();
    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selections) => throw new NotSupportedException();
    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string variant) => throw new NotSupportedException();
    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string programTemplate, string variant) => throw new NotSupportedException();
    public XElement GetDefaultProductionEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement[] GetProdRegsWorkers(IReadOnlyDictionary<string, object> hiidProperties) => [];
    public byte[] GetProdRegsFunctionsLibrary(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetHiidMemoryMap(Version hiidVersion) => InstrumentModel.HiidMemoryMap;
    public XElement GetHiidMemoryMap(Version hiidVersion, int esPlatformTargetUid) => InstrumentModel.HiidMemoryMap;
    public bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties) => true;
    public XElement GetRuntimeMemoryMap(IReadOnlyDictionary<string, object> hiidProperties) => RuntimeMemoryMap ?? throw new NotSupportedException();
    public XElement GetRuntimeCommandMap(IReadOnlyDictionary<string, object> hiidProperties) => CommandMap ?? throw new NotSupportedException();
    public XElement GetDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetActionInterface(IReadOnlyDictionary<string, object> hiidProperties) => ActionModel;
    public XElement GetActionBindings(IReadOnlyDictionary<string, object> hiidProperties) => ActionBindings;
    public XElement[] GetActionHelpers(IReadOnlyDictionary<string, object> hiidProperties) => [];
    public XElement GetActionWorkflow(IReadOnlyDictionary<string, object> hiidProperties, string actionName) => ActionWorkflows[actionName];

    public UtlServiceContract[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services) => [];
    public UtlServiceContract GetCompatibleUtlServiceContract(uint serviceId, Version version) => new()
    {
        Identification = new UtlServiceIdentification { ServiceName = "detect_info", ServiceId = serviceId, Version = version },
        Document = XElement.Parse($"<contract><service serviceId=\"{serviceId}\" /></contract>"),
    };
    public Version GetNegotiatedVersion() => new(24, 2);
    public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback) => throw new NotSupportedException();
    public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback, TimeSpan faultTimeout) => throw new NotSupportedException();
    public Task<MessageResponse> SendMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message) => throw new NotSupportedException();
    public Task CloseChannelAsync(string remoteAssistanceId, string channelId) => throw new NotSupportedException();
    public Task ClearChannelAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken) => throw new NotSupportedException();
}
