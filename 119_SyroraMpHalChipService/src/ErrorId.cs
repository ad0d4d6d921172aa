using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// The error IDs.
    /// </summary>
    [DataContract]
    public enum ErrorId
    {
        /// <summary>
        /// Values after Undefined are positional (MediumError = 1 and so on), so a new error must
        /// go at the end to keep existing numbers unchanged.
        /// </summary>
        [EnumMember]
        Undefined = 0,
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
    }
}
