/*
 * Collapses the left and right hearing-aid states into one RecoveryCombinedState. The checks run
 * in order, so InProgress takes priority over Fail, and Fail takes priority over Success.
 */
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Recovery.Models
{
    public static class RecoveryStatesExtension
    {
        public static RecoveryCombinedState ToRecoveryCombinedResult(this GeneralRecoveryState state)
        {
            // Because && binds tighter than ||, both sides being None counts as in progress. One
            // None side alone does not.
            if (state.LeftHiRecoveryState == HiRecoveryState.InProgress ||
                state.RightHiRecoveryState == HiRecoveryState.InProgress ||
                state.LeftHiRecoveryState == HiRecoveryState.None && state.RightHiRecoveryState == HiRecoveryState.None)
                return RecoveryCombinedState.InProgress;
            // Left Fail with right InProgress already returned InProgress above.
            if (state.LeftHiRecoveryState == HiRecoveryState.Fail ||
                state.RightHiRecoveryState == HiRecoveryState.Fail)
                return RecoveryCombinedState.Fail;
            // Left Success with right None ends here as Success.
            return RecoveryCombinedState.Success;
        }
    }
}
