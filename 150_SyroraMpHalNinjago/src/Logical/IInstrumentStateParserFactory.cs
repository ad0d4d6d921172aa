/*
 * Creates a state parser selected by firmware version and boot state.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal interface IInstrumentStateParserFactory
    {
        IInstrumentStateParser Create(int firmwareVersion, InstrumentBootState bootState);
    }
}
