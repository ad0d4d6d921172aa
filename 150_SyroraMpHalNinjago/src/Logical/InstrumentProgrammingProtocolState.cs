/*
 * Programming protocol readiness states parsed from the firmware byte; Unknown is the zero
 * default.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal enum InstrumentProgrammingProtocolState
    {
        Unknown = 0,
        NotReady = 1,
        Ready =2
    }
}
