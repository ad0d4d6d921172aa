using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Syrora.MpConfig
{
    /// <summary>
    /// Serves hardware abstraction XML for an instrument, keyed by HIID properties read from
    /// hardware or by a HIID version. The overloads taking esPlatformTargetUid select a platform
    /// target.
    /// </summary>
    public interface IQueryHardwareAbstractionModel
    {
        /// <summary>
        /// Gets the actions interface in Hiid format
        /// </summary>
        /// <param name="hiidProperties"> Phoenix hiid properties read from hardware </param>
        /// <returns>An xml in hiid Actions Interface format</returns>
        XElement GetActionsInterface(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Gets the actions bindings in hiid format
        /// </summary>
        /// <param name="hiidProperties">Phoenix hiid properties read from hardware </param>
        /// <returns>An xml in hiid Actions Bindings format</returns>
        XElement GetActionsBindings(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Gets the actions helpers in hiid format
        /// </summary>
        /// <param name="hiidProperties">Phoenix hiid properties read from hardware </param>
        /// <returns>The xml elements of the hiid Actions Helpers</returns>
        XElement[] GetActionsHelpers(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Returns the workflow XML for one named action.
        /// </summary>
        XElement GetActionWorkflow(IReadOnlyDictionary<string, object> hiidProperties, string actionName);

        XElement GetEffectsInterface(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetEffectsTransformations(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetEffectsDataflows(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetEffectsWorkers(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetProdRegsMap(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Overload that resolves the register map from a configuration instead of raw HIID
        /// properties.
        /// </summary>
        XElement GetProdRegsMap(HearingDeviceConfiguration instrument);

        ProdRegsTransformationsPackage GetProdRegsTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties);

        HwTransformationsPackage GetHwTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetRuntimeMemoryMap(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetRuntimeCommandMap(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetDefaultProductionEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Provides all the effects that is connected to normal routing nodes
        /// </summary>
        XElement GetFdsmEffectsMappings(IReadOnlyDictionary<string, object> hiidProperties);

        string[] GetSimulationEffects(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Gets the HIID interface matching the specifed generation number.
        /// </summary>
        /// <param name="hiidVersion">HIID generation number</param>
        HiidInterface GetCompatibleHiidInterface(Version hiidVersion);

        XElement GetHiidInterface(Version hiidVersion);

        /// <summary>
        /// Resolves the interface from a model code and release package version instead of a HIID
        /// version.
        /// </summary>
        XElement GetHiidInterface(int internalInstrumentModel, Version releasePackageVersion);

        /// <summary>
        /// Takes the model as a string, unlike the int overload above.
        /// </summary>
        Version GetHiidInterfaceVersion(string internalInstrumentModel, Version releasePackageVersion);

        XElement GetHiidMappings(Version hiidVersion);

        XElement GetHiidMappings(Version hiidVersion, int esPlatformTargetUid);

        XElement[] GetHiidReaders(Version hiidVersion);

        XElement[] GetHiidReaders(Version hiidVersion, int esPlatformTargetUid);

        XElement[] GetHiidWriters(Version hiidVersion);

        XElement[] GetHiidWriters(Version hiidVersion, int esPlatformTargetUid);

        XElement GetHiidMemoryMap(Version hiidVersion);

        XElement GetHiidMemoryMap(Version hiidVersion, int esPlatformTargetUid);

        CompatibilityInformation GetCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetCoreDumpMemoryMap(IReadOnlyDictionary<string, object> hiidProperties, int esPlatformTargetUid);

        XElement GetCoreDumpMemoryMapByApplicationType(IReadOnlyDictionary<string, object> hiidProperties, ApplicationType applicationType);

        /// <summary>
        /// Returns a raw binary library instead of XML.
        /// </summary>
        byte[] GetProdRegsFunctionsLibrary(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetProdRegsWorkers(IReadOnlyDictionary<string, object> hiidProperties);

        XElement[] GetHwTransformationWorkers(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Tells whether the release package named by these properties is supported.
        /// </summary>
        bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties);

        /// <summary>
        /// Gets a UTL service contract based on it's UID and version
        /// Note: Use the UtlServiceIdentification structure to see the available Uids
        /// </summary>
        /// <param name="serviceUid">The UID of the service (exam UID 90108 => OxService UID 0x0001FC5C)</param>
        /// <param name="version">The version of the service contract</param>
        /// <returns>The XML content of the service contract or null if the service was not found</returns>
        XElement GetCompatibleUtlServiceContract(uint serviceUid, Version version);

        /// <summary>
        /// Gets a UTL service contract based on it's name and version
        /// Note: Use the UtlServiceIdentification structure to see the available Uids
        /// </summary>
        /// <param name="serviceName">The name of the service (ie MPDevBase)</param>
        /// <param name="version">The version of the service contract</param>
        /// <returns>The XML content of the service contract or null if the service was not found</returns>
        XElement GetCompatibleUtlServiceContract(string serviceName, Version version);

        /// <summary>
        /// Gets multiple service contracts in one call by service UID
        /// </summary>
        /// <param name="services">A tuple of a service UIDs and a service version to check for</param>
        /// <returns>A tuple of the identification and service contract XML for each of the found contracts</returns>
        (UtlServiceIdentification identification, XElement contractInterface)[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services);

        /// <summary>
        /// Gets multiple service contracts in one call by service name
        /// </summary>
        /// <param name="services">A tuple of a service name and a service version to check for</param>
        /// <returns>A tuple of the identification and service contract XML for each of the found contracts</returns>
        (UtlServiceIdentification identification, XElement contractInterface)[] GetCompatibleUtlServiceContracts((string serviceName, Version version)[] services);

        /// <summary>
        /// Lists the contracts available locally, for use with the lookups above.
        /// </summary>
        UtlServiceIdentification[] GetInstalledUtlServiceContracts();

        /// <summary>
        /// Returns the hardware variations for a model, platform and release package.
        /// </summary>
        HardwarePlatformVariations GetAvailableVariations(int internalInstrumentModel, int hardwarePlatform, Version releasePackageVersion);

        /// <summary>
        /// A null hiidVersion is allowed and is the default.
        /// </summary>
        Variation GetStyles(string audiologicalStyle, int hardwarePlatform, Version hiidVersion = null);

        DevelopmentModelDetails GetDevelopmentModelDetails(IReadOnlyDictionary<string, object> hiidProperties);

        DevelopmentModelDetails GetDevelopmentModelDetails(int internalInstrumentModel, Version releasePackageVersion);

        /// <summary>
        /// Null when no style uid is resolved.
        /// </summary>
        uint? GetStyleUid(IReadOnlyDictionary<string, object> hiidProperties);
    }
}
