/*
 * Progress event record adding an integer progress value to the shared update fields.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;

public sealed record UpdateProgressInfo(string MediumSessionId, string Port, string UpdateToken, string UpdateStateName, DateTime UpdateStateEntryTime, int Progress) :
    UpdateInfo(MediumSessionId, Port, UpdateToken, UpdateStateName, UpdateStateEntryTime);
