/*
 * Holds the same fourteen error identifiers at the same values as ErrorIdDTOv1, plus
 * MediumConnectionKeyError (14) and MediumConnectionTimeout (15), which have no counterpart there.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ErrorIdDTOv2
    {
        Undefined,
        MediumError,
        HiidOutdated,
        InstrumentVerifyFailed,
        UpdateIdMismatch,
        InstrumentCommunicationLost,
        MediumNotAccessible,
        MissingReleasePackage,
        UnexpectedError,
        WrongUpdateToken,
        OpenUpdateSessionRejected,
        UpdateFailed,
        FittingDataChecksumMismatch,
        WriteToCharacteristicError,
        MediumConnectionKeyError,
        MediumConnectionTimeout,
    }
}
