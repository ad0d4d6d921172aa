using System.Runtime.Serialization;


namespace Galmeria.Phoenix.BusinessLogic.ChipService
{
    /// <summary>
    /// Error IDs used when raising IErrorArgs errors from the ChipService.
    /// </summary>
    [DataContract]
    public enum ErrorId
    {
        /// <summary>
        /// Placeholder for undefined or unmapped error types.
        /// </summary>
        [EnumMember]
        Undefined,
        
        /// <summary>
        /// The update could not be performed, but it is not urgent or fatal.
        /// </summary>
        [EnumMember]
        MediumError,
        
        /// <summary>
        /// In CView Service, this error indicates that an old HIID has been used to decode the HIIP package.
        /// In Phoenix, this will be an indication that the Release Package is not compatible with the current software, most likely due to an old Phoenix version. 
        /// </summary>
        [EnumMember]
        HiidOutdated,

        /// <summary>
        /// At the <see cref="SessionProtocol.VERIFY.STEP_1"/> step, when verifying the instrument, the response information did not match the verify request, causing the verification to fail.
        /// </summary>
        [EnumMember]
        InstrumentVerifyFailed,

        /// <summary>
        /// The Id of the new <see cref="ReleasePackage"/> being written to the instrument does not match the Id of the data being sent to the instrument.
        /// </summary>
        [EnumMember]
        UpdateIdMismatch,

        /// <summary>
        /// The communication link to the instrument has been lost.  Reconnect the instrument and perform another action.
        /// </summary>
        [EnumMember]
        InstrumentCommunicationLost,

        /// <summary>
        /// The communication link to the device (instrument / remote control) has a hardware issue.  
        /// Make sure the cable is fully connected on both ends and run your program again. 
        /// </summary>
        [EnumMember]
        MediumNotAccessible,

        /// <summary>
        /// During the Open Update Session, when determining if the device is ok to update, it has been found that the ReleasePackage is set to <c>null</c>.
        /// </summary>
        [EnumMember]
        MissingReleasePackage,

        /// <summary>
        /// <para>
        /// unexpected error is never allowed to happen.
        /// </para>
        /// <para>- In case of integrity issues (e.g. corrupt data, wrong data length,...) an
        /// IntegrityException is thrown.</para>
        /// <para>- In case of logical errors (internal state reached that isn't supported: bug in
        /// software, e.g. internal inconsistency in data model, unexpected exceptions) use an InternalLogicException exception. They shall only be used for issues
        /// that could only be caused by internal programming bugs</para>
        /// </summary>
        [EnumMember]
        UnexpectedError,

        /// <summary>
        /// At some step during Open Update process, the UpdateToken in the device (eg. as returned from a Resume Update request) 
        /// did not match the token that was expected from the OpenUpdate session. 
        /// </summary>
        [EnumMember]
        WrongUpdateToken,

        /// <summary>
        /// Device rejected opening update session request. Instrument is most likely in error state. Security rejected may be one of possible reasons.
        /// </summary>
        [EnumMember]
        OpenUpdateSessionRejected,

        /// <summary>
        /// Device couldn't be updated to desired state. The exact reason is unknown, but may be related to security rejected exception of in case communication with device is lost as well.
        /// For example <see cref="MediumNotAccessible"/> may be returned instead.
        /// </summary>
        [EnumMember]
        UpdateFailed,

        /// <summary>
        /// <para>This relates to <see cref="ChipService"/>, <see cref="IOpenUpdateSession"/> updates, which means instrument has not been updated with new data.</para>
        /// <para>The error is returned when at the specific 5078 step (Perform fitting parameter update), the calculated checksum of the HearingInstrumentData after the data has been updated (with UpdateHIData),
        /// did not match the <see cref="ReleasePackage.FittingDataChecksum"/>.</para>
        /// </summary>
        [EnumMember]
        FittingDataChecksumMismatch,

        /// <summary>
        /// During a GATT GenericUpdate update, a write to the characteristic returned a non-zero status.
        /// </summary>
        [EnumMember]
        WriteToCharacteristicError,

        /// <summary>
        /// An error has occurred as a result of incorrect bonding keys being used to connect to the hearing instrument. 
        /// </summary>
        [EnumMember]
        MediumConnectionKeyError,

        /// <summary>
        /// The device could not be connected to within the timeout specified.
        /// </summary>
        [EnumMember]
        MediumConnectionTimeout,
        
        /// <summary>
        /// Connection to the device was cancelled, either by the user or for privacy reasons. 
        /// The user might need to power cycle the device to connect again. 
        /// </summary>
        [EnumMember]
        MediumConnectionCancelled,
        
        /// <summary>
        /// Remote medium (from the perspective of a bluetooth medium (ALRETRA)) has disconnected. 
        /// </summary>
        [EnumMember]
        RemoteMediumDisconnected,

        /// <summary>
        /// The error indicates that the remote medium (from the perspective of a bluetooth medium (ALRETRA)) must enable its Bluetooth adapter.. 
        /// Different device types have their own names for the Bluetooth adapter / configuration. This error is shared by:
        /// <list type="bullet">
        /// <item><a href="https://www.android.com/TandC/">Android phones</a> must "Turn on Bluetooth in the Settings menu on your phone. " </item>
        /// <item>Remote Control devices (e.g MiniTek) must "please switch on the Control Unit and turn Bluetooth on (locate the “BT” button on the top of the device and switch it ON)".</item>
        /// </list>
        /// </summary>
        [EnumMember]
        RemoteMediumBluetoothOff,
    }

}
