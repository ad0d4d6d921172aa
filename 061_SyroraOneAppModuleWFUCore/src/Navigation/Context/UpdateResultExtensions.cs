using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;

namespace Syrora.OneApp.Module.WFU.Core.Navigation.Context;

public static class UpdateResultExtensions
{
    public static bool FailedDuringApply(this UpdateResult? result) =>
        result is UpdateResult.LeftFailedDuringApply or UpdateResult.RightFailedDuringApply or UpdateResult.AllFailedDuringApply;

    /// <summary>
    /// A Failed step on either side wins first and is treated as failing before apply, even if the
    /// other side completed or rolled back.
    /// </summary>
    public static UpdateResult ToUpdateResult(this UpdateResults result, bool isBinaural)
    {
        return (result.Left?.Step, result.Right?.Step) switch
        {
            (HiUpdateStep.Failed, _) or (_, HiUpdateStep.Failed) => UpdateResult.FailedBeforeApply,
            (HiUpdateStep.Completed, HiUpdateStep.Completed or null) or (null, HiUpdateStep.Completed) => UpdateResult.Success,
            (HiUpdateStep.Completed, HiUpdateStep.Rollback) => UpdateResult.RightFailedDuringApply,
            (HiUpdateStep.Rollback, HiUpdateStep.Completed) => UpdateResult.LeftFailedDuringApply,
            (HiUpdateStep.Rollback, null) when isBinaural => UpdateResult.LeftFailedDuringApply,
            (null, HiUpdateStep.Rollback) when isBinaural => UpdateResult.RightFailedDuringApply,
            _ => UpdateResult.AllFailedDuringApply
        };
    }
}
