using System;

namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// Maps a chip controller state onto the connection state reported to callers: the exclusive,
/// device-update and DFI states all hold an open connection.
/// </summary>
internal static class ChipControllerStateExtensions
{
    public static ConnectionState ToConnectionState(this ChipControllerState state) => state switch
    {
        ChipControllerState.Uninitialized => ConnectionState.Uninitialized,
        ChipControllerState.Interactive => ConnectionState.Interactive,
        ChipControllerState.Exclusive => ConnectionState.Connected,
        ChipControllerState.DeviceUpdate => ConnectionState.Connected,
        ChipControllerState.Dfi => ConnectionState.Connected,
        ChipControllerState.Faulted => ConnectionState.Error,
        _ => throw new ArgumentOutOfRangeException(nameof(state), state, null),
    };
}
