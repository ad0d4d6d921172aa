/*
 * Declares a setting-selection handler. CanHandle lets a caller find the handler for a source, and
 * Execute applies the conflict decision to the given sides.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers;

internal interface ISettingsSelectionHandler
{
    bool CanHandle(SettingSelection settingsSource);
    ConflictExecutionResult Execute(SessionData session, MediumConnectionSession mediumConnectionSession,
        ConflictDecision conflictDecisions, StrictSide[] sides);
}
