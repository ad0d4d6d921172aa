/*
 * Base for conflict handlers that wipe a fitting session's undo and redo history and then notify
 * the UI with the new action lists.
 */
using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers
{
    internal abstract class ConflictUndoRedoActionsBase
    {
        private readonly IUICallbacks uiCallbacks;

        private readonly IUndoRedoStorage undoRedoStorage;

        protected ConflictUndoRedoActionsBase(IUndoRedoStorage undoRedoStorage, IUICallbacks uiCallbacks)
        {
            this.uiCallbacks = uiCallbacks;
            this.undoRedoStorage = undoRedoStorage;
        }

        protected ConflictExecutionResult ClearUndoRedoActions(string fittingSessionId, ConflictExecutionResult? conflictExecution)
        {
            undoRedoStorage.ClearActions(fittingSessionId);

            // When no result is passed in, a new one is created, so the caller always gets a
            // result back.
            ConflictExecutionResult conflictExecutionWithClearUndoActions = conflictExecution ?? new ConflictExecutionResult();

            // Queued on the result rather than raised here, so the action names are read when the
            // post event runs.
            conflictExecutionWithClearUndoActions.AddPostEvent(() =>
                uiCallbacks.RaiseUndoRedoActionsChanged(fittingSessionId,
                    undoRedoStorage.GetUndoActionNames(fittingSessionId),
                    undoRedoStorage.GetRedoActionNames(fittingSessionId)));

            return conflictExecutionWithClearUndoActions;
        }
    }
}
