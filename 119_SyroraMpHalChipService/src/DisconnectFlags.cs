using System;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Flags may be combined, e.g. Reset | PowerOffToShelfMode = 16 + 8 = 24; None (0) differs from
    /// Default (1).
    /// </summary>
    [Flags]
    public enum DisconnectFlags
    {
        None = 0,
        Default = 1,
        ExitLocked = 2,
        ExitHighSpeedProgramming = 4,
        PowerOffToShelfMode = 8,
        Reset = 16,
        SilentReset = 32,
        HardReset = 64
    }
}
