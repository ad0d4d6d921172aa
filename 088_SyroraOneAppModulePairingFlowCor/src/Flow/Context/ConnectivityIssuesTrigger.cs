/*
 * Ways connectivity troubleshooting can be triggered; None is zero, the enum default.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

public enum ConnectivityIssuesTrigger
{
    None,
    FromButton,
    Directly,
    Immediate
}
