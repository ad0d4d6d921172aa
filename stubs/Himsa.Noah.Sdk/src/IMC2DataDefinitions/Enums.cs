// Stand-in for the HIMSA Noah SDK (Himsa.IMC2.DataDefinitions): the IMC2 enumerations the proxy's serialization binder allows; members are added as code uses them.
namespace Himsa.IMC2.DataDefinitions
{
    public enum IMCCommandEnum
    {
    }

    public enum IMC2RetParam
    {
    }

    public enum TPointStatus
    {
    }

    public enum TFittingRule
    {
    }

    public enum IMC2CmdParamProtocolNo
    {
    }

    public enum ShowMode
    {
    }

    public enum SubSystemPrepareSystem
    {
    }

    public enum ShowModePrepareSystem
    {
    }

    public enum ModulePosition
    {
    }

    public enum TSignalType
    {
    }

    public enum TVocalEffort
    {
    }

    public enum TAveragingType
    {
    }

    public enum TSide
    {
    }

    public enum TMLECorrection
    {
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
    }

    public enum TCouplerType
    {
    }

    public enum TCouplerAdapter
    {
    }

    public enum TEarPiece
    {
    }

    public enum TTransducerType
    {
    }

    public enum TSignalOutput
    {
    }

    public enum TReferenceMicrophonePosition
    {
    }

    public enum TCurveTypeCode
    {
    }

    public enum THearingAidType
    {
    }

    public enum IMCErrorType
    {
    }

    public enum DataReadyType
    {
    }

    public enum TargetEventType
    {
    }

    public enum TMeasurementResolution
    {
    }

    public enum TMeasurementIdentification
    {
    }
}
