/*
 * Decodes the firmware status byte of an instrument booted from ROM. Only bits 4 and 5 are read,
 * and the programming protocol state is derived from the decoded firmware state rather than from a
 * bit of its own. The battery state is never known in this decoding.
 */
using System;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal class InstrumentRomBootStateParser : InstrumentStateParserBase
    {
        public override InstrumentBatteryState GetBatteryState(byte firmwareState)
        {
            // No battery bit is read here, so every byte yields Unknown.
            return InstrumentBatteryState.Unknown;
        }

        public override InstrumentFirmwareState GetFirmwareState(byte firmwareState)
        {
            // Bits 4 and 5 are shifted down to a value from 0 to 3; for example 0x25 masks to 0x20
            // and gives 2, RamBoot.
            int main = (firmwareState & 0x30) >> 4;

            switch (main)
            {
                case 0:
                    return InstrumentFirmwareState.NotReady;
                case 1:
                    return InstrumentFirmwareState.NvramError;
                case 2:
                    return InstrumentFirmwareState.RamBoot;
                case 3:
                    return InstrumentFirmwareState.ProgrammingMode;
                default:
                    throw new InvalidOperationException("Unknown instrument state: " + main);
            }
        }

        public override InstrumentProgrammingProtocolState GetProgrammingProtocolState(byte firmwareState)
        {
            // The protocol counts as Ready in RAM boot and programming mode, and as Unknown while
            // not ready or after an NVRAM error.
            InstrumentFirmwareState firmware = GetFirmwareState(firmwareState);
            switch (firmware)
            {
                case InstrumentFirmwareState.NvramError:
                case InstrumentFirmwareState.NotReady:
                    // As we have no more information to go on we assume that the DFU state is unknown
                    return InstrumentProgrammingProtocolState.Unknown;
                case InstrumentFirmwareState.RamBoot:
                case InstrumentFirmwareState.ProgrammingMode:
                    return InstrumentProgrammingProtocolState.Ready;
                default:
                    throw new InvalidOperationException("Unknown instrument state: " + firmware);
            }
        }
    }
}
