using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Callers may depend on the numeric values, so add new conflict kinds at the end and never
    /// renumber.
    /// </summary>
    [DataContract]
    public enum ConnectConflictType
    {
        [EnumMember]
        WrongInstrumentType = 0,
        [EnumMember]
        FactorySettings = 1,
        [EnumMember]
        WrongSide = 2,
        [EnumMember]
        DifferentSettings = 3,
        [EnumMember]
        PinCodeRequired = 4,
        [EnumMember]
        DifferentAcoustics = 5,
        [EnumMember]
        DifferentRemovableSpeaker = 6,
        [EnumMember]
        IncompleteFitting = 7,
        [EnumMember]
        DifferentSerialNumber = 8,
        /// <summary>
        /// Nothing was preventing the system to continue with the reason for "InTechnicalState"
        /// removed.
        /// </summary>
        [EnumMember]
        InTechnicalState = 9,
        [EnumMember]
        OutdatedFittingSoftware = 10,
        [EnumMember]
        InstrumentsIncompatible = 11,
        /// <summary>
        /// This conflict type exists for internal use by Connecting procedure only.
        /// </summary>
        [EnumMember]
        OutdatedFittingSoftwareSettingsVersion = 12,
        [EnumMember]
        InstrumentUnsupportedInRemoteAssistance = 13,
        /// <summary>
        /// Is used for RemoteAssistance, to notify that the other side is missing in the pairing.
        /// </summary>
        [EnumMember]
        OtherSideMissing = 14,
        [EnumMember]
        DifferentReleasePackageVersion = 15,
        /// <summary>
        /// Is used to notify backend that a firmware update is in process with the connecting instrument.
        /// Uses iNavConnectabilityQueryUpdateReason.
        /// Will block connecting with exception
        /// </summary>
        [EnumMember]
        FirmwareUpdateProcessNotCompleted = 16,        

        /// <summary>
        /// Currently only used internally in phoenix (CheckForReleasePackageVersionNowaDays), but might be obsolete now in Phx sessions
        /// </summary>
        [EnumMember]
        InstrumentFittingLevelMisalignment = 17,

        /// <summary>
        /// Currently only used internally in phoenix (CheckForReleasePackageVersionNowaDays), but might be obsolete now in Phx sessions
        /// </summary>
        [EnumMember]
        SessionFittingLevelMisalignment = 18,
        /// <summary>
        /// There are Smart Speaker modules on both Instruments, but they are not on the same side
        /// </summary>
        [EnumMember]
        SmartSpeakerModuleSideMismatch = 19,
        /// <summary>
        /// Signals that that Smart Speaker assessment module is not attached, but expected
        /// </summary>
        [EnumMember]
        MissingSmartSpeaker = 20,
        /// <summary>
        /// Smart Speaker assessment module data of the instrument is corrupt
        /// </summary>
        [EnumMember]
        FaultySmartSpeaker = 21,
        /// <summary>
        /// Smart speaker module is side agnostic and attached. To connect instruments, they
        /// either need to be tagged, or they need to be connected through the opposite side.
        /// e.g. if Instrument 1 has a speaker and detects Instrument 2 on LE, 2 must be connected on RE or IR 2 and IL 2 needed to be tagged
        /// </summary>
        [EnumMember]
        InstrumentPortDifferentThanSmartSpeakerSide = 22,

        /// <summary>
        /// Specifically designed for connecting with a Matx instrument who should be replaced
        /// by another one
        /// </summary>
        [EnumMember]
        NonMatchingInstrument = 23,
        [EnumMember]
        Sideload = 24,
        [EnumMember]
        HardwareError = 25,
        SmartSpeakerFittingLevelValueMisalignment = 26,
        SmartSpeakerFittingLevelStateMisalignment = 27,
        SameInstrumentType = 28,
        FactorySettingsWhenDoingCustomFitting = 29,
        IncorrectFittingSoftwareVersion = OutdatedFittingSoftware,
        OutdatedSettingsVersion = OutdatedFittingSoftwareSettingsVersion,
        InstrumentIncompatibleWithSelection = WrongInstrumentType,
        RemoteAssistanceNotSupported = InstrumentUnsupportedInRemoteAssistance,
        PortDifferentThanSmartSpeakerSide = InstrumentPortDifferentThanSmartSpeakerSide,
        PinCodeRequiredConflict = PinCodeRequired,
        InternalSsmSideConflict = SmartSpeakerModuleSideMismatch,
        FirmwareUpgradeInProgress = FirmwareUpdateProcessNotCompleted,
        CustomInstrumentOnWrongSide = 30,
        DifferentSpeaker = DifferentRemovableSpeaker,
        DspMissMatch = 31,
        ReleasePackageVersionMismatch = DifferentReleasePackageVersion,
        VersionMigration = 33,
        OffsetMisalignment = 34,
        ReleasePackageMismatch = 35,
        SessionHasDetachedSide = 36,
        UseInSituAudiogram = 37,
        AdvancedTinnitusRelief = 38,
        // The connect-to-selected flow's decision maker (174) names the detect engine's factory-settings conflict (209) so.
        FactorySettingsProtection = FactorySettings,
        SideMissing = 39,
        DeviceNotPhoenix = 40,
        // 179's detect/connect notifications name these so (same meaning: a re-spelling, or the notification's
        // own name: WrongInstrumentTypeNotification checks DifferentFamilyOrStyleThanSelected)
        SmartSpeakerModuleMissing = MissingSmartSpeaker,
        NonMatchingInstruments = NonMatchingInstrument,
        DifferentFamilyOrStyleThanSelected = WrongInstrumentType,
        // 179's one-window conflict helper: the side whose instrument is missing (174's decision maker reads SideMissing)
        // and the smart-speaker side conflict ("FittedSideDifferentThanSSMSide", as InstrumentPortDifferentThanSmartSpeakerSide)
        MissingInstrumentOnSide = SideMissing,
        DifferentArtisApHeadsetSide = InstrumentPortDifferentThanSmartSpeakerSide,
        // Conflicts of their own that 179's notifications and its non-matching-instruments handler check or raise
        [EnumMember]
        MissingSecondDevice = 41,
        [EnumMember]
        UnmatchedInstruments = 42,
        [EnumMember]
        InstrumentDoesNotSupportLinkedMode = 43,
        [EnumMember]
        RecipientSupportsLinkedMode = 44,
        [EnumMember]
        NonMatchingInstrumentSerialNumbersWhileConnecting = 45,
        // 179's ConnectionModule: both instruments are replacement candidates for the same physical side (a conflict of its own;
        // with it the fitting level of a removable speaker is taken from the session)
        HicBothReplacementWithSamePhysicalSide = 46,
        // 179's ShouldCloseDisconnectingEntertainmentInRemoteAssistance: the selected instrument is not supported in the
        // remote-assistance mode (the remote-assistance selection conflict)
        SelectedNHSInRemoteAssistanceMode = InstrumentUnsupportedInRemoteAssistance,
        // 174's in-situ view model: a side whose instrument reflects the fitting conflict (a conflict of its own)
        [EnumMember]
        SideReflectsFittingConflict = 47,
        // 179's SelectSettingsStepViewModel: a factory-new instrument (as FactorySettings), the pairing on the wrong sides (its
        // hasWrongSideConflict: WrongSide), a different receiver (the removable speaker, as DifferentSpeaker); own: a factory-new
        // legacy instrument, a hardware serial number the session cannot take, a pairing mismatch between the two instruments
        FactoryNew = FactorySettings,
        PairingSides = WrongSide,
        DifferentReceiver = DifferentRemovableSpeaker,
        FactoryNewLegacy = 48,
        NotCompatibleHardwareSerialNumber = 49,
        PairingMismatch = 50,
        // The conflicts 179's ConnectionConflictManager orders and asks for (its ordered list, ResolveOutdatedSettingsVersionConflict,
        // ResolveConflicts' smart-speaker module exchange); no caller shows which conflict above any of them is: own values (no manager sets
        // them yet, so the manager handles the listed conflicts that do occur: DifferentSerialNumber, InTechnicalState)
        HaveUnacceptableMulti = 51,
        HaveMulti = 52,
        BothPartial = 53,
        MountWrongSide = 54,
        PoorConnection = 55,
        SoftwareNotMatchInstrument = 56,
        SoftwareNotLatest = 57,
        LosingIntranetConnection = 58,
        SqliteNotMatching = 59,
        LowBattery = 60,
        FlexNoLicense = 61,
        FlexNoModule = 62,
        FlexNoEtherCan = 63,
        BypassModeConnected = 64,
        DifferentAcousticsModel = 65,
        OldSettingsVersion = 66,
        HiInstrumentWithFactory = 67,
        HiInstrumentWithDifferentPreviousSelection = 68,
        HiInstrumentWithDifferentAudioGram = 69,
        Hi3InstrumentWithNonClinicalPreviousSelection = 70,
        OldInstrument = 71,
        IncompleteAccessory = 72,
        SameSerialNumber = 73,
        PartialHi3InstrumentWithSameSerialNumber = 74,
        MultiConnectionMeasureNotAllowed = 75,
        InvalidSettingsVersion = 76,
        SmartSpeakerModuleExchange = 77,
        // 179's TransferSettingsStep2ViewModel: the instruments changed while disconnected (a conflict of its own)
        InstrumentsChangedWhileDisconnected = 78
    }
}
