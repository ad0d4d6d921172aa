/*
 * Registers one shared binaural conflict handler that takes only the use-in-situ conflict and
 * resolves it by reporting the conflict back, without touching the session; the base class decides
 * when CanExecuteHandler and ExecuteHandler are called.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using BinauralConflictExecutionResult = Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.BinauralConflictExecutionResult;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Features.ConflictHandling.BinauralConflicts
{
    [Export(typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.IBinauralConflictHandler), IsSingleton = true)]
    public class BinauralUseInSituConflictHandler : Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.BinauralConflictHandler<BinauralConflictDecision>
    {
        [ImportingConstructor]
        public BinauralUseInSituConflictHandler(IUICallbacks uiCallbacks) : base(uiCallbacks)
        {
        }

        /// <summary>
        /// Any other conflict type returns false, so it is left to another registered handler.
        /// </summary>
        protected override bool CanExecuteHandler(BinauralConflictDecision decision)
        {
            return decision.Conflict == BinauralSettingsType.BinauralUseInSituConflict;
        }

        /// <summary>
        /// Session data is ignored; the result only echoes decision.Conflict.
        /// </summary>
        protected override BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, BinauralConflictDecision decision)
        {
            return new BinauralConflictExecutionResult(decision.Conflict);
        }
    }
}
