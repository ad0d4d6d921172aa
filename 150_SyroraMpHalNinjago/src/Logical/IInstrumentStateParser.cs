/*
 * Turns raw status bytes into state enums. One firmware state byte feeds the battery, firmware and
 * protocol states, while a separate byte gives the application state.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal interface IInstrumentStateParser
    {
        InstrumentBatteryState GetBatteryState(byte firmwareState);
        InstrumentFirmwareState GetFirmwareState(byte firmwareState);
        InstrumentProgrammingProtocolState GetProgrammingProtocolState(byte firmwareState);
        InstrumentApplicationState GetApplicationState(byte eswState);
        ProgrammingProtocolVersions GetProgrammingProtocolVersion(byte firmwareState, int protocolVersion);
    }
}
