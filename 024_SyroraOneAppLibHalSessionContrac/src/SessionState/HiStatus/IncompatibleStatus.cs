/*
 * Connected status listing names of missing services; a null list becomes empty.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public sealed class IncompatibleStatus(IEnumerable<string>? missingServicesNames = null) : ConnectedStatus
{
    public IEnumerable<string> MissingServicesNames { get; } = missingServicesNames ?? [];
}
