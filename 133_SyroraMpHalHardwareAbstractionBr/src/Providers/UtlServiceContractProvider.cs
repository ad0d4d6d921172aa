/*
 * Looks up UTL service contracts compatible with requested pairs of service id and version. The
 * model's result tuples are turned into interface-side UtlServiceContract objects.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;
using System.Linq;
using UtlServiceIdentification = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.UtlServiceIdentification;

namespace Syrora.MpHal.HardwareAbstractionBridge.Providers;

internal class UtlServiceContractProvider(IQueryHardwareAbstractionModel hardwareAbstractionModelService) : IUtlServiceContractProvider
{
    private readonly IQueryHardwareAbstractionModel hardwareAbstractionModelService = hardwareAbstractionModelService ?? throw new ArgumentNullException(nameof(hardwareAbstractionModelService));

    /// <summary>
    /// Wraps the one request in a one-element array. SingleOrDefault yields null when nothing
    /// usable comes back and throws InvalidOperationException if more than one contract does.
    /// </summary>
    public UtlServiceContract GetCompatibleUtlServiceContract(uint serviceId, Version version)
        => GetCompatibleUtlServiceContracts([(serviceId, version)]).SingleOrDefault();

    public UtlServiceContract[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services)
        => [.. hardwareAbstractionModelService.GetCompatibleUtlServiceContracts(services)
            .Where(r => r.identification.ServiceId.HasValue)
            .Select(r => new UtlServiceContract
            {
                Identification = new UtlServiceIdentification
                {
                    ServiceId = r.identification.ServiceId.Value,
                    ServiceName = r.identification.ServiceName,
                    Version = r.identification.Version
                },
                Document = r.contractInterface != null ? new System.Xml.Linq.XElement(r.contractInterface): null
            })];
}
