/*
 * Commands that drive a work item's state transitions, from BeginExecute through EndBundled.
 */
namespace Syrora.MpHal.ChipService.StateMachine
{
    internal enum WorkItemCommand
    {
        BeginExecute,
        Merging,
        EndExecute,
        Fails,
        ReadyForBackgroundPersist,
        ForceBackgroundPersist,
        Resume,
        Suspend,
        EndBundled,
    }
}
