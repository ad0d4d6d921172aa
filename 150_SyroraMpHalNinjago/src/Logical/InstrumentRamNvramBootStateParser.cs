/*
 * Decodes the firmware status byte of an instrument booted from RAM or NVRAM into firmware,
 * programming protocol and battery states. The boot state given at construction only chooses
 * between the two normal-boot results.
 */
using System;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal class InstrumentRamNvramBootStateParser : InstrumentStateParserBase
    {
        private readonly InstrumentBootState bootState;

        public InstrumentRamNvramBootStateParser(InstrumentBootState bootState)
        {
            this.bootState = bootState;
        }

        public override InstrumentFirmwareState GetFirmwareState(byte firmwareState)
        {
            // Only the low three bits select the main state, so values 4 to 7 reach the default
            // and throw; for example 0x21 gives main state 1.
            int mainState = firmwareState & 0x07;

            switch (mainState)
            {
                case 0:
                    return InstrumentFirmwareState.NotReady;
                case 1:
                    return bootState == InstrumentBootState.Nvram ? InstrumentFirmwareState.NormalBoot : InstrumentFirmwareState.RamNormalBoot;
                case 2:
                    return InstrumentFirmwareState.BatteryTooLowToBoot;
                case 3:
                    return InstrumentFirmwareState.DebugBoot;
                default:
                    throw new InvalidOperationException("Unknown instrument state: " + mainState);
            }
        }

        public override InstrumentProgrammingProtocolState GetProgrammingProtocolState(byte firmwareState)
        {
            return (firmwareState & 0x20) > 0 ? InstrumentProgrammingProtocolState.Ready : InstrumentProgrammingProtocolState.NotReady;
        }

        public override InstrumentBatteryState GetBatteryState(byte firmwareState)
        {
            // The battery bit is read only when the protocol bit is set: 0x30 gives Ok, 0x20 gives
            // NotOk, and 0x10 alone gives Unknown.
            InstrumentProgrammingProtocolState dfuState = GetProgrammingProtocolState(firmwareState);
            return dfuState == InstrumentProgrammingProtocolState.Ready
                ? ((firmwareState & 0x10) > 0 ? InstrumentBatteryState.Ok : InstrumentBatteryState.NotOk)
                : InstrumentBatteryState.Unknown;
        }
    }
}
