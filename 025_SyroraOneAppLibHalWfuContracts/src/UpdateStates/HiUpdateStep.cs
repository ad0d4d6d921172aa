/*
 * Update step values reported in UpdateState, including two failure values and Succeed.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;

public enum HiUpdateStep
{
    Uninitialized,
    Initializing,
    BeginningUpdateSession,
    BackingUpFittingData,
    ApplyingUpdatePackage,
    RestoringFittingData,
    EndingUpdateSession,
    FailedNotMuted,
    FailedMuted,
    Succeed
}
