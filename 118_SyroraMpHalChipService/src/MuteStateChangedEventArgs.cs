/*
 * Reports a port's mute state change, fixed when the event is raised.
 */
using System;

namespace Syrora.MpHal.ChipService;

public class MuteStateChangedEventArgs : EventArgs
{
    internal MuteStateChangedEventArgs(string port, bool isInstrumentMuted)
    {
        Port = port;
        IsInstrumentMuted = isInstrumentMuted;
    }

    public string Port { get; }
    public bool IsInstrumentMuted { get; }
}
