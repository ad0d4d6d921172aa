using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Enumeration of acoustical unit as used in libPhoenix
    /// </summary>
    [DataContract]
    public enum AcousticalUnit
    {
        /// <summary>
        /// The numeric values are part of the contract; changing them alters how stored or
        /// exchanged values are read.
        /// </summary>
        [EnumMember]
        Undefined = 0,

        [EnumMember]
        DBSPL = 1,

        [EnumMember]
        DBGain = 2,

        [EnumMember]
        DBHL = 3,

        [EnumMember]
        DBuN = 4,
        // Names other callers use
        DecibelsSoundPressureLevel = DBSPL,
        Linear = 5,
        DbFsPc = 6,
        // Names other callers use
        dBSPL = DBSPL,
        dBuN = DBuN,
        DbHl = DBHL,
        Dbspl = DBSPL,
        dB = DBGain,
        Dbfs = 40,
        SoundPressureLevel = DBSPL,
        Dbvs = DBuN,
        // Names callers use
        DbHL = DBHL,
        DbSpl = DBSPL,
        dB_SPL = DBSPL,
        ft66 = 42,
        // Names callers use
        Db = DBGain,
        DecibelGain = DBGain,
        Decibel = DBGain,
        Spl = DBSPL,
        DecibelSpl = DBSPL,
        // Names callers use
        IEC = 100,
        DB_HL_Fid = 101,
        DB_HL_FidNeutral = 102,
        // Names 214's AutoFit half uses.
        DecibelSoundPressureLevel = DBSPL,
    }

    /// <summary>
    /// Enumeration of acoustical transfer functions used in
    /// Phoenix, not all are used for all instruments
    /// </summary>
    [DataContract]
    public enum AcousticalTransferFunctionName
    {
        /// <summary>
        /// Values run from 0 to 13 without gaps; append new names instead of renumbering.
        /// </summary>
        [EnumMember]
        Undefined = 0,

        [EnumMember]
        HiGain711 = 1,

        [EnumMember]
        VentGain = 2,

        [EnumMember]
        UnaidedGain = 3,

        [EnumMember]
        AidedGain = 4,

        [EnumMember]
        InputGain = 5,

        [EnumMember]
        OutputGain = 6,

        [EnumMember]
        InsertionGain = 7,

        [EnumMember]
        RemReferenceGain = 8,

        [EnumMember]
        RemUnaidedMainGain = 9,

        [EnumMember]
        RemAidedMainGain = 10,

        [EnumMember]
        UnaidedReferenceGain = 11,

        [EnumMember]
        UnaidedMainGain = 12,

        [EnumMember]
        ModelCorrection = 13,
        // Names other callers use
        ReverseUnaidedMeasuredSpeechReception,
        // Names callers use
        Gain = 60,
        InsituToIlm = 61,
        // Names callers use
        UndefinedName = Undefined,
        InsGain = InsertionGain,
        RealEarUnaidedGain = 62,
        ReGain = AidedGain,
        // Names callers use
        Aided = AidedGain,
        Insertion = InsertionGain,
        Vent = VentGain,
        Unaided = UnaidedGain,
        Out = OutputGain,
        RemReferenceTransferFunction = RemReferenceGain,
        TransferTo711 = 100,
        TransferToHi = 101,
        RemUnaidedMainRemReference = 102,
        RemAidedMainRemReference = 103,
        SPLSourceOutputGain = 104,
        // Names 214's AutoFit half uses.
        [EnumMember] IsolatedGain = InsertionGain,
    }

    /// <summary>
    /// Enumeration of acoustical signals used in
    /// Phoenix, not all are used for all instruments
    /// </summary>
    [DataContract]
    public enum AcousticalSignalName
    {
        /// <summary>
        /// Undefined is 0, so an unset field deserializes to Undefined.
        /// </summary>
        [EnumMember]
        Undefined = 0,

        [EnumMember]
        Input = 1,

        [EnumMember]
        HiInput711 = 2,

        [EnumMember]
        HiOutput711 = 3,

        [EnumMember]
        OutputHi = 4,

        [EnumMember]
        OutputAided = 5,

        [EnumMember]
        OutputUnaided = 6,

        [EnumMember]
        OutputVent = 7,

        [EnumMember]
        RemReference = 8,

        [EnumMember]
        UnaidedReference = 9,

        [EnumMember]
        OutputCombined = 10,
        // Names other callers use
        RemTarget,
        RealTimeOutputUsedForSpeechmapping,
        RealEarInputMainSpeechReceptionHearingAid,
        RealEarUnaidedMeasuredSpeechReceptionNoHeadphone,
        PostGainMicSignal,
        // Names other callers use
        HiEarOutput = 16,
        EarOutput2cc = 17,
        DesiredMainSignal = 18,
        TinnitusSignal = 19,
        TransducerPressure = 40,
        HIInputLevel = 41,
        HIExternalSoundPressureOrForceLevel = 42,
        HearingLevel = 43,
        EarInputPressure = 44,
        // Names callers use
        Spectrum = 60,
        TotalOutputComponent = 61,
        GainplusLoss = 62,
        HearingThreshold = 63,
        // Names callers use
        UndefinedName = Undefined,
        Unaided = OutputUnaided,
        SoundPressureAtHearingInstrumentInput = HIInputLevel,
        OutputAcousticalDomain = Input,
        RealEarInsertionGainForTargetMatching = 65,
        InsituStimulus = 66,
        Dynamic = 67,
        SoundPressureAtEardrum = 68,
        KsOutput = OutputAided,
        // Names callers use
        Output711 = HiOutput711,
        REMReference = RemReference,
        InputUnaided = Input,
        InputHi = 101,
        Output1 = 102,
        VentChannelResponse = 103,
        Input2C = 104,
        Input2D = Input,
        AidedOutput2EarDrum = 106,
        // Names 214's AutoFit half uses.
        [EnumMember] RetrospectiveTarget = Input, [EnumMember] HearingInstrumentInput = 201,
    }

    /// <summary>
    /// Enumeration of acoustic types in connection with real ear measurements
    /// </summary>
    [DataContract]
    public enum AcousticType
    {
        /// <summary>
        /// Hook measurement of Hearing Instrument without earpiece
        /// </summary>
        [EnumMember]
        Hook = 0,
        /// <summary>
        /// Measurement of Hearing Instrument with earpiece in customers ear
        /// </summary>
        [EnumMember]
        Earpiece = 1,
        /// <summary>
        /// Measurement of Hearing Instrument with tubing in customers ear
        /// </summary>
        [EnumMember]
        Tubing = 2,
        /// <summary>
        /// Measurement for vent
        /// </summary>
        [EnumMember]
        Vent = 3,
        /// <summary>
        /// Measurement attachment method
        /// </summary>
        [EnumMember]
        AttachmentMethod = 4,
        Receiver = 5
    }
}
