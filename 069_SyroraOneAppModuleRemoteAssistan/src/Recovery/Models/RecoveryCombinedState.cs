/*
 * Outcome of a recovery: still in progress, succeeded or failed.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.UI.Recovery.Models;

public enum RecoveryCombinedState
{
    InProgress = 0,
    Success = 1,
    Fail = 2
}
