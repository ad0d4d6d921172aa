/*
 * Treats two contracts as equal when service id and version match, ignoring name and document. The
 * hash uses the same two fields, so it stays consistent with Equals. Two null contracts compare
 * equal.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure.UtlContractsOverride;

public sealed class UtlContractEqualityComparer : IEqualityComparer<UtlServiceContract>
{
    public bool Equals(UtlServiceContract first, UtlServiceContract second)
    {
        return first?.Identification.ServiceId == second?.Identification.ServiceId
            && first?.Identification.Version == second?.Identification.Version;
    }

    public int GetHashCode([DisallowNull] UtlServiceContract obj)
    {
        return HashCode.Combine(obj.Identification.ServiceId, obj.Identification.Version);
    }
}
