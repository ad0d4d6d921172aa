/*
 * Shared base for the two boot-specific decoders. Subclasses supply the three firmware-byte
 * decodings, and the base adds the application-state and protocol-version decoding that both use.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal abstract class InstrumentStateParserBase : IInstrumentStateParser
    {
        public abstract InstrumentBatteryState GetBatteryState(byte firmwareState);
        public abstract InstrumentFirmwareState GetFirmwareState(byte firmwareState);
        public abstract InstrumentProgrammingProtocolState GetProgrammingProtocolState(byte firmwareState);

        public InstrumentApplicationState GetApplicationState(byte eswState)
        {
            // The upper nibble is the main state and the lower nibble is extra information; for
            // example 0x0F gives Ready, 0x05 NotReady, 0x1F SecurityCheckFails, 0xD0
            // InstrumentInCharger and 0x20 Error.
            int stateInformation = eswState & 0x0F;
            int mainState = eswState >> 4;

            switch (mainState)
            {
                case 1:
                    return InstrumentApplicationState.SecurityCheckFails;
                case 13:
                    return InstrumentApplicationState.InstrumentInCharger;
                default:
                    return mainState == 0
                        ? stateInformation == 0x0F ? InstrumentApplicationState.Ready : InstrumentApplicationState.NotReady
                        : InstrumentApplicationState.Error;
            }
        }

        public ProgrammingProtocolVersions GetProgrammingProtocolVersion(byte firmwareState, int protocolVersion)
        {
            // The version number is read only when the subclass reports the protocol as Ready.
            // Otherwise, or for any value other than 0 to 4 and 128, the result is Unknown.
            InstrumentProgrammingProtocolState dfuState = GetProgrammingProtocolState(firmwareState);
            return dfuState != InstrumentProgrammingProtocolState.Ready
                ? ProgrammingProtocolVersions.Unknown
                : protocolVersion switch
                {
                    0 or 1 or 2 or 3 or 4 => ProgrammingProtocolVersions.Aurora,
                    128 => ProgrammingProtocolVersions.Utl,
                    _ => ProgrammingProtocolVersions.Unknown,
                };
        }
    }
}
