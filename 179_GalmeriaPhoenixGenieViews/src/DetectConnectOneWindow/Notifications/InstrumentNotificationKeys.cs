/*
 * Collects the resource keys of the messages and statuses the detect-and-connect window can show
 * for instruments, so notifications and step filters name the same strings. Most keys sit under
 * String.ConnectDetect, a few warnings under String.InstrumentSelection, and Zentatra variants add
 * their own prefix. Several keys form families in which a suffix marks a narrower case of a base
 * key, so the two must stay distinct.
 */
namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications
{
    public static class InstrumentNotificationKeys
    {
        /// <summary>
        /// Base key of the low-battery family; the next key adds a suffix for the case where
        /// fitting in the charger is supported.
        /// </summary>
        public const string BatteryTooLowForFittingKey = "String.ConnectDetect.Status.BatteryTooLowForFitting";

        public const string BatteryTooLowForFittingFittingInTheChargerSupportedKey =
            "String.ConnectDetect.Status.BatteryTooLowForFitting.FittingInTheCharger";

        /// <summary>
        /// This key and the next cover a detected instrument that differs from the selected one in
        /// family group or in price point.
        /// </summary>
        public const string DifferentFamilyGroupThanSelectedKey =
            "String.ConnectDetect.Status.DifferentFamilyGroupThanSelected";

        public const string DifferentPricePointThanSelectedKey =
            "String.ConnectDetect.Status.DifferentPricePointThanSelected";

        /// <summary>
        /// The key text says family or style, not instrument type, so search by the string when
        /// tracing this message.
        /// </summary>
        public const string WrongInstrumentTypeKey = "String.ConnectDetect.Status.DifferentFamilyOrStyleThanSelected";
        /// <summary>
        /// Variant of WrongInstrumentTypeKey with the Zentatra prefix; CROSInfoZentatraKey follows the same
        /// pattern.
        /// </summary>
        public const string WrongInstrumentTypeZentatraKey = "String.Zentatra.ConnectDetect.Status.DifferentFamilyOrStyleThanSelected";
        
        /// <summary>
        /// This group uses a .Message suffix, not the .Status segment of the keys above.
        /// </summary>
        public const string CorruptedDataKey = "String.ConnectDetect.CorruptedData.Message";
        public const string InUpdateProcessKey = "String.ConnectDetect.InUpdateProcess.Message";
        public const string IsNewerThanSupportedKey = "String.ConnectDetect.IsNewerThanSupported.Message";
        public const string InstrumentNotAvailableInRemoteKey = "String.ConnectDetect.InstrumentNotAvailableInRemoteAssistanceMode.Message";
        public const string CustomStyleInvalidAcousticsKey = "String.ConnectDetect.Status.CustomStyleInvalidAcoustics";
        public const string LegacyFamilyKey = "String.ConnectDetect.Status.LegacyFamily";
        /// <summary>
        /// The NoUpdate variant that follows is a separate key for the case where incompatible
        /// instruments cannot be updated.
        /// </summary>
        public const string IncompatibleInstrumentsKey = "String.ConnectDetect.Message.IncompatibleInstruments";
        public const string IncompatibleInstrumentsNoUpdateKey = "String.ConnectDetect.Message.IncompatibleInstruments.NoUpdate";
        public const string DifferentFamilyGroupsKey = "String.ConnectDetect.Message.DifferentFamilyGroups";
        /// <summary>
        /// The DemoFlexFixable variant that follows is a separate key for differing price points
        /// that DemoFlex can resolve.
        /// </summary>
        public const string DifferentPricePointsKey = "String.ConnectDetect.Message.DifferentPricePoints";
        public const string DifferentPricePointsDemoFlexFixableKey = "String.ConnectDetect.Message.DifferentPricePoints.DemoFlexFixable";
        public const string CROSInfoKey = "String.ConnectDetect.DetectionStep.Message.CrosHelp";
        public const string CROSInfoZentatraKey = "String.Zentatra.ConnectDetect.DetectionStep.Message.CrosHelp";
        public const string DifferentReceiversKey = "String.ConnectDetect.Warning.DifferentReceivers";
        public const string PasswordProtectionKey = "String.ConnectDetect.PasswordProtection.Banner";
        /// <summary>
        /// The NotResolvable key below covers a wrong side that cannot be resolved.
        /// </summary>
        public const string WrongSideKey = "String.ConnectDetect.Status.WrongSide";
        public const string WrongSideNotResolvableKey = "String.ConnectDetect.Status.WrongSide.NotResolvable";
        public const string DifferentSerialNumberKey = "String.ConnectDetect.Status.DifferentSerialNumber";
        /// <summary>
        /// Base missing-side message; the Simulated and FaultyMissingSmartSpeaker keys below are
        /// narrower cases of it.
        /// </summary>
        public const string OneInstrumentMissingKey = "String.ConnectDetect.Message.MissingSide";
        public const string OneMissingSideWithOtherHavingDifferentFittingLevelKey = "String.ConnectDetect.Message.MissingSideWithOtherHavingDifferentFittingLevel";
        /// <summary>
        /// Used in replacement, where the missing side is marked Simulated in its key.
        /// </summary>
        public const string OneInstrumentMissingInReplacementKey = "String.ConnectDetect.Message.MissingSide.Simulated";
        public const string OneInstrumentAndSmartSpeakerMissingOrFaultyKey = "String.ConnectDetect.Message.MissingSide.FaultyMissingSmartSpeaker";
        /// <summary>
        /// These four warnings come from the instrument-selection resources, not the connect-detect
        /// ones.
        /// </summary>
        public const string HighPowerWarningKey = "String.InstrumentSelection.Warning.HighPowerInstruments";
        public const string ChildSafetyWarningKey = "String.InstrumentSelection.Warning.ChildSafety";
        public const string ChildSafetyBuiltInTamperResistantWarningKey = "String.InstrumentSelection.Warning.ChildSafetyBuiltInTamperResistant";
        public const string EarmouldWarningKey = "String.InstrumentSelection.Warning.Earmould";
        /// <summary>
        /// The .Format(...) suffix is part of the key string, so lookups must use the whole text,
        /// parentheses included.
        /// </summary>
        public const string DifferentSmartSpeakerWireLengthWarningKey = "String.ConnectDetect.Status.SmartSpeakerModule.WireLengthDifferent.Format(PreviousWireLength)";
        public const string SmartSpeakerInternalFittingLevelMisalignmentKey = "String.ConnectDetect.Status.SmartSpeakerModule.InternalFittingLevelMisalignment.Format(PreviousFittingLevel)";
        public const string SmartSpeakerSessionFittingLevelMisalignmentKey = "String.ConnectDetect.Status.SmartSpeakerModule.SessionFittingLevelMisalignment.Format(PreviousFittingLevel)";
        /// <summary>
        /// Lives under the Conflict segment and ends in Message1, unlike the other status keys.
        /// </summary>
        public const string OneInstrumentWithHigherReleasePackageVersionFoundInBinauralKey = "String.ConnectDetect.Conflict.OneInstrumentInBinauralFittingDetected.Message1";
        public const string SmartSpeakerDataMisalignmentBlockingKey = "String.ConnectDetect.Status.SmartSpeakerModule.DataMisalignmentBlocking";
        /// <summary>
        /// The key string itself ends in ReceiverSideInstrumentIssueKey and must be matched as
        /// written.
        /// </summary>
        public const string ReceiverSideInstrumentIssueKey = "String.ConnectDetect.Warning.ReceiverSideInstrumentIssueKey";

        /// <summary>
        /// Single-side smart speaker states; the BothSides keys below are separate strings for when
        /// both sides are affected.
        /// </summary>
        public const string MissingSmartSpeakerKey = "String.ConnectDetect.SmartSpeakerModule.MissingState";
        public const string FaultySmartSpeakerKey = "String.ConnectDetect.SmartSpeakerModule.FaultyState";

        public const string FaultySmartSpeakerBothSidesKey = "String.ConnectDetect.SmartSpeakerModule.FaultyStateOnBothSides";
        public const string MissingSmartSpeakerBothSidesKey = "String.ConnectDetect.SmartSpeakerModule.MissingStateOnBothSides";

        /// <summary>
        /// This constant and the next carry no Key suffix in their names but are used like the
        /// rest.
        /// </summary>
        public const string WiredPortDifferentThanSmartSpeakerSide = "String.ConnectDetect.SmartSpeakerModule.WiredPortDifferentThanSSMSide";
        /// <summary>
        /// As with the other .Format keys, the parenthesised part belongs to the key text.
        /// </summary>
        public const string FittedSideDifferentThanSmartSpeakerSide = "String.ConnectDetect.SmartSpeakerModule.FittedSideDifferentThanSSMSide.Format(FittedSide.SSMSide)";
        /// <summary>
        /// Message shown when the DemoFlex fitting limit is exceeded.
        /// </summary>
        public const string DemoFlexMaxFittingsExceededKey = "String.ConnectDetect.DemoFlex.MaxFittingsExceeded";
    }
}
