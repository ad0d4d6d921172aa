// Stand-in for the HIMSA Noah SDK (Himsa.IMC2.DataDefinitions): the IMC2 data classes the proxy's serialization binder allows; members are added as code uses them.
using System;

namespace Himsa.IMC2.DataDefinitions
{
    [Serializable]
    public struct ShowModuleEX
    {
        public ShowMode ShowMode;
        public IntPtr ClientWindowHandle;
    }

    [Serializable]
    public struct SignalProperty
    {
        public string SignalName;
        public TSignalType SignalType;
        public int FrequencyMin;
        public int FrequencyMax;
        public int LevelSplMin;
        public int LevelSplMax;
        public int RMSValue;
        public MeasurementPoint[] FrequencySpectrum;
    }

    [Serializable]
    public struct MeasurementConditions
    {
        public int AveragingTime;
        public TAveragingType AveragingType;
        public TCouplerAdapter CouplerAdapter;
        public TCouplerType CouplerType;
        public TEarPiece EarPiece;
        public int FreeFieldAngle;
        public TMeasurementIdentification MeasurementIdentification;
        public TMLECorrection MLECorrection;
        public int[] Percentiles;
        public TReferenceMicrophonePosition ReferenceMicrophonePostion;
        public TSide Side;
        public int SignalDuration;
        public int[] SignalFrequencyRange;
        public int SignalLevel;
        public TSignalType SignalType;
        public string TransducerId;
        public TTransducerType TransducerType;
        public TVocalEffort VocalEffort;
        public TMeasurementResolution MeasurementResolution;
    }

    [Serializable]
    public struct TargetConditions
    {
        public int CurveIndex;
        public TSide Side;
        public TFittingRule CalculationRule;
        public TCurveTypeCode CurveTypeCode;
    }

    [Serializable]
    public struct TargetCurve
    {
        public TargetConditions TargetConditions;
        public TargetPoint[] TargetPoints;
    }

    [Serializable]
    public struct MeasurementTypes
    {
        public int[] MeasTypes;
    }

    [Serializable]
    public struct ProbeCalibration
    {
        public TSide Side;
        public ShowMode UIStatus;
    }

    [Serializable]
    public struct PrepareSystem
    {
        public SubSystemPrepareSystem SubSystem;
        public ShowModePrepareSystem UIStatus;
    }

    [Serializable]
    public class ShowModule
    {
    }

    [Serializable]
    public struct SoundLevel
    {
        public TSide Side;
        public MeasurementPoint[] MeasurePoints;
    }

    [Serializable]
    public struct DataReady
    {
        public DataReadyType Status;
        public string StatusText;
        public TSide Side;
        public MeasurementPoint[] Data;
    }

    [Serializable]
    public class TargetData
    {
    }

    [Serializable]
    public struct ErrorInfo
    {
        public IMCErrorType ErrorType;
        public string StatusText;
    }

    [Serializable]
    public struct TargetPoint
    {
        public int Frequency;
        public decimal Stimulus;
        public decimal Response;
        public decimal InsertionGain;
    }

    [Serializable]
    public struct MeasurementPoint
    {
        public int Frequency;
        public decimal Input;
        public decimal Output;
        public decimal InsertionGain;
        public decimal Percentile1;
        public decimal Percentile2;
        public decimal Percentile3;
        public TPointStatus Status;
    }

    [Serializable]
    public class ClearCurves
    {
    }

    [Serializable]
    public struct CouplerCodes
    {
        public int[] Codes;
    }

    [Serializable]
    public class SignalProperties
    {
        public SignalProperty[] Properties;
    }
}
