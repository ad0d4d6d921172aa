using System.Runtime.Serialization;
using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    /// <summary>
    /// Values are serialized by name through EnumMember; renaming one breaks existing clients.
    /// </summary>
    [DataContract]
    public enum UpgradeError {
        [EnumMember]
        Unknown,
        [EnumMember]
        CommunicationMediumIsNotAvailable,
        [EnumMember]
        WrongInstrument,
        [EnumMember]
        InstrumentIsNotAvailable,
        /// <summary>
        /// For non-rechargeable hearing instrument
        /// </summary>
        [EnumMember]
        InstrumentLowBattery,
        /// <summary>
        /// User sent an illegal request to the cloud endpoint
        /// </summary>
        [EnumMember]
        CloudRegisterStartBadRequest,
        /// <summary>
        /// The cloud response was meant to be parsed but either did not meet expectations (unlikely) or encountered something unexpected
        /// </summary>
        [EnumMember]
        CloudRegisterStartBadResponse,
        /// <summary>
        /// Either the specific service is unavailable or the cloud is otherwise unavailable (i.e., innerMost webservice ID is unavailable)
        /// </summary>
        [EnumMember]
        CloudRegisterStartUnderMaintenance,
        /// <summary>
        /// Much like the REJECTED_MAINTENANCE case, but somewhere within either the outer-most layers of service checking or the innerMost webservice check, something occured in the service responsible for this checking.
        /// </summary>
        [EnumMember]
        CloudRegisterStartResponseFailure,
        /// <summary>
        /// The initial request that was successful and meant to be used using the WAIT_FOR_REQUEST response has timed out.
        /// </summary>
        [EnumMember]
        CloudRegisterStartResponseTimeout,
        /// <summary>
        /// The WAIT_FOR_REQUEST headeridentifier is requesting a NotFound response from the cloud
        /// </summary>
        [EnumMember]
        CloudRegisterStartResponseNotFound,
        /// <summary>
        /// For rechargeable hearing instrument which cannot be restored back to a working condition
        /// </summary>
        [EnumMember]
        InstrumentLowBatteryRechargeable,
        /// <summary>
        /// For rechargeable hearing instrument where the upcoming upgrade can be performed, but some data may be lost if said upgrade cannot be restored by the end of the upcoming upgrade attempt
        /// </summary>
        [EnumMember]
        InstrumentLowBatteryRechargeableSuggestion,
        Undefined = Unknown,
        BatteryLevelTooLow = InstrumentLowBattery,
        BadResponseOnPackageInformationFetch = 13,
        ClientErrorOnPackageInformationFetch = 14,
        CloudErrorOnPackageInformationFetch = 15,
        CloudIsUnderMaintenance = 16,
        CloudTimeOutOnPackageInformationFetch = 17,
        CommunicationLost = 18,
        CouldNotDetect = 19,
        MediumUndefined = 20,
        PackageNotFound = 21,
        RetryFailedRechargeableAirWearMaster = 22,
        RetryFailedRechargeableNotAirWearMaster = 23,
        Unexpected = 24,
        Unspecified = 25,
        UpdateAborted = 26,
        UpdateApiCloudError = 27,
        UpdateApiConnectionError = 28,
        UpdateApiNotAuthorizedError = 29,
        UpdateApiServiceCertificateError = 30,
        UpdateApiTimeoutError = 31,
        UpdateApiTokenExpiredError = 32,
        // The names 174's StatusMessagesBuilder (status text per error) gives the first 13 errors, in the same order
        InstrumentNotUpdatedUnknownError = Unknown,
        InstrumentNotUpdatedPrgMedium = CommunicationMediumIsNotAvailable,
        InstrumentMismatch = WrongInstrument,
        InstrumentNotUpdatedCannotConnInstr = InstrumentIsNotAvailable,
        InstrumentNotUpdatedBatteryLow = InstrumentLowBattery,
        UnableToGetFirmwareWebService400 = CloudRegisterStartBadRequest,
        UnableToGetFirmwareWebService500 = CloudRegisterStartBadResponse,
        UnableToGetNewFirmware = CloudRegisterStartUnderMaintenance,
        UnableToGetFirmwareWebServiceDown = CloudRegisterStartResponseFailure,
        NoInternetConnection = CloudRegisterStartResponseTimeout,
        UnrecognizedDevice404 = CloudRegisterStartResponseNotFound,
        InstrumentNotUpdatedRechargeableBatteryLow = InstrumentLowBatteryRechargeable,
        InstrumentNotUpdateRechargeableBatteryLowSuggestion = InstrumentLowBatteryRechargeableSuggestion,
        // 174 HiFirmwareUpgradeViewModelBase: a side not associated with the session (own value, only compared); HI_VM_FAILURE gets the
        // side-specific status message, the one StatusMessagesBuilder maps for the instrument mismatch (Error4.{0}.Hdr)
        SideNotAssociatedWithSession = 33,
        HI_VM_FAILURE = WrongInstrument,
        // 174 DemoFlexWizardTroubleshootData's accu-or-battery and disconnected-or-empty battery errors (own values; the low-battery scenario)
        InstrumentAccuOrBatteryLow = 34,
        DisconnectedOrEmptyBattery = 35,
        // 174 DemoFlexWizardViewModelBase's update-failure texts (keys built from the name: own values)
        ConnectionFailed = 36,
        TargetVersionIsLower = 37,
        TargetVersionIsIdentical = 38,
        StallError = 39,
        InternalSunbirdError = 40,
        NotImplementedFirmwareUpdateError = 41
    }
}
