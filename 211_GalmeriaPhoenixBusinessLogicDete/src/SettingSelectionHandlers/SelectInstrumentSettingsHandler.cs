/*
 * Resolves a detect-connect settings conflict in favor of the instrument's settings. It resets the
 * overwritten flag on each requested side's instrument connection state, then returns a new result
 * through the base class's undo/redo clearing for the session. The export registers it as one
 * shared settings-selection handler.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.DetectConnectManagement;
using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage;
// using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage.UndoRedoCommand;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers
{
    [Export(typeof(ISettingsSelectionHandler), IsSingleton = true)]
    class SelectInstrumentSettingsHandler : ConflictUndoRedoActionsBase, ISettingsSelectionHandler
    {
        [Galmeria.Phoenix.Composition.ImportingConstructor] 
        public SelectInstrumentSettingsHandler(IUndoRedoStorage undoRedoStorage, IUICallbacks uiCallbacks)
                : base(undoRedoStorage, uiCallbacks)
        {
            
        }

        #region ISettingsSelectionHandler Members

        public bool CanHandle(SettingSelection settingsSource)
        {
            // Only the Instrument choice is taken; every other SettingSelection value is left to
            // other handlers.
            return settingsSource == SettingSelection.Instrument;
        }

        public ConflictExecutionResult Execute(SessionData session, MediumConnectionSession mediumConnectionSession, ConflictDecision conflictDecisions, StrictSide[] sides)
        {
            // Set InstrumentSettingsOverwritten flags for the sides to false
            foreach (StrictSide side in sides)
            {
                // The flag is reset per side; an empty sides array skips this loop.
                mediumConnectionSession.ConnectionState.Value<InstrumentConnectionState>(side).InstrumentSettingsOverwritten = false;

            }

            // Undo/redo clearing still runs when no side was changed.
            return ClearUndoRedoActions(session.SessionId, new ConflictExecutionResult());
        }

        #endregion
    }
}
