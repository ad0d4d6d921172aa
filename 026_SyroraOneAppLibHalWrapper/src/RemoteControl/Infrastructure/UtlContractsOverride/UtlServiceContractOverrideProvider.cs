/*
 * Resolves UTL service contracts by checking the contracts added here first and falling back to
 * the wrapped provider only when none matches the service id and version.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure.UtlContractsOverride;

internal sealed class UtlServiceContractOverrideProvider : IUtlServiceContractProvider
{
    private readonly IUtlServiceContractProvider _utlServiceContractProvider;
    /// <summary>
    /// Lazy, so the added contracts are enumerated only on the first lookup.
    /// </summary>
    private readonly Lazy<IEnumerable<UtlServiceContract>> _addedContracts;

    public UtlServiceContract? GetCompatibleUtlServiceContract(uint serviceId, Version version)
    {
        // SingleOrDefault throws if two added contracts share both id and version.
        var contract = _addedContracts.Value.SingleOrDefault(c =>
            c.Identification.ServiceId == serviceId && c.Identification.Version == version);

        return contract ?? _utlServiceContractProvider.GetCompatibleUtlServiceContract(serviceId, version);
    }

    public UtlServiceContract[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services)
    {
        // Keeps input order. An entry is null where neither source has a match.
        return services.Select(s => GetCompatibleUtlServiceContract(s.serviceId, s.version)).ToArray();
    }
}
