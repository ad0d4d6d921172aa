/*
 * Connection states that an Auracast link can be in on one side.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public enum AuracastState
{
    Disconnected = 0,
    Scanning = 1,
    Connecting = 2,
    Reconnecting = 3,
    Connected = 4,
    Paused = 5,
    ConnectedOnOtherSide = 6
}
