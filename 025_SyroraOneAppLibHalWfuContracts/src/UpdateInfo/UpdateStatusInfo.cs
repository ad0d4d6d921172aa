/*
 * Status event record adding an UpdateStatus value to the shared update fields.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;

public sealed record UpdateStatusInfo(string MediumSessionId, string Port, string UpdateToken, string UpdateStateName, DateTime UpdateStateEntryTime, UpdateStatus Status) :
    UpdateInfo(MediumSessionId, Port, UpdateToken, UpdateStateName, UpdateStateEntryTime);
