/*
 * Application states 0–4, parsed by IInstrumentStateParser from a status byte.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal enum InstrumentApplicationState
    {
        NotReady = 0,
        Ready = 1,
        SecurityCheckFails = 2,
        InstrumentInCharger = 3,
        Error = 4
    }
}
