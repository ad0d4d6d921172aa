/*
 * Folds the outcomes of both sides into one overall result, and tells whether a result means a
 * failure during apply.
 */
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;

namespace Syrora.OneApp.Module.WFU.Core.Navigation.Context;

public static class UpdateResultExtensions
{
    public static bool FailedDuringApply(this UpdateResult? result) =>
        result is UpdateResult.LeftFailedDuringApply or UpdateResult.RightFailedDuringApply or UpdateResult.AllFailedDuringApply;

    public static UpdateResult ToUpdateResult(this UpdateResults result, bool isBinaural)
    {
        // Arms are tried in order, so FailedNotMuted on either side wins first, and a null side
        // has no result. For example, (FailedMuted, null) gives LeftFailedDuringApply only when
        // binaural and otherwise falls through to AllFailedDuringApply.
        return (result.Left?.Step, result.Right?.Step) switch
        {
            (HiUpdateStep.FailedNotMuted, _) or (_, HiUpdateStep.FailedNotMuted) => UpdateResult.FailedBeforeApply,
            (HiUpdateStep.Succeed, HiUpdateStep.Succeed or null) or (null, HiUpdateStep.Succeed) => UpdateResult.Success,
            (HiUpdateStep.Succeed, HiUpdateStep.FailedMuted) => UpdateResult.RightFailedDuringApply,
            (HiUpdateStep.FailedMuted, HiUpdateStep.Succeed) => UpdateResult.LeftFailedDuringApply,
            (HiUpdateStep.FailedMuted, null) when isBinaural => UpdateResult.LeftFailedDuringApply,
            (null, HiUpdateStep.FailedMuted) when isBinaural => UpdateResult.RightFailedDuringApply,
            _ => UpdateResult.AllFailedDuringApply
        };
    }
}
