/*
 * Reports Nearlink support and fetches per-side companion connection statuses as tuples.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Nearlink;

public interface INearlinkStatusProvider
{
    bool IsNearlinkSupported { get; }
    Task<(Side side, bool isConnected)[]> GetCompanionStatuses();
}
