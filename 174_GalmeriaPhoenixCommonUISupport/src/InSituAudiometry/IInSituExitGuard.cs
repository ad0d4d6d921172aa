using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;

namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  /// <summary>
  /// Represents a per-side guard that enforces the standard ISA exit flow:
  ///   1) Show the "are you sure" warning (if the side's storing strategy and data state require it),
  ///   2) Block until the user makes a choice,
  ///   3) When the user confirms and any required storing operation succeeds, stop the guarded
  ///      side from ISA mode; other sides continue (multi-side ISA exit is a separate concern).
  ///
  /// Re-entrancy (solving the "exit in stat" flow):
  ///   Post-condition, on the guarded side: ISA mode definitively exited (ALL pending
  ///   StopInSituModeRequest jobs for that side completed, or ExitIsaMode deemed not needed).
  ///   Once that is established, calling TryExitInSituMode again with the same side returns
  ///   true WITHOUT showing the warning and WITHOUT opening a new storing dialog, because no
  ///   ISA-exit-driven action still depends on us. Other pending ISA exit work may still be in
  ///   flight on other sides of the same instrument — that is expected and does not invalidate
  ///   the post-condition for this side.
  ///
  ///   The "StatusChanged event observed" event is intentionally NOT part of the post-condition;
  ///   it can be missed (early return paths, listener already disposed, etc.). See
  ///   BusinessLogic.InSituAudiometryManager.PendingIsaExitTracker for the underlying tracking.
  ///
  /// Storing strategy semantics:
  ///   - If the side has no data to store, the warning is skipped and TryExitInSituMode
  ///     reports success immediately.
  ///   - If the side's storing strategy is Manual, the guard shows the warning but does NOT
  ///     store, does NOT send a session update, and (obviously) does NOT touch the client's
  ///     persisted Preferred audiogram. The in-memory decision ("do I want the result of the
  ///     guarded exit?") remains the caller's responsibility - the guard only owns the
  ///     "User action" yes/no prompt.
  ///   - If the side's storing strategy is Automatic, the warning is skipped and the guarded
  ///     side's data is stored unconditionally; the called API does the wait for the exit-driven
  ///     session update and is the authority on whether it actually gated the call.
  /// </summary>
  public interface IInSituExitGuard
  {
    /// <summary>
    /// Attempts the guarded ISA exit on the specified side.
    /// </summary>
    /// <param name="fittingSessionId">Fitting session id to exit ISA mode on.</param>
    /// <param name="side">The side being exited. Must be left or right; Unspecified is rejected.</param>
    /// <param name="reason">The reason for the exit (logging / usage logging only).</param>
    /// <returns>
    /// True iff the guarded side's ISA mode is now definitively exited AND (for Manual storing)
    /// the user actually approved the store. False when the user cancelled, or when the guard
    /// observed a non-success outcome (StoreUserCancel from a partially-onboarded floating
    /// client, StoreInternalFailure, NeedToSetAudiogram).
    /// </returns>
    public bool TryExitInSituMode(string fittingSessionId, StrictSide side, ExitInSituModeReason reason);
  }
}
