/*
 * Applies a prepared transfer-settings session to the connected session: the prepared data
 * overwrites the session while its id is kept, and every side is marked as having its instrument
 * settings overwritten.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.Composition;

// using Galmeria.Phoenix.BusinessLogic.MetaData;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage;


namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers
{
    [Export(typeof(ISettingsSelectionHandler), IsSingleton = true)]
	internal class TransferSettingHandler : ISettingsSelectionHandler
    {
        public bool CanHandle(SettingSelection settingsSource)
		{
			// Only the PresetSessionSettings choice reaches this handler.
			return settingsSource == SettingSelection.PresetSessionSettings;
		}

		public ConflictExecutionResult Execute(SessionData session, MediumConnectionSession mediumConnectionSession, ConflictDecision conflictDecisions, StrictSide[] sides)
		{
			// The decision must carry a result, and that result must be a SessionData; anything
			// else throws ArgumentException.
			if (conflictDecisions.TransferSettingsDecisionResult == null)
			{
				throw new ArgumentNullException("Transfer Settings result returned null. Invoking session: " + session.SessionId);
			}

			if (conflictDecisions.TransferSettingsDecisionResult is SessionData transferSettings)
			{
				// copy back the preset session data to the original selected session
				// --> but retain the session id of the original selected session
				var sessionId = session.SessionId;
				transferSettings.CopyTo(session);
				// The saved id is put back after CopyTo so the session keeps its original
				// identity.
				session.SessionId = sessionId;

				// mark to delete current settings at exit
				mediumConnectionSession.ConnectionState.AsEnumerable().ForEach(a => a.InstrumentSettingsOverwritten = true);
            }
            else
            {
				throw new ArgumentException("Cannot open Transfer Settings session prepared for: " + session.SessionId);
            }

			// No UI events are attached, and undo/redo actions are left as they are.
			return new ConflictExecutionResult();
		}
	}
}
