/*
 * Declares a two-step handler: a caller asks whether it can take a decision, then executes it.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts;

internal interface IBinauralConflictHandler
{
    bool CanHandle(BinauralConflictDecision decision);
    BinauralConflictExecutionResult Execute(SessionData sessionData, BinauralConflictDecision decision);
}
