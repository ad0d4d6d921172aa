/*
 * Describes an instrument's readiness: query methods report single conditions, the Is…Settled
 * properties say whether each state has settled, and the Check… methods take a throwsIfNotReady
 * flag like the chip accessor's readiness verification.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal interface IInstrumentState
    {
        bool       IsKnown();
        bool       IsApplicationReady();
        bool       IsBatteryLevelOk();
        bool       IsFirmwareReady();
        bool       IsInProgrammingMode();
        bool       IsInRamBootMode();
        bool       IsSecurityCheckFailed();

        bool IsFirmwareStateSettled { get; }
        bool IsProgrammingProtocolStateSettled { get; }
        bool IsApplicationStateSettled { get; }
        bool IsBatteryLevelSettled { get; }

        bool CheckInstrumentFound(bool throwsIfNotReady);
        bool CheckInstrumentKnown(bool throwsIfNotReady);
        /// <summary>
        /// These three checks also receive the VerifyInstrumentOptions flags.
        /// </summary>
        bool CheckInstrumentFirmwareReady(VerifyInstrumentOptions checkOptions, bool throwsIfNotReady);
        bool CheckInstrumentApplication(VerifyInstrumentOptions checkOptions, bool throwsIfNotReady);
        bool CheckInstrumentBatteryLevelOk(VerifyInstrumentOptions checkOptions, bool throwsIfNotReady);
        ProgrammingProtocolVersions GetProgrammingProtocolVersion();
    }
}
