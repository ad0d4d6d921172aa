/*
 * Failure reasons for cancelled operations. Members without explicit values count up from 0
 * (Undefined) to 24 (InstrumentBatteryLowFail).
 */
namespace Syrora.MpHal.Ninjago
{
    /// <summary>
    /// Defines the valid reason codes for an operation cancelled event, see HIC_ResultCodes for details.
    /// </summary>
    public enum ErrorId
    {
        Undefined,
        EnterLockedFailed,
        InstrumentVerifyFailed,
        InstrumentVerifyReadyFailed,
        SecurityCheckFails,
        InstrumentInCharger,
        InstrumentWrongSerialNumber,
        InstrumentOperationFailed,
        InstrumentFirmwareError,
        InstrumentSequenceLayerError,
        InstrumentInternalError,
        InstrumentCommunicationLost,
        InstrumentCommunicationFailed,
        InstrumentTimeout,
        OperationCancelled,
        InstrumentCrcError,
        InstrumentBatteryLow,
        MediumError,
        TransactionRejected,
        WrongUpdateToken,
        HiNeedsReboot,
        OpenUpdateSessionRejected,
        IllegalManifest,
        UtlClientError,
        InstrumentBatteryLowFail,
        /// <summary>
        /// These explicit values continue that sequence without a gap, so a member inserted above
        /// would shift 0–24 but not 25–28.
        /// </summary>
        ConnectionLost = 25,
        DeviceReset = 26,
        HiBadSessionState = 27,
        InvalidPricePoint = 28,
    }
}
