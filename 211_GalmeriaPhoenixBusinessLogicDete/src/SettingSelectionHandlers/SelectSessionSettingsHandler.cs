/*
 * Handles the choice to keep the session's settings, or no choice at all, after connecting. It
 * refreshes the instrument selection, copies configuration from the pre-update snapshot where
 * needed, sets each side's overwrite flag and clears the session's undo/redo actions.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers
{
    [Export(typeof(ISettingsSelectionHandler), IsSingleton = true)]
    internal class SelectSessionSettingsHandler : SelectSessionSettingsBase
    {
        private readonly IIncompatibleProgramsHandler incompatibleProgramsHandler;

        [ImportingConstructor]
        public SelectSessionSettingsHandler(
            ISelectionEngine selectionEngine,
            IInstrumentSelectionEngine instrumentSelectionEngine,
            IUICallbacks uiCallbacks,
            IUndoRedoStorage iUndoRedoStorage,
            IQueryHipcModel hipcModel,
            IIncompatibleProgramsHandler incompatibleProgramsHandler,
            IConnectSessionSupport connectSessionSupport)
            : base(instrumentSelectionEngine, selectionEngine, uiCallbacks, iUndoRedoStorage, hipcModel, connectSessionSupport)
        {
            this.incompatibleProgramsHandler = incompatibleProgramsHandler;
        }

        public override bool CanHandle(SettingSelection settingsSource)
        {
            // SettingSelection.None is also handled here, so a connect with no explicit choice
            // follows the same path.
            return settingsSource == SettingSelection.SelectSessionSettings || settingsSource == SettingSelection.None;
        }

        public override ConflictExecutionResult Execute(SessionData session, MediumConnectionSession mediumConnectionSession, ConflictDecision conflictDecisions, StrictSide[] sides)
        {
            // Update instrument selection
            var executionResult = this.UpdateSelection(session, mediumConnectionSession);

            // Copy instrument configuration
            var connectionState = mediumConnectionSession.ConnectionState;
            foreach (var side in sides)
            {
                // Configuration is copied back for a side with a ReleasePackageMismatch conflict
                // or after an upgrade; the upgrade check runs only when the first test fails, and
                // it throws if no connect session exists.
                if (connectionState.Value(side).ConnectConflicts?.Contains(ConnectConflictType.ReleasePackageMismatch) == true || this.IsConnectAfterUpgradeScenario(session))
                {
                    this.SelectionEngine.CopyInstrumentConfiguration(executionResult.SessionDataBeforeUpdatingSelection, session, side, false);
                }
                
                // True only when this side's decision source is SelectSessionSettings, so a None
                // decision leaves it false.
                mediumConnectionSession.ConnectionState.Value(side).InstrumentSettingsOverwritten = conflictDecisions.SideDecisions.Value(side).Source == SettingSelection.SelectSessionSettings;
                this.incompatibleProgramsHandler.SetSelectSessionSettings(session, side, true);
            }

            // The base class clears the undo/redo actions and builds the returned result from
            // executionResult.
            return this.ClearUndoRedoActions(session.SessionId, executionResult);
        }
    }
}
