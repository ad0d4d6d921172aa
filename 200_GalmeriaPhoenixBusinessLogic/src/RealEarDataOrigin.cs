namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Where real-ear data come from. Predicted (0) is what new and unset real-ear data hold: nothing measured, the
/// prediction is used; DefaultTable is 1, the origin the real-ear data block writes for a side without a curve.
/// </summary>
public enum RealEarDataOrigin
{
    Predicted,
    DefaultTable,
    BasedOnVAC_AgeDependent,
    Combined,
    Computed,
    Manual,
    ManualMeasurement,
    ManufacturerDefaultValuesRecd,
    Measured,
    None,
    NotMeasured,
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
