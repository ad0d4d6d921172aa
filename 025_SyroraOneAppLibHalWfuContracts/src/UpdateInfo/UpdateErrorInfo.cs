/*
 * Error event record adding an optional message, details and a three-state recoverable flag to the
 * shared update fields.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;

public sealed record UpdateErrorInfo(string MediumSessionId, string Port, string UpdateToken, string UpdateStateName, DateTime UpdateStateEntryTime, string? ErrorMessage, string? ErrorDetails, bool? Recoverable) :
    UpdateInfo(MediumSessionId, Port, UpdateToken, UpdateStateName, UpdateStateEntryTime);
