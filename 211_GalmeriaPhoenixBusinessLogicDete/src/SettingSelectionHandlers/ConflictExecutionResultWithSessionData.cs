/*
 * Conflict execution result that also carries optional session data from before the selection was
 * updated.
 */
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers
{
    internal class ConflictExecutionResultWithSessionData : ConflictExecutionResult
    {
        internal SessionData? SessionDataBeforeUpdatingSelection;
    }
}
