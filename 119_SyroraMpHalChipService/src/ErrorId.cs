/*
 * Error identifiers numbered without gaps from 0 to 46; the first nineteen (0 to 18) carry
 * EnumMember and form the data contract, the later ones do not.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// The error IDs.
    /// </summary>
    [DataContract]
    public enum ErrorId
    {
        [EnumMember]
        Undefined = 0,
        /// <summary>
        /// Implicit numbering counts up from Undefined: MediumError is 1, and
        /// RemoteMediumBluetoothOff ends at 18.
        /// </summary>
        [EnumMember]
        MediumError,
        [EnumMember]
        HiidOutdated,
        [EnumMember]
        InstrumentVerifyFailed,
        [EnumMember]
        UpdateIdMismatch,
        [EnumMember]
        InstrumentCommunicationLost,
        [EnumMember]
        MediumNotAccessible,
        [EnumMember]
        MissingReleasePackage,
        [EnumMember]
        UnexpectedError,
        [EnumMember]
        WrongUpdateToken,
        [EnumMember]
        OpenUpdateSessionRejected,
        [EnumMember]
        UpdateFailed,
        [EnumMember]
        FittingDataChecksumMismatch,
        [EnumMember]
        WriteToCharacteristicError,
        [EnumMember]
        MediumConnectionKeyError,
        [EnumMember]
        MediumConnectionTimeout,
        [EnumMember]
        MediumConnectionCancelled,
        [EnumMember]
        RemoteMediumDisconnected,
        [EnumMember]
        RemoteMediumBluetoothOff,
        /// <summary>
        /// Explicit values restart at 19 directly after RemoteMediumBluetoothOff, so no number is
        /// skipped or reused.
        /// </summary>
        InstrumentMismatch = 19,
        CommunicationErrorId5 = 20,
        ServiceDisconnected = 21,
        UtlClientError = 22,
        NinjagoException = 23,
        ChecksumVerificationFailed = 24,
        InstrumentInNormalMode = 25,
        InstrumentNotConnected = 26,
        Unknown = 27,
        HiBadSessionState = 28,
        NoBluetoothSupport = 29,
        BluetoothOff = 30,
        ConnectionLost = 31,
        FittingStateMismatch = 32,
        FittingIdMismatchDueToProdSetAfterHIIDrop = 33,
        BluetoothMediumNotEnabled = 34,
        BluetoothMediumNoPermission = 35,
        MediumDisabled = 36,
        MediumLocationNoPermission = 37,
        DataInvalid = 38,
        CommunicationError = 39,
        HIChecksumMismatch = 40,
        CommunicationErrorInvalidBonding = 41,
        RemoteAssistanceGenericCommunicationFailure = 42,
        InvalidPricePoint = 43,
        /// <summary>
        /// NotSet (44) differs from Undefined (0): a zero-initialized ErrorId reads as Undefined,
        /// not NotSet.
        /// </summary>
        NotSet = 44,
        /// <summary>
        /// ServiceCrashed and FinalVerificationFailed take 45 and 46 from NotSet; a member added
        /// before them would shift both.
        /// </summary>
        ServiceCrashed,
        FinalVerificationFailed,
    }
}
