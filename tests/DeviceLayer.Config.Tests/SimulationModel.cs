using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// A small instrument model for device simulation, made from what the simulation manager and the
/// transformation engines read: the effects interface (effect scopes and states), the factory
/// effect configuration, a production-register map whose tinnitus unit selects the state of the
/// TinnitusShapingLevel effect, and the constants of the platform (ESPlatform.*), the hardware
/// (HWIP.*, ASTHI.*) and the effect states (FDSM.*, stored per state).
/// </summary>
internal sealed class SimulationModel : ITransformationModelProvider, IHiidModelProvider, IRuntimeModelProvider, IActionModelProvider
{
    public XElement EffectsInterface { get; set; } = new("EffectsInterface");
    public XElement EffectsTransformations { get; set; } = new("EffectsTransformations");
    public XElement[] HwTransformationParts { get; set; } = [];
    public XElement ProdRegsMap { get; set; }
    public ProdRegsTransformationsPackage ProdRegsTransformations { get; set; }
    public XElement DefaultProductionEffects { get; set; }
    public string[] SimulationEffects { get; set; } = [];
    public Dictionary<string, object> Constants { get; } = new();
    /// <summary>
    /// The instrument's selection frames (e.g. which hardware variant a front-end response is measured for).
    /// </summary>
    public Dictionary<string, object> SelectionFrames { get; } = new();
    public IReadOnlyDictionary<string, object> HiidFromHipc { get; set; } = new Dictionary<string, object>();
    public HiidInterfaceInfo HiidInterface { get; set; }
    public XElement HiidMappings { get; set; }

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
    public CompatibilityInformation GetCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties) => new() { ProdRegsMapVersion = new Version(1, 0), Generation = new Version(3, 0) };
    public XElement GetFdsmEffectsMappings(IReadOnlyDictionary<string, object> hiidProperties) => throw new NotSupportedException();
    public string[] GetSimulationEffects(IReadOnlyDictionary<string, object> hiidProperties) => SimulationEffects.Select(e => "Effects." + e).ToArray();
    public string ConvertHiidPropertyToHipcEntity(string parameterName, object value) => throw new NotSupportedException();
    public string[] GetAvailableVents(IReadOnlyDictionary<string, object> hipcConfiguration) => throw new NotSupportedException();
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, out T constant) => TryGetConstant(key, hipcConfiguration, null, out constant);
    public bool TryGetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selectionGates, out T constant)
    {
        // A constant of an effect state is stored under "key@Effects.<effect>.<state>".
        var gate = selectionGates?.Values.OfType<string>().SingleOrDefault();
        if ((gate != null && Constants.TryGetValue(key + "@" + gate, out var value)) || Constants.TryGetValue(key, out value))
        {
            constant = (T)value;
            return true;
        }

        constant = default;
        return false;
    }
    public T GetSelectionFrame<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration)
        => SelectionFrames.TryGetValue(key, out var value) ? (T)value : throw new KeyNotFoundException("No selection frame " + key);
    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration) => GetConstant<T>(key, hipcConfiguration, null);
    public T GetConstant<T>(string key, IReadOnlyDictionary<string, object> hipcConfiguration, IReadOnlyDictionary<string, object> selections)
        => TryGetConstant<T>(key, hipcConfiguration, selections, out var constant) ? constant : throw new KeyNotFoundException("No constant " + key);
    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string variant) => throw new NotSupportedException();
    public string GetVariant(IReadOnlyDictionary<string, object> hipcConfiguration, string programTemplate, string variant) => throw new NotSupportedException();
    public XElement GetDefaultProductionEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties) => DefaultProductionEffects;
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
