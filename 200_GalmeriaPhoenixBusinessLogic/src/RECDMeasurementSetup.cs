namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The coupling used to measure the real-ear-to-coupler difference.
/// </summary>
public enum RECDMeasurementSetup
{
    BTE,
    BTEFoamPlug,
    BTEOwnMould,
    Earmold_Closed,
    Earmold_Open,
    FoamPlugCoupler,
    Foamtip_Closed,
    Foamtip_Open,
    ITEFoamPlug,
    ITEOwnMould,
    Selection,
    Unknown,
}
