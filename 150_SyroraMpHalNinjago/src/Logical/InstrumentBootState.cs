/*
 * Boot sources; Nvram skips 2, and Unknown and None lie far beyond the rest.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal enum InstrumentBootState
    {
        Rom = 0,
        Ram = 1,
        Nvram = 3,
        Unknown = 1000,
        None = 9000
    }
}
