/*
 * Disconnect options as bit flags, one bit each from 1 through 33554432, combined with OR; for
 * example Reset | Force is 4194320.
 */
using System;

namespace Syrora.MpHal.ChipService
{
    [Flags]
    public enum DisconnectFlags
    {
        /// <summary>
        /// None is 0, so HasFlag(None) is always true; check it with equality.
        /// </summary>
        None = 0,
        Default = 1,
        ExitLocked = 2,
        ExitHighSpeedProgramming = 4,
        PowerOffToShelfMode = 8,
        Reset = 16,
        SilentReset = 32,
        HardReset = 64,
        NoError = 128,
        ClientRequested = 256,
        DisconnectNow = 512,
        TransmitNow = 1024,
        ResetShortGuardTimeout = 2048,
        ResetLongGuardTimeout = 4096,
        AclPacketTimeout = 8192,
        RuntimeClose = 16384,
        UpdateComplete = 32768,
        ClearInstrument = 65536,
        CleanReinit = 131072,
        CleanRfInit = 262144,
        ExitControlledState = 524288,
        ExitHighSpeedMode = 1048576,
        AutoReconnect = 2097152,
        Force = 4194304,
        IncomingDisconnect = 8388608,
        AirTransport = 16777216,
        /// <summary>
        /// OcclusionControl is bit 25; the enum is int-based, so bits 26 to 30 remain below the
        /// sign bit.
        /// </summary>
        OcclusionControl = 33554432,
    }
}
