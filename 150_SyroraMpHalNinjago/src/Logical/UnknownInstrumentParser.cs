/*
 * Fallback decoder that the factory returns for an unknown boot state, or for RAM or NVRAM boots
 * with firmware versions below 2. Every method ignores its input bytes and version and returns a
 * fixed not-ready or unknown result, so such an instrument never appears ready or settled by its
 * status bytes.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal class UnknownInstrumentParser : IInstrumentStateParser
    {
        public InstrumentBatteryState GetBatteryState(byte firmwareState)
        {
            return InstrumentBatteryState.Unknown;
        }

        public InstrumentFirmwareState GetFirmwareState(byte firmwareState)
        {
            return InstrumentFirmwareState.NotReady;
        }

        public InstrumentProgrammingProtocolState GetProgrammingProtocolState(byte firmwareState)
        {
            return InstrumentProgrammingProtocolState.Unknown;
        }

        public InstrumentApplicationState GetApplicationState(byte eswState)
        {
            return InstrumentApplicationState.NotReady;
        }

        public ProgrammingProtocolVersions GetProgrammingProtocolVersion(byte firmwareState, int protocolVersion)
        {
            return ProgrammingProtocolVersions.Unknown;
        }
    }
}
