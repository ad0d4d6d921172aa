namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts
{
    public abstract partial class BinauralConflictHandler<T>
    {
        /// <summary>
        /// A handler takes the decisions of its own decision type that its rule accepts.
        /// </summary>
        public bool CanHandle(BinauralConflictDecision decision) => decision is T typedDecision && CanExecuteHandler(typedDecision);

        public BinauralConflictExecutionResult Execute(SessionData sessionData, BinauralConflictDecision decision) => ExecuteHandler(sessionData, (T)decision);
    }
}
