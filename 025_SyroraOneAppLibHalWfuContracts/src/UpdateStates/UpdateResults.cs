/*
 * Outcome of an update run with one optional UpdateState per side.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;

public sealed class UpdateResults
{
    public UpdateResults(UpdateState? left, UpdateState? right)
    {
        Left = left;
        Right = right;
    }

    /// <summary>
    /// Null when the constructor received no state for this side.
    /// </summary>
    public UpdateState? Left { get; }

    public UpdateState? Right { get; }
}
