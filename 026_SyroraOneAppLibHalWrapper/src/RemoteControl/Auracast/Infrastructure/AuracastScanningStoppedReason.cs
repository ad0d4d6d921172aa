/*
 * default(AuracastScanningStoppedReason) is Broadcast_Source_List_Full, not Timeout.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

public enum AuracastScanningStoppedReason
{
    Broadcast_Source_List_Full = 0,
    Timeout = 1
}
