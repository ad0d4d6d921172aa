/*
 * Names seven RAM locations, numbered 0 to 6, with Undefined as 0.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public enum RamLocation
    {
        Undefined = 0,
        Ram = 1,
        NvRam = 2,
        Buffered = 3,
        DspRam = 4,
        NvramRam = 5,
        InVap = 6,
    }
}
