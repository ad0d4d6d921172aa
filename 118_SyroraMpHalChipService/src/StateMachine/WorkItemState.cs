/*
 * States a work item can hold. None is the zero default, and the others cover readiness,
 * processing, waiting, completion, error and abort.
 */
namespace Syrora.MpHal.ChipService.StateMachine
{
    internal enum WorkItemState
    {
        None,
        Ready,
        Processing,
        AwaitOtherTask,
        Completed,
        Error,
        Aborted,
        WaitForBackgroundPersistReady,
        ReadyNotInterruptible
    }
}
