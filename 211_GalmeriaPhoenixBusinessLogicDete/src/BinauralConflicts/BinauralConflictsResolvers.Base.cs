/*
 * Generic base for binaural conflict handlers: it keeps the UI callback sink given at construction
 * so subclasses can raise notifications, and each subclass supplies a check choosing which
 * decisions of type T it accepts plus an execution step whose result records the conflict type.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts
{
    public abstract partial class BinauralConflictHandler<T> : IBinauralConflictHandler where T : BinauralConflictDecision
    {
        protected IUICallbacks UICallbacks { get; private set; }

        [ImportingConstructor]
        internal BinauralConflictHandler(IUICallbacks uiCallbacks)
        {
            this.UICallbacks = uiCallbacks;
        }

        protected abstract BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, T decision);

        protected abstract bool CanExecuteHandler(T decision);
    }

    public class BinauralConflictExecutionResult : ConflictExecutionResult
    {
        public BinauralConflictExecutionResult(BinauralSettingsType conflict)
        {
            Conflict = conflict;
        }

        public BinauralSettingsType Conflict { get; }
    }
}
