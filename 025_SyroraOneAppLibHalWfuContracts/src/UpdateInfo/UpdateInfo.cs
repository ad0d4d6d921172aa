/*
 * Abstract base record holding the fields every update event record shares.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;

public abstract record UpdateInfo(string MediumSessionId, string Port, string UpdateToken, string UpdateStateName, DateTime UpdateStateEntryTime);
