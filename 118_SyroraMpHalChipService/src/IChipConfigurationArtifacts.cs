using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Version = System.Version;

// ReSharper disable CommentTypo
// ReSharper disable IdentifierTypo

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Maps what an instrument reports during discovery to memory maps, command maps and settings. The
/// GetOrAdd names mean results are cached and reused on repeat calls with the same input.
/// </summary>
public interface IChipConfigurationArtifacts
{
    /// <summary>
    /// Maps an HiidInterface version, as reported by the HI to a corresponding HiIDDataFormatversion and returns an
    /// <see cref="HiidInterfaceInfo"/> with this information.
    /// In case that the argument is null or no mapping is found, an <see cref="ArgumentException"/> is raised.
    /// </summary>
    /// <param name="version">The version of the HiidInterface supported by the HI.</param>
    /// <returns>An <see cref="HiidInterfaceInfo"/> with the corresponding HiIDDataFormatVersion.</returns>
    /// <exception cref="ArgumentException">When the argument is null or no mapping for it is found.</exception>
    HiidInterfaceInfo GetOrAddCompatibleHiidInterface(Version version);

    /// <summary>
    /// Convenience method for <see cref="GetOrAddCompatibleHiidInterface"/>.
    /// </summary>
    /// <param name="hiidProperties">A dictionary of key/value properties received from the HI when performing an
    /// HI discovery.</param>
    /// <returns> A CompatibilityInformation containing the version.
    /// </returns>
    CompatibilityInformation GetOrAddCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties);

    /// <summary>
    /// Gets artifacts defining the memory map associated with a (requested) HiidInterface version and an esPlatform target,
    /// i.e. a particular HI type.
    /// </summary>
    /// <param name="hiidInterfaceVersion">A specific version of a HiidInterface interface.</param>
    /// <param name="esPlatformTargetUid">An engineering sample id defining a particular HI type.</param>
    /// <returns>An <see cref="IMemoryMapManager"/> containing the artifacts for the memory map, if available.</returns>
    IMemoryMapManager GetOrAddHiidMemoryMapManager(Version hiidInterfaceVersion, int esPlatformTargetUid);

    /// <summary>
    /// Gets artifacts defining the HI's memory map based on information provided by the HI when performing an
    /// HI discovery.
    /// </summary>
    /// <param name="hiidProperties">A dictionary of key/value properties received from the HI when performing an
    /// HI discovery.</param>
    /// <returns>A <see cref="IMemoryMapManager"/> containing the artifacts for the memory map, if available.</returns>
    IMemoryMapManager GetOrAddRuntimeMemoryMapManager(IReadOnlyDictionary<string, object> hiidProperties);

    /// <summary>
    /// Gets the HiCommandMap based on information
    /// provided by the HI when performing an HI discovery.
    /// </summary>
    /// <param name="hiidProperties">A dictionary of key/value properties received from the HI when performing an
    /// HI discovery.</param>
    /// <returns>A <see cref="IHICommandEventFactory"/> containing the HiCommand map, if available.</returns>
    IHICommandEventFactory GetOrAddRuntimeCommandMapFactory(IReadOnlyDictionary<string, object> hiidProperties);

    /// <summary>
    /// Gets the complete set of UTL command maps for the services active on HI.
    /// </summary>
    /// <param name="services">A list of all active services and their specific version</param>
    /// <returns>A dictionary of <see cref="IHICommandEventFactory"/> SERVICE_NAME/COMMAND_FACTORY pairs</returns>
    IDictionary<string,IHICommandEventFactory> GetOrAddUtlServiceContractsFactories((uint, Version)[] services);

    /// <summary>
    /// Gets a default set of Production Settings based on a defined HI type and HiidData product version.
    /// </summary>
    /// <param name="hiidProperties">A dictionary of key/value properties received from the HI when performing an
    /// HI discovery.</param>
    /// <returns></returns>
    ProductionSettings GetOrAddDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties);
        
    /// <summary>
    /// Determines whether the device within is supported by release packages.
    /// </summary>
    /// <param name="hiidProperties"></param>
    /// <returns></returns>
    bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties);
}
