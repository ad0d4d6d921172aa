/*
 * Connection events, backed by long, with Disconnected as 0 and Connected as 1.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
public enum ConnectionEventType : long
{
    Disconnected = 0,
    Connected = 1
}
