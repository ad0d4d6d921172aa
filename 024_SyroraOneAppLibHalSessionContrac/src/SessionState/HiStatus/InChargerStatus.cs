/*
 * Takes its compatible services from the previous activated status and adds whether charging has
 * finished.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public sealed class InChargerStatus(ActivatedStatus previousStatus, bool chargingDone) : ActivatedStatus(previousStatus.CompatibleServices)
{
    public bool ChargingDone { get; } = chargingDone;
}
