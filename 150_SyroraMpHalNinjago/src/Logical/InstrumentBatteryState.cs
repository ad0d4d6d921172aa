/*
 * Battery states returned by the parser; Unknown is the zero default.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal enum InstrumentBatteryState
    {
        Unknown = 0,
        NotOk = 1,
        Ok = 2
    }
}
