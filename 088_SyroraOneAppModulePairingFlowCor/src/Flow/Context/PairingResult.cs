/*
 * Outcomes of a pairing attempt; None is zero, so unset fields hold it.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

public enum PairingResult
{
    None,
    OnlyLeftSuccess,
    OnlyRightSuccess,
    LeftSuccess,
    RightSuccess,
    UnfinishedUpdate,
    Success,
    Failed,
}
