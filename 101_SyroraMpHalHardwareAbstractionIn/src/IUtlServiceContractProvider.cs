/*
 * Finds compatible service contracts, either one at a time or for an array of (serviceId, version)
 * tuples, which yields an array of contracts.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IUtlServiceContractProvider
    {
        UtlServiceContract[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services);
        UtlServiceContract GetCompatibleUtlServiceContract(uint serviceId, Version version);
    }
}
