namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Where real-ear data come from.
/// </summary>
public enum RealEarDataOrigin
{
    BasedOnVAC_AgeDependent,
    Combined,
    Computed,
    DefaultTable,
    Manual,
    ManualMeasurement,
    ManufacturerDefaultValuesRecd,
    Measured,
    None,
    NotMeasured,
    Predicted,
    PredictedFromNalNl2,
    Provider,
    RECD,
    Rem,
    RemInSitu,
    Synthetic,
    Undefined,
    Unknown,
    UnknownOrigin,
}
