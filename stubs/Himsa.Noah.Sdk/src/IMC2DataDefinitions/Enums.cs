// Stand-in for the HIMSA Noah SDK (Himsa.IMC2.DataDefinitions): the IMC2 enumerations the proxy's serialization binder allows; members are added as code uses them.
namespace Himsa.IMC2.DataDefinitions
{
    public enum IMCCommandEnum
    {
        MaxSoundLevel = 0, GetCSignals = 1, GetCCouplerCodes = 2, GetCMeasTypes = 3, ProtocolVersionNumber = 4, ShowModule = 5, MeasConds = 6, Comment = 7, Measurement = 8, Curve = 9, Curves = 10, ShowSide = 11, PerformEqualization = 12, PrepareSystem = 13, MeasurementStart = 14, StoreData = 15, MeasurementStop = 16, SuppressEqualization = 17, CustomCommands = 18
    }

    public enum IMC2RetParam
    {
        Success_0 = 0, OK = Success_0, Ok = Success_0, Success = Success_0, NotSupported_2 = 2, Aborted = 3, Busy, CommunicationFatal, DataIsStored, Error, ErrorInFullUIMode, IMC2Error, IMCErrorSyntax, IMCFatal, OtherError, PerformingAllCommands
    }

    public enum TPointStatus
    {
        Valid = 0
    }

    public enum TFittingRule
    {
        cfNL1 = 0, cfNL2 = 1, cfDSLi = 2, cfUndefined = 3
    }

    public enum IMC2CmdParamProtocolNo
    {
        ProtocolVersion102 = 0
    }

    public enum ShowMode
    {
        ShowNothing = 0, ShowMode1 = 1, Noah4RemFull = 2, NoWindow = 3, StandaloneRemHidden = 4
    }

    public enum SubSystemPrepareSystem
    {
        prsFreeField = 0, prsEarClosed = 1
    }

    public enum ShowModePrepareSystem
    {
        PartialScreen = 0
    }

    public enum ModulePosition
    {
    }

    public enum TSignalType
    {
        ShapedNoise = 0, Tone = 1, Unknown = 2, REAR_SPEECH = 3
    }

    public enum TVocalEffort
    {
        VocalOff = 0, VocalOn = 1
    }

    public enum TAveragingType
    {
        REAR_Spch = 0, REAR_Default = 1
    }

    public enum TSide
    {
        rlLeft = 0, rlRight = 1, rlLR = 2, LEFT = rlLeft, Left = rlLeft, tsLeftSide = rlLeft, RIGHT = rlRight, Right = rlRight, tsRightSide = rlRight, BOTH_SIDES = rlLR, Both = rlLR, tsBothSide = rlLR
    }

    public enum TMLECorrection
    {
        MLECorrectionOff = 0
    }

    public enum TMeasurementType
    {
    }

    public enum TSignalLevel
    {
    }

    public enum TMeasurementMode
    {
    }

    public enum TMeasurementCalibrationMode
    {
        mcmNormal = 0, mcmForceCalib = 1
    }

    public enum TCouplerType
    {
        IEC_0 = 0, RealEar_1 = 1, EarSimulator_3 = 3
    }

    public enum TCouplerAdapter
    {
        AdapterOff = 0
    }

    public enum TEarPiece
    {
        EarPieceOff = 0
    }

    public enum TTransducerType
    {
        NoTransducer = 0
    }

    public enum TSignalOutput
    {
    }

    public enum TReferenceMicrophonePosition
    {
        RefMicOff = 0
    }

    public enum TCurveTypeCode
    {
        RECD = 0, Response = 1
    }

    public enum THearingAidType
    {
    }

    public enum IMCErrorType
    {
        IMC2CustomCommandError = 0, BadReference = 1, TargetLimit = 2, NotEnoughTimeForRecording = 3, NSPServiceErrorBuzzTone = 4, NSPSystemNotCalibrated = 5, NSPServiceErrorNoTone = 6, EmptyResult = 7, SystemError = 8, UnableToStartNSPMeas = 9, NoProbeSwitch = 10, BadCableConfigNSPMeas = 11, SignalConfigError = 12, NoDataError = 13, ConnectionError = 14, IMC2InitialImcError = 15
    }

    public enum DataReadyType
    {
        DataError = 0, MeasurementEnded = 1, NewCurveReady = 2, HeartbeatOccurred = 3, ExternalEvent = 4, PrepareSystemEnded = 5, EqualizationEnded = 6, TubeCalibrationEnded = 7
    }

    public enum TargetEventType
    {
    }

    public enum TMeasurementResolution
    {
        ResolutionNone400 = 0
    }

    public enum TMeasurementIdentification
    {
        RECD = 0, Automatic = 1, Reference = 2, MPO = 3, MeasurementTypeLevel = 4
    }
}
