namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// How a measurement was made.
/// </summary>
public enum MeasurementMethod
{
    APTP,
    AcousticImmittance,
    AnechoicChamber,
    AutoFit,
    EarSimulator,
    External,
    FittingRange,
    HIFit,
    OnEar,
    Pwt,
    RECUM,
    REM,
    RealEar,
    Room,
    TestBox,
    Unknown,
    VC,
}
