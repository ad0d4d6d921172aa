/*
 * Chooses a status-byte decoder from the boot state and firmware version. Unknown boot states, and
 * RAM or NVRAM boots with a firmware version below 2, get the decoder that reports nothing as
 * ready.
 */
using System;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal class InstrumentStateParserFactory : IInstrumentStateParserFactory
    {
        public IInstrumentStateParser Create(int firmwareVersion, InstrumentBootState bootState)
        {
            if (InstrumentBootState.Unknown == bootState)
            {
                return new UnknownInstrumentParser();
            }

            switch (bootState)
            {
                case InstrumentBootState.Rom:
                    return new InstrumentRomBootStateParser();
                case InstrumentBootState.Ram:
                case InstrumentBootState.Nvram:
                    // RAM and NVRAM share one decoder that keeps the boot state; for example
                    // firmware version 1 with Ram gets UnknownInstrumentParser.
                    return firmwareVersion >= 2 ? new InstrumentRamNvramBootStateParser(bootState) : (IInstrumentStateParser)new UnknownInstrumentParser();
                default:
                    throw new ArgumentOutOfRangeException(nameof(bootState));
            }
        }
    }
}
