using System.Runtime.Serialization;
using Galmeria.Phoenix;
namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Represents the connection status of an instrument.
    /// </summary>
    [DataContract]
    public enum InstrumentConnectionStatus
    {
        /// <summary>
        /// The communication to the instrument is down. Disconnected includes also cases where no instruments
        /// are detected in the HIAL database.
        /// </summary>
        [EnumMember]
        Disconnected,

        /// <summary>
        /// The instrument is connected and ready to communicate.
        /// </summary>
        [EnumMember]
        Connected,

        /// <summary>
        /// The session model is currently invoking connection to the instrument. This typically
        /// entails a scan and detection of instruments in the field and then a connection.
        /// </summary>
        [EnumMember]
        Connecting,

        /// <summary>
        /// The communication to the instrument is down. Connection may be restored.
        /// </summary>
        [EnumMember]
        ConnectionLost,

        /// <summary>
        /// The HIAL is scanning for instruments, and automatically sending a connect request when an instrument is found.
        /// </summary>
        [EnumMember]
        DetectingWithAutoConnect,
        InstrumentConnected = Connected,
        // Names other callers use
        Online = Connected,
        Failed = 5,
        Attempting_To_Restore_Connection = Connecting,
        Lost_Not_Connecting = ConnectionLost,
        MainCommunicationConnection = Connected,
        PresentConnectable = 6,
        PresentTemporarilyUnconnectable = 7,
        InstrumentNotConnected = Disconnected,
        CONNECTED = Connected,
        NotConnected = Disconnected,
        Error = Failed,
        Unknown = 8,
        MediumDisconnect = 9,
        // The names the connect manager (211) gives the disconnected and connecting states.
        InstrumentDisconnected = Disconnected,
        ConnectingAndInspecting = Connecting,
        // 179's quick tools count a side whose connect is in progress as connecting
        InProgress = Connecting,
        // 179's Hattori integration waits while a connect or disconnect is being aborted (states of their own)
        ConnectAborting = 31,
        DisconnectAborting = 32,
        // 179's in-situ audiometry view model: a connect or a start that failed (states of their own)
        ConnectingError = 33,
        StartingError = 34,
        ConnectionEstablishing = Connecting,
        InstrumentConnecting = Connecting,
        PendingConnection = 14,
        // The connect manager sets sides it detects with auto-connect to InDetect and reads them as Detecting.
        Detecting = DetectingWithAutoConnect,
        InDetect = DetectingWithAutoConnect,
        InstrumentReconnecting = 17,
        LinkLost = 18,
        Active = 19,
        // The names 174's connect-info helpers read: a connected side, a side whose connect failed (the flow marks it Error)
        Ok = Connected,
        CommunicationFailed = Failed,
        ConnectionError = Failed,
        // 181's instrument-status logger: a side whose connect has started (211 sets ConnectingAndInspecting)
        ConnectStarted = Connecting,
        // 174's ConnectionModuleBase and 179's DisconnectGuard: a side with no instrument present (Disconnected "includes
        // also cases where no instruments are detected")
        NotPresent = Disconnected,
        // 179's ShouldCloseEntertainment / ShouldCloseDisconnectingEntertainmentInRemoteAssistance: a side whose instrument is
        // incompatible (a state of its own: the entertainment closes on it even with an error on the info)
        Incompatible = 20,
        // 179 DisconnectGuard counts a side as connected when it is Ready (connected) or Performing (connected, running an operation)
        Ready = Connected,
        Performing = Connected,
        // 174's InstrumentStatusData: a side with no instrument detected (its start state; as NotPresent)
        NotDetected = Disconnected,
        // 179's DetectButtonViewModelOld: a side in in-situ mode (counted as still connected there; a state of its own)
        InSitu = 21,
        // 179's ConnectInfoExtensions: a side whose connect failed (as CommunicationFailed), a side filled from a batch and a
        // simulated connection (states of their own)
        ConnectFailed = Failed,
        FromBatch = 22,
        SimulationConnected = 23,
        // 179's SelectSettingsStepViewModel: a side whose instrument is not supported (its settings choice is skipped; own value)
        NotSupported = 24,
        // 179's ShouldCloseVerifitEntertainment: the side went offline (the opposite of Online = Connected)
        Offline = Disconnected,
        // 179's InstrumentSelectionViewModel: a side connected normally (as Connected), and a connected side that asks for
        // retraining (the selection re-reads its connected sides on it; a state of its own)
        Normal = Connected,
        NormalRetrainingRequired = 25,
        // 174's AcousticsViewModel: no instrument connected when every side is Closed (as Disconnected); a side connected in
        // online piloting and a side opened with a fit (states of their own). 174's AcousticsFunctionsSideData: a side whose connection
        // is missing (as Disconnected) and a side whose device is not powered (a state of its own)
        Closed = Disconnected,
        ConnectionMissing = Disconnected,
        OpenedInOnlinePiloting = 26,
        OpenedWithFit = 27,
        DeviceNotPowered = 28,
        // 179's TransferSettingsWizardViewModel warns on a decapitated side (a state of its own); 179's VerifyAcousticsViewModel
        // re-reads the acoustics when a side is Used (a state of its own)
        Decapitated = 29,
        Used = 30
    }

    /// <summary>
    /// Represents the Persistence Status of an instrument.
    /// </summary>
    [DataContract]
    public enum InstrumentPersistenceStatus
    {
        /// <summary>
        /// Indicates that the current persistence status of the instrument cannot be evaluated because 
        /// we have not yet completed reading from the instrument (for example, because we have not read  
        /// any service settings from it). 
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// Indicates that the instrument contains different content than what has been stored on PC. E.g. because a background 
        /// process haven't had the time to update the instrument, or perhaps because settings haven't been transferred to the instrument.
        /// </summary>
        [EnumMember]
        OutOfSync,

        /// <summary>
        /// Indicates that the content of the instrument is the same as the content of the PC, until further notice.
        /// </summary>
        [EnumMember]
        InSync,

        /// <summary>
        ///  Indicates that settings are currently written to the instrument.
        /// </summary>
        [EnumMember]
        WritingSettings,
        Persisted = InSync,
        PersistenceOk = InSync,
        NotPersisted = OutOfSync,
        None = Unknown,
        PersistenceRequired = OutOfSync,
        // The statuses the managers set go to the UI serialized: each carries [EnumMember].
        [EnumMember] Available = 4,
        [EnumMember] Unavailable = 5,
        [EnumMember] Pending = 6,
        [EnumMember] Done = 7,
        [EnumMember] Failed = 8,
        PersistenceFailed = Failed,
        [EnumMember] OverwriteWarning = 9,
        [EnumMember] PersistenceDisallowed = 10,
        // 179's ConnectInfoExtensions (connect-status indicators): the connected side whose content matches the PC (it shows
        // as fitting online, as InSync); a software match / mismatch of its own
        Connected = InSync,
        SoftwareMatch = 11,
        SoftwareMismatch = 12,
        // 179's quick tools: a connected side whose settings are modified and not yet written / are written
        ModifiedAndNotYetWritten = OutOfSync,
        Ok = InSync
    }

    /// <summary>
    /// Enum used to signify in which state the device detection is performed.
    /// </summary>
    [DataContract]
    public enum InstrumentDetectionStatus
    {
        /// <summary>
        /// Indicates that the detection is ready to start.
        /// </summary>
        [EnumMember]
        ReadyToDetect,

        /// <summary>
        /// Indicates that the detection is in progress.
        /// </summary>
        [EnumMember]
        DetectingInstruments,

        /// <summary>
        /// Indicates that a detection error has occurred.
        /// </summary>
        [EnumMember]
        DetectionError,

        /// <summary>
        /// The detection has been performed and at least one instument was detected.
        /// </summary>
        [EnumMember]
        InstrumentsDetected,
        Disconnected,
        Ready = ReadyToDetect,
        InProgress = DetectingInstruments,
        Error = DetectionError,
        Busy = DetectingInstruments,
        NotStarted = 6,
        NotCompleted = 7
    }

    /// <summary>
    /// Enum used to specify the hearing instrument type.
    /// </summary>
    [DataContract]
    public enum DeviceType
    {
        /// <summary>
        /// Specifies that the type is not known or needs to be added to this enum.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        ///  Specifies a hearing instrument.
        /// </summary>
        [EnumMember]
        HearingInstrument = 1,

        /// <summary>
        /// Specifies a remote control.
        /// </summary>
        [EnumMember]
        RemoteControl = 2,

        /// <summary>
        /// Specifies a tv box.
        /// </summary>
        [EnumMember]
        TvBox = 3,

        /// <summary>
        /// Specifies a Microphone.
        /// </summary>
        [EnumMember]
        Microphone = 4,

        /// <summary>
        /// Specifies an audioclip.
        /// </summary>
        [EnumMember]
        Audioclip = 5,

        /// <summary>
        /// Specifies a fitting dongle.
        /// </summary>
        [EnumMember]
        FittingDongle = 6,

        /// <summary>
        /// Specifies a simulated instrument within the Phoenix Studio test system.
        /// </summary>
        [EnumMember]
        IDevice = 7,

        /// <summary>
        /// Specifies a bluetooth hearing instrument based on ASHA specification.
        /// </summary>
        [EnumMember]
        ASHA = 9,

        /// <summary>
        /// Specifies a hearing instrument with eBLE interface.
        /// </summary>
        [EnumMember]
        Eble = 10,

        /// <summary>
        /// Specifies a eBLE dongle.
        /// </summary>
        [EnumMember]
        EbleDongle = 11,

        /// <summary>
        /// Specifies a eBLE EPOS (hearing protection) dongle.
        /// </summary>
        [EnumMember]
        EbleDongleEpos = 12,

        /// <summary>
        /// Specifies a hearing night out (night terminator) dongle.
        /// </summary>
        [EnumMember]
        EbleDongleNightOut = 13,
        // Names callers use
        StreamingTv = TvBox,
        SmartPhone = 40,
        Tablet = 41,
        TelecoilRepeater = 42,
        HearingAid = HearingInstrument,
        CrosReceiver = 43,
        CrosTransmitter = 44,
        LocalCrosMaster = 45,
        DEVICE_IRONWOOD = 46
    }

    /// <summary>
    /// Specifies the different input sources.
    /// </summary>
    [DataContract]
    public enum InputSource
    {
        /// <summary>
        /// Used when no deafult value can be defined. Occurs typically after an instrument
        /// has been read from or if there is no communication with the instrument.
        /// </summary>
        [EnumMember]
        None,

        /// <summary>
        /// Specifies whether the sound source is a microphone.
        /// </summary>
        [EnumMember]
        Microphone,

        /// <summary>
        /// Specifies whether the sound source is a telecoil.
        /// </summary>
        [EnumMember]
        Telecoil,

        /// <summary>
        /// Specifies whether the sound source is DAI (Direct Auido Input).
        /// This is from for example TV boxes or FM receivers.
        /// </summary>
        [EnumMember]
        Dai,
        // Names other callers use
        Internal = Microphone,
        // Names other callers use
        Undefined = None,
        InputSignalMicrophone = Microphone,
        Main = Microphone,
        Silence = 40,
        MicrophoneFree = Telecoil,
        // Names callers use
        Spectrum = 42,
        // Names callers use
        Ch1 = Microphone,
        InSitu = Microphone,
        Shoe = Microphone,
        // Names callers use
        NoSource = None,
        NoInputSource = None,
        EarDrum = Microphone,
        EarCanal = Telecoil,
        // Names 214's AutoFit half uses.
        [EnumMember] Acoustic = Microphone,
    }

    /// <summary>
    /// Represents the programs used in the hearing instrument fitting session
    /// </summary>
    [DataContract]
    public enum ProgramId
    {
        /// <summary>
        /// User Program 1
        /// </summary>
        [EnumMember]
        P1 = 0,
        /// <summary>
        /// User Program 2
        /// </summary>
        [EnumMember]
        P2 = 1,
        /// <summary>
        /// User Program 3
        /// </summary>
        [EnumMember]
        P3 = 2,
        /// <summary>
        /// User Program 4
        /// </summary>
        [EnumMember]
        P4 = 3,
        /// <summary>
        /// Autophone Program
        /// </summary>
        [EnumMember]
        Autophone = 4,
        /// <summary>
        /// Autophone Shadow - used during read-in, always equal to the P1 program instead of Autophone.
        /// </summary>
        [EnumMember]
        AutophoneShadow = 5,
        /// <summary>
        /// TV Program
        /// </summary>
        [EnumMember]
        TV = 6,
        /// <summary>
        /// Remote Mic Program
        /// </summary>
        [EnumMember]
        RemoteMic1 = 7,
        /// <summary>
        /// DAI and Mic Program
        /// </summary>
        [EnumMember]
        DAIAndMic = 8,
        /// <summary>
        /// DAI Program
        /// </summary>
        [EnumMember]
        DAI = 9,
        /// <summary>
        /// DAI Shadow - used during read-in, always equal to the P1 program instead of DAI.
        /// </summary>
        [EnumMember]
        DAIShadow = 10,

        // Other names the callers use for the same values.
        Program1 = P1,
        Program2 = P2,
        Program3 = P3,
        Program4 = P4,
        Manual = P1,
        _1 = P1,
        A = P1,
        // Names other callers use
        HiProg1 = P1,
        HiProg2 = P2,
        HiProg3 = P3,
        HiProg4 = P4,
        ProgramOne = P1,
        ProgramTwo = P2,
        ProgramThree = P3,
        NormalPresumed = P4,
        X1 = P1,
        X2 = P2,
        X3 = P3,
        X4 = P4,
        // Names other callers use
        ProgramA = P1,
        Normal = P1,
        RemoteMic = RemoteMic1,
        Tv = TV,
        TVBox = TV,
        // Names other callers use
        General = P1,
        ProgramTv = TV,
        OneTouch = RemoteMic1,
        PT5 = 11,
        PT6 = 12,
        Shadow = 13,
        None = -1,
        // Names other callers use
        P5 = PT5,
        P6 = PT6,
        P7 = 14,
        P8 = 15,
        One = P1,
        Four = P4,
        Fm = 16,
        AutoPhoneSlot = 17,
        D = P4,
        // Names other callers use
        Program5 = P5,
        Program7 = P7,
        Program8 = P8,
        Program9 = 18,
        Program10 = 19,
        Program6 = P6,
        P9 = Program9,
        P10 = Program10,
        MainProgram = P1,
        // The user programs are the first four programs (190's acoustics manager and 227's HAL program names read them so).
        User1 = P1,
        User2 = P2,
        User3 = P3,
        User4 = P4,
        // Names the transfer settings engine (275) uses: the master program is P1, the user programs follow it.
        MasterProgram = P1,
        UserProgram = P2,
        UserProgram2 = P3,
        UserProgram3 = P4,
        AutoPhone = Autophone,
        // The autophone base trimmer's value when no phone program is assigned; Off: the transfer map's first entry, the master program (275); no program (side-wide settings).
        Universal = 27,
        Off = P1,
        NoProgram = 29,
        // Names callers use
        AllSounds = P1,
        NormalProgram = P1,
        InitialProgram = P1,
        Auditorium = P2,
        Phone = Autophone,
        ShadowInherit = AutophoneShadow,
        DAIShadowInherit = DAIShadow,
        Quiet = 30,
        // Names callers use
        ProgramPhone = Autophone,
        ProgramP2 = 50,
        ProgramP3 = 51,
        ProgramP4 = 52,
        ProgramMusic = 53,
        ProgramTinnitus = 54,
        ProgramFocus = 55,
        autophone = Autophone,
        shadow_autophone = AutophoneShadow,
        Home = 59,
        Default = P1,
        // Names 214's AutoFit half uses.
        [EnumMember] AutoFit = P1,
    }

    /// <summary>
    /// Enum used to specify the internal data object flush status.
    /// </summary>
    [DataContract]
    public enum FlushStatus
    {
        /// <summary>
        /// No internal data flush needed/pending/in progress/...
        /// </summary>
        [EnumMember]
        NotNeeded,

        /// <summary>
        /// There are pending flush data but the flushing process is not started.
        /// </summary>
        [EnumMember]
        Pending,

        /// <summary>
        /// Flushing process in progress.
        /// </summary>
        [EnumMember]
        InProgress,

        /// <summary>
        /// There is flushing process in progress and new pending ones.
        /// </summary>
        [EnumMember]
        InProgressAndPending,
        FlushNone = NotNeeded,
        FlushToDevice = Pending,
        FlushOngoing = InProgress,
        FlushAgain = InProgressAndPending,
        // The names the connect status (211) reads the flush states by; a side whose connection was reset is not connected.
        FlushingDone = NotNeeded,
        FlushingInProgress = InProgress,
        FlushingNotStarted = Pending,
        NotConnected = 4,
        Unknown = NotConnected
    }

    /// <summary>
    /// Enum used to specify the different formats
    /// </summary>
    [DataContract]
    public enum FastViewFormat
    {
        /// <summary>
        /// No format
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// Pdf Format.
        /// </summary>
        [EnumMember]
        Pdf,

        /// <summary>
        /// Rtf Format.
        /// </summary>
        [EnumMember]
        Rtf,

        /// <summary>
        /// Jpg Format.
        /// </summary>
        [EnumMember]
        Jpg,
        CsvLF = 4
    }

    /// <summary>
    /// Enum used to specify simulation type.
    /// </summary>
    [DataContract]
    public enum SimulationEnvironmentType
    {
        /// <summary>
        /// No simulation type defined
        /// </summary>
        [EnumMember]
        Undefined,

        /// <summary>
        /// Testbox 711
        /// </summary>
        [EnumMember]
        Testbox711,

        /// <summary>
        /// Testbox 2cc
        /// </summary>
        [EnumMember]
        Testbox2cc,

        /// <summary>
        /// KEMAR 711
        /// </summary>
        [EnumMember]
        Kemar711,

        /// <summary>
        /// Insitu
        /// </summary>
        [EnumMember]
        Insitu,

        /// <summary>
        /// KEMAR 711 Occluded
        /// </summary>
        [EnumMember]
        Kemar711Occluded,

        /// <summary>
        /// Audiometry Equivalent
        /// </summary>
        [EnumMember]
        AudiometryEquivalentAdult,

        /// <summary>
        /// Skull Simulator
        /// </summary>
        [EnumMember]
        SkullSimulator,

        /// <summary>
        /// Insitu Aided BC
        /// </summary>
        [EnumMember]
        InsituAidedBC,

        /// <summary>
        /// Audiometry BC
        /// </summary>
        [EnumMember]
        AudiometryBC,

        /// <summary>
        /// Insitu Internal
        /// </summary>
        [EnumMember]
        InsituInternal,
        // Names other callers use
        Field,
        Coupler,
        // Names other callers use
        EarMold = 13,
        Coupler2cc = Testbox2cc,
        InsituConstantsHigh = 14,
        Free = Field,
        FreeFieldDefaultDistance = 40,
        Ear = Insitu,
        Booth = 41,
        LongTimeAveragedHoldingChamberOutput = Testbox2cc,
        MicrophoneInletToHAReceiver = 42,
        // Names callers use
        EstimatedInsitu = Insitu,
        AudiometricZero = 43,
        SpectacleReal = 44,
        WorldHeadAnechoicSimple = 45,
        _0sizeCylinderOpenNotch = 46,
        // Names callers use
        FreeField = Field,
        EarSimulator = Kemar711,
        Aided = 47,
        Unaided = 48,
        Ig = 49,
        Core = 50,
        // Names callers use
        Neutral_OneLevel = 100,
        FieldStudy = 101,
        ZC_Mic = 102,
        // Names 214's AutoFit half uses.
        [EnumMember] Fitting = 200, [EnumMember] Reag = 201, [EnumMember] ReferenceEarSimulatorWithTransposition = 202,
    }

    /// <summary>
    /// Enum used to specify the participant.
    /// </summary>
    public enum Participant
    {
        /// <summary>
        /// Hearing Care Professional
        /// </summary>
        Hcp,

        /// <summary>
        /// End User
        /// </summary>
        EndUser,

        // Another name the callers use for the same value (the end user's side of remote assistance).
        Hal = EndUser
    }

    /// <summary>
    /// Enum used to specify the release package checking policy for the merging of FittingData and for the upgrade
    /// </summary>
    public enum ReleasePackageCheckPolicy
    {
        /// <summary>
        /// equal: release packages should be the same
        /// </summary>
        Equal,

        /// <summary>
        /// ignore: release packages don't matter
        /// </summary>
        Ignore,

        /// <summary>
        /// Target in the the other selection is allowed to have higher version
        /// </summary>
        AllowHigherVersionInOtherSelection,
        IgnoreReleasePackage = Ignore,
        RemovableSpeakerAsUmbrella = Equal,
        // Names callers use
        MajorAndMinor = Equal,
        OnlyMajor = 10,
        DoNotCheckReleasePackage = Ignore
    }

    /// <summary>
    /// Enum used to specify the power category
    /// </summary>
    public enum PowerCategory
    {
        /// <summary>
        /// Unknown power category
        /// </summary>
        Unknown,

        /// <summary>
        /// Non-power power category
        /// </summary>
        NonPower,

        /// <summary>
        /// Power power category
        /// </summary>
        Power,

        /// <summary>
        /// Power plus power category
        /// </summary>
        PowerPlus,

        /// <summary>
        /// Super power power category
        /// </summary>
        SuperPower,

        /// <summary>
        /// Ultra power power category
        /// </summary>
        UltraPower,
        // Names callers use
        LessOrEqual70dB = NonPower,
        GreaterThan70dB_UpTo85dB = Power,
        GreaterThan85dB = PowerPlus,
        P1 = NonPower,
    }
}
