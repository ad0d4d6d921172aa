/*
 * Power and permission states that the central manager reports through GetStateAsync.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
public enum CentralManagerState
{
    Unknown,
    Resetting,
    Unsupported,
    Unauthorized,
    PoweredOff,
    PoweredOn
}
