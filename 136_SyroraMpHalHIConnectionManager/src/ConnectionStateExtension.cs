/*
 * Translates each of the six chip-service connection states into the member of the same name. An
 * undefined value, such as an integer cast to the enum, throws ArgumentOutOfRangeException instead
 * of passing through.
 */
using System;

namespace Syrora.MpHal.HIConnectionManager;

public static class ConnectionStateExtension
{
    public static ConnectionState Convert(this ChipService.ConnectionState connectionState)
    {
        return connectionState switch
        {
            ChipService.ConnectionState.Connected => ConnectionState.Connected,
            ChipService.ConnectionState.Connecting => ConnectionState.Connecting,
            ChipService.ConnectionState.Ready => ConnectionState.Ready,
            ChipService.ConnectionState.Disconnecting => ConnectionState.Disconnecting,
            ChipService.ConnectionState.Disconnected => ConnectionState.Disconnected,
            ChipService.ConnectionState.Failed => ConnectionState.Failed,
            _ => throw new ArgumentOutOfRangeException(nameof(connectionState))
        };
    }
}
