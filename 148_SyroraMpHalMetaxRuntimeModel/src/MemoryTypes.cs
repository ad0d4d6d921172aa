/*
 * Flag set of memory kinds, in which RamOnly (3) and NvRamOnly (5) combine NoCounterparts with Ram
 * or NvRam.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    [Flags]
    public enum MemoryTypes
    {
        None = 0,
        NoCounterparts = 1,
        Ram = 2,
        RamOnly = 3,
        NvRam = 4,
        NvRamOnly = 5,
        RAM = Ram,
        Default = 8,
        RamSpi = 16,
        Nvram = 32,
    }
}
