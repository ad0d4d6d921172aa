/*
 * Builds and caches per-platform chip configuration artifacts: compatible hiid interface info,
 * compatibility information, memory map managers, command event factories, service contract
 * factories and default production settings. Each public GetOrAdd method asks a ConcurrentCache
 * for a Lazy wrapper keyed by a version, a HiidMapKey, a service tuple or a property dictionary.
 * The matching private Create method only builds that Lazy, so the provider call and XML work run
 * when .Value is first read. The production settings builder reads through the same cache that
 * GetOrAddRuntimeMemoryMapManager uses. Memory map manager construction is serialized by one
 * static lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.ChipService;

public class ChipConfigurationArtifacts : IChipConfigurationArtifacts
{
    /// <summary>
    /// Static, so the lock serializes MemoryMapManager construction across every
    /// ChipConfigurationArtifacts instance in the process, not just within one.
    /// </summary>
    private static readonly object MemoryMapManagerCreationLock = new();

    private readonly IRuntimeModelProvider runtimeModelProvider;
    private readonly IHiidModelProvider hiidModelProvider;
    /// <summary>
    /// The caches store Lazy values, so the factory handed to GetValue only allocates a wrapper.
    /// With ExecutionAndPublication, only one thread runs a given Lazy's builder, and the other
    /// readers of that Lazy wait for its result and share it.
    /// </summary>
    private readonly ConcurrentCache<Version, Lazy<HiidInterfaceInfo>> compatibleHiidInterfaceCache;
    private readonly IUtlServiceContractProvider utlServiceContractProvider;
    private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<CompatibilityInformation>> compatibilityInformationCache;
    private readonly ConcurrentCache<HiidMapKey, Lazy<IMemoryMapManager>> hiidMemoryCache;
    private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<IMemoryMapManager>> memoryCache;
    private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<ProductionSettings>> buildTimeProductionSettingsCache;
    private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<IHICommandEventFactory>> commandEventFactoryCache;
    private readonly ConcurrentCache<(uint ServiceUuid, Version Version), Lazy<(string Name, IHICommandEventFactory Factory)>> serviceContractsFactoryCache;

    public ChipConfigurationArtifacts(IRuntimeModelProvider runtimeModelProvider, IHiidModelProvider hiidModelProvider,
        IUtlServiceContractProvider utlServiceContractProvider)
    {
        this.runtimeModelProvider = runtimeModelProvider ?? throw new ArgumentNullException(nameof(runtimeModelProvider));
        this.hiidModelProvider = hiidModelProvider ?? throw new ArgumentNullException(nameof(hiidModelProvider));
        this.utlServiceContractProvider = utlServiceContractProvider ?? throw new ArgumentNullException(nameof(utlServiceContractProvider));

        compatibleHiidInterfaceCache = new ConcurrentCache<Version, Lazy<HiidInterfaceInfo>>(6);
        // Caches keyed by a property dictionary compare keys with HardwarePlatformKeyComparer, so
        // two distinct dictionary instances can hit the same entry; the Version, HiidMapKey and
        // tuple caches use default equality.
        compatibilityInformationCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<CompatibilityInformation>>(6, new HardwarePlatformKeyComparer());
        hiidMemoryCache = new ConcurrentCache<HiidMapKey, Lazy<IMemoryMapManager>>(6);
        memoryCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<IMemoryMapManager>>(6, new HardwarePlatformKeyComparer());
        commandEventFactoryCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<IHICommandEventFactory>>(6, new HardwarePlatformKeyComparer());
        // 90 is the product spelled out in the trailing comment, while every other cache here is
        // given 6.
        serviceContractsFactoryCache = new ConcurrentCache<(uint, Version), Lazy<(string, IHICommandEventFactory)>>(90); // 15 services per size * 6 sizes;
        buildTimeProductionSettingsCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, Lazy<ProductionSettings>>(6, new HardwarePlatformKeyComparer());
    }

    /// <inheritdoc />
    public virtual HiidInterfaceInfo GetOrAddCompatibleHiidInterface(Version version)
    {
        // Virtual, with a protected builder below, so a subclass can change how the compatible
        // interface is resolved; a null result from the provider is returned as is.
        return compatibleHiidInterfaceCache.GetValue(version, CreateCompatibilityHiidInterface).Value;
    }

    /// <inheritdoc />
    public CompatibilityInformation GetOrAddCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return compatibilityInformationCache.GetValue(hiidProperties, CreateCompatibilityInformation).Value;
    }

    /// <inheritdoc />
    public IMemoryMapManager GetOrAddHiidMemoryMapManager(Version hiidInterfaceVersion, int esPlatformTargetUid)
    {
        // Checked before building the key because the version is part of HiidMapKey; the same
        // version with different target uids gives separate entries, e.g. (v, 0) and (v, 7) build
        // two managers.
        ArgumentNullException.ThrowIfNull(hiidInterfaceVersion);
        HiidMapKey hiidMapKey = new(hiidInterfaceVersion, esPlatformTargetUid);

        return hiidMemoryCache.GetValue(hiidMapKey, CreateHiidMemoryMap).Value;
    }

    /// <inheritdoc />
    public IMemoryMapManager GetOrAddRuntimeMemoryMapManager(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return memoryCache.GetValue(hiidProperties, CreateMemoryMap).Value;
    }

    /// <inheritdoc />
    public IHICommandEventFactory GetOrAddRuntimeCommandMapFactory(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return commandEventFactoryCache.GetValue(hiidProperties, CreateCommandFactory).Value;
    }

    /// <inheritdoc />
    public IDictionary<string, IHICommandEventFactory> GetOrAddUtlServiceContractsFactories((uint, Version)[] services)
    {
        // A new dictionary keyed by service name is built on each call; an empty services array
        // returns an empty dictionary.
        Dictionary<string, IHICommandEventFactory> factories = new();

        foreach ((uint serviceUuid, Version version) in services)
        {
            (string name, IHICommandEventFactory factory) = serviceContractsFactoryCache.GetValue((serviceUuid, version), CreateUtlServiceContractsFactory).Value;

            // Services whose contract or contract document is not found yield a null factory and
            // are left out, so the result can have fewer entries than services requested.
            if (factory != null)
            {
                // Indexer assignment, so if two requested services resolve to the same name, the
                // later one in the array replaces the earlier instead of throwing.
                factories[name] = factory;
            }
        }

        return factories;
    }

    /// <inheritdoc />
    public ProductionSettings GetOrAddDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return buildTimeProductionSettingsCache.GetValue(hiidProperties, CreateBuildTimeProductionSettings).Value;
    }

    protected Lazy<HiidInterfaceInfo> CreateCompatibilityHiidInterface(Version version)
    {
        return new(() =>
        {
            HiidInterfaceInfo result = hiidModelProvider.GetCompatibleHiidInterface(version);
            return result;
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    private Lazy<CompatibilityInformation> CreateCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return new(() =>
        {
            CompatibilityInformation result = runtimeModelProvider.GetCompatibilityInformation(hiidProperties);
            return result;
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    private Lazy<IMemoryMapManager> CreateHiidMemoryMap(HiidMapKey hiidMapKey)
    {
        return new(() =>
        {
            // The requested version is first resolved to a compatible one, and the map is loaded
            // for that resolved version rather than for the key's version.
            Version hiidVersion = hiidModelProvider.GetCompatibleHiidInterface(hiidMapKey.Version)?.Version;
            if (hiidVersion == null)
            {
                // Thrown inside the Lazy, so it surfaces from .Value in
                // GetOrAddHiidMemoryMapManager; Lazy in this mode keeps the exception and rethrows
                // it on later reads of the same instance.
                throw new InvalidOperationException($"No hiid version compatible with {hiidMapKey} is available");
            }

            // A positive uid picks the target-specific map, while 0 or a negative uid falls back
            // to the version's general map; e.g. uid 3 loads the target map and uid 0 loads the
            // general one.
            XElement memoryMap = (hiidMapKey.EsPlatformTargetUid > 0)
            ? hiidModelProvider.GetHiidMemoryMap(hiidVersion, hiidMapKey.EsPlatformTargetUid)
            : hiidModelProvider.GetHiidMemoryMap(hiidVersion);

            return CreateMemoryMapManager(memoryMap);
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    private Lazy<IMemoryMapManager> CreateMemoryMap(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return new(() =>
        {
            XElement map = runtimeModelProvider.GetRuntimeMemoryMap(hiidProperties);

            return CreateMemoryMapManager(map);
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    /// <summary>
    /// Shared by the hiid and runtime memory map paths; the XDocument is built outside the lock, so
    /// only the manager constructor is serialized.
    /// </summary>
    private static IMemoryMapManager CreateMemoryMapManager(XElement map)
    {
        var hiidDoc = new XDocument(map);

        // The MemoryMapManager will inject some items, which we do not want to happen concurrently.
        // So we do the lock here
        lock (MemoryMapManagerCreationLock)
        {
            MemoryMapManager memoryMapManager = new(hiidDoc);

            return memoryMapManager;
        }
    }

    private Lazy<IHICommandEventFactory> CreateCommandFactory(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return new(() =>
        {
            XElement commandMap = runtimeModelProvider.GetRuntimeCommandMap(hiidProperties);
            // The command map is wrapped in a new XDocument for the factory, which is cached per
            // property dictionary like the runtime memory map.
            return new HICommandEventFactory(new XDocument(commandMap));
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    private Lazy<(string Name, IHICommandEventFactory)> CreateUtlServiceContractsFactory((uint ServiceUuid, Version Version) service)
    {
        return new(() =>
        {
            // The provider may return null or a contract without a document, and both cases pass
            // through the null-conditionals below.
            var result = utlServiceContractProvider.GetCompatibleUtlServiceContract(service.ServiceUuid, service.Version);
            string name = result?.Identification?.ServiceName;
            // A missing document gives a null factory instead of an exception, which
            // GetOrAddUtlServiceContractsFactories relies on to skip the service; the name may
            // still be set.
            return result?.Document == null
                ? (Name: name, Factory: null)
                : (Name: name, Factory: new HICommandEventFactory(new XDocument(result.Document)));
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    private Lazy<ProductionSettings> CreateBuildTimeProductionSettings(IReadOnlyDictionary<string, object> hiidProperties)
    {
        return new(() =>
        {
            XElement buildTimeSettings = runtimeModelProvider.GetDefaultProductionSettings(hiidProperties);
            // Goes through the runtime memory map cache rather than calling CreateMemoryMap, so
            // the container comes from the manager cached for these properties, and the settings
            // are imported into that container.
            IMemoryMapContainer memoryMapContainer = GetOrAddRuntimeMemoryMapManager(hiidProperties).CreateMemoryMapContainer();
            memoryMapContainer.ImportSettings(new XDocument(buildTimeSettings));
            // The clears come after ImportSettings and before the variable lists are built, so the
            // resulting settings hold these variables cleared.
            IVariable varUserFixedCv = memoryMapContainer.Scope[ScopeTypes.Shadow, "Fixed"].ControlVector.Pointer.PointerVariable;
            varUserFixedCv.Clear(); // because Import will not reset
            IControlVector controlVector = memoryMapContainer.Scope[ScopeTypes.Live, "NonUser"].ControlVector;
            // Uses ProgramCycleSelector.instance when the NonUser live control vector has that
            // control path, and otherwise pmCycleSelect.instance, so either naming of the cycle
            // selector gets cleared.
            IVariable varLiveCV1Cv = controlVector.ControlItems.Any(c => c.ControlPath == "ProgramCycleSelector.instance") ? controlVector.GetControlVariable("ProgramCycleSelector.instance") : controlVector.GetControlVariable("pmCycleSelect.instance");
            varLiveCV1Cv.Clear(); // because Import -> EnsureCommandCVector will not reset
            IVariable varFittedHIState = memoryMapContainer.SelectVariable("hiid_pack.application_staging_xble.FittedHIState");
            varFittedHIState.Clear(); // because Import will not reset or index here, even if the variable exists
            // Only variables whose content type is Data go into the settings.
            IVariable[] variables = memoryMapContainer.Where(v => v.Content == ContentType.Data).ToArray();
            // A variable is resettable when it has default memory and any of ChipTypeDependent,
            // ChipTypeUniqueReset or UniqueReset; e.g. a Default-memory variable flagged
            // UniqueReset is included, but a ChipTypeDependent one without the Default memory flag
            // is not.
            IVariable[] resettableVariables = variables.Where(v => v.MemoryTypes.HasFlag(MemoryTypes.Default) && (v.VariableTypes.HasFlag(VariableTypes.ChipTypeDependent) || v.VariableTypes.HasFlag(VariableTypes.ChipTypeUniqueReset) || v.VariableTypes.HasFlag(VariableTypes.UniqueReset))).ToArray();
            return new ProductionSettings(memoryMapContainer, variables, resettableVariables);
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    /// <inheritdoc />
    public bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties)
    {
        // Not cached: each call asks the runtime model provider again.
        return runtimeModelProvider.IsReleasePackageSupported(hiidProperties);
    }
}
