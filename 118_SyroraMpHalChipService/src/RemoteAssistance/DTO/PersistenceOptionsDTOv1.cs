/*
 * Bit flags for persistence options that combine with OR. NoOptions is 0; for example,
 * PerformChecks | ApplyToCache = 1 + 8 = 9.
 */
using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    [Flags]
    public enum PersistenceOptionsDTOv1
    {
        PerformChecks = 0x0001,
        OptimizeWithCache = 0x0004,
        ApplyToCache = 0x0008,
        IfRequired = 16,
        Cache = 32,
        Force = 64,
        NoOptions = 0,
    }
}
