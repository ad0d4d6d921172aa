/*
 * Error identifiers, numbered implicitly from Undefined (0) to WriteToCharacteristicError (13).
 * ErrorIdDTOv2 repeats these in the same order, so names shared by both enums have equal values.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ErrorIdDTOv1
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
    }
}
