/*
 * Bit flags for disconnect options. None is 0 and each other flag takes one bit from 1 to 8192, so
 * flags combine with OR; for example, Reset | NoError = 16 + 128 = 144.
 */
using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    [Flags]
    public enum DisconnectFlagsDTOv1
    {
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
    }
}
