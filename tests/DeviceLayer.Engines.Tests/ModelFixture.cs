using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;

namespace DeviceLayer.Engines.Tests;

/// <summary>
/// Small hand-made instrument model: the documents the engines read from the configuration model.
/// </summary>
internal sealed class ModelFixture : ITransformationModelProvider, IHiidModelProvider, IRuntimeModelProvider, IActionModelProvider
{
    public XElement EffectsInterface { get; set; } = new("EffectsInterface");
    public XElement EffectsTransformations { get; set; } = new("EffectsTransformations");
    public XElement[] HwTransformationParts { get; set; } = [];
    public XElement ProdRegsMap { get; set; }
    public ProdRegsTransformationsPackage ProdRegsTransformations { get; set; }
    public IReadOnlyDictionary<string, object> HiidFromHipc { get; set; } = new Dictionary<string, object>();
    public HiidInterfaceInfo HiidInterface { get; set; }
    public XElement HiidMappings { get; set; }
    public Syrora.MpHal.ChipService.IChipService ChipService { get; set; }

    /// <summary>
    /// Composes the engines the way the program's containers register them.
    /// </summary>
    public IServiceProvider Compose()
    {
        var services = new ServiceCollection();
        new Syrora.MpHal.Logging.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.MetaxRuntimeModel.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.EffectsTransformationEngine.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.HiidTransformationEngine.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.ProdRegsTransformationEngine.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.WorkflowProcessor.Composition.ContainerConfiguration().Configure(services);
        services.AddSingleton<ITransformationModelProvider>(this);
        services.AddSingleton<IHiidModelProvider>(this);
        services.AddSingleton<IRuntimeModelProvider>(this);
        services.AddSingleton<IActionModelProvider>(this);
        if (ChipService != null)
        {
            services.AddSingleton(ChipService);
        }
        return services.BuildServiceProvider();
    }

    public XElement GetEffectsInterface(IReadOnlyDictionary<string, object> hiidProperties) => EffectsInterface;
    public XElement GetEffectsTransformations(IReadOnlyDictionary<string, object> hiidProperties) => EffectsTransformations;
    public XElement[] GetEffectsDataFlows(IReadOnlyDictionary<string, object> hiidProperties) => [];
    public XElement[] GetEffectsWorkers(IReadOnlyDictionary<string, object> hiidProperties) => [];
    public HwTransformationsPackage GetHwTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties)
        => new() { TransformationParts = HwTransformationParts, PackageVersion = new Version(5, 0) };
    public XElement[] GetHwTransformationWorkers(IReadOnlyDictionary<string, object> hiidProperties) => [];

    public HiidInterfaceInfo GetCompatibleHiidInterface(Version hiidVersion) => HiidInterface;
    public XElement GetHiidMappings(Version hiidVersion) => HiidMappings;
    public XElement GetHiidMappings(Version hiidVersion, int esPlatformTargetUid) => HiidMappings;
    public XElement[] GetHiidReaders(Version hiidVersion) => [];
    public XElement[] GetHiidReaders(Version hiidVersion, int esPlatformTargetUid) => [];
    public XElement[] GetHiidWriters(Version hiidVersion) => [];
    public XElement[] GetHiidWriters(Version hiidVersion, int esPlatformTargetUid) => [];

    // Documents none of the tested jobs read.
    public XElement GetProdRegsMap(IReadOnlyDictionary<string, object> hiidProperties) => ProdRegsMap;
    public ProdRegsTransformationsPackage GetProdRegsTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties) => ProdRegsTransformations;
    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration) => new() { Properties = HiidFromHipc };
    public HiidData ConvertHipcConfigurationToHiid(IReadOnlyDictionary<string, object> hipcConfiguration, Version version) => new() { Version = version, Properties = HiidFromHipc };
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
    public XElement[] GetProdRegsWorkers(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public byte[] GetProdRegsFunctionsLibrary(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetHiidMemoryMap(Version hiidVersion) => throw new NotSupportedException();
    public XElement GetHiidMemoryMap(Version hiidVersion, int esPlatformTargetUid) => throw new NotSupportedException();
    public bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetRuntimeMemoryMap(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetRuntimeCommandMap(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetActionInterface(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetActionBindings(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement[] GetActionHelpers(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public XElement GetActionWorkflow(IReadOnlyDictionary<string, object> hiidProperties, string actionName) => throw new NotSupportedException();
}
