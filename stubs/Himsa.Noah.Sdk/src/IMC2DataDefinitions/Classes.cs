// Stand-in for the HIMSA Noah SDK (Himsa.IMC2.DataDefinitions): the IMC2 data classes the proxy's serialization binder allows; members are added as code uses them.
using System;

namespace Himsa.IMC2.DataDefinitions
{
    [Serializable]
    public class ShowModuleEX
    {
    }

    [Serializable]
    public class SignalProperty
    {
    }

    [Serializable]
    public class MeasurementConditions
    {
    }

    [Serializable]
    public class TargetConditions
    {
    }

    [Serializable]
    public class TargetCurve
    {
    }

    [Serializable]
    public class MeasurementTypes
    {
    }

    [Serializable]
    public class ProbeCalibration
    {
    }

    [Serializable]
    public class PrepareSystem
    {
    }

    [Serializable]
    public class ShowModule
    {
    }

    [Serializable]
    public class SoundLevel
    {
    }

    [Serializable]
    public class DataReady
    {
    }

    [Serializable]
    public class TargetData
    {
    }

    [Serializable]
    public class ErrorInfo
    {
    }

    [Serializable]
    public class TargetPoint
    {
    }

    [Serializable]
    public class MeasurementPoint
    {
    }

    [Serializable]
    public class ClearCurves
    {
    }

    [Serializable]
    public class CouplerCodes
    {
    }

    [Serializable]
    public class SignalProperties
    {
    }
}
