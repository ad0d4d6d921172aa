/*
 * Kinds of measurement: calibration, unaided, manual, and aided before or after adjustment.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public enum MeasurementType
    {
        Calibration,
        Unaided,
        Manual,
        AidedBeforeAdjustment,
        AidedAfterAdjustment,
    }
}
