/*
 * Tags for the instrument snapshots IHearingInstrumentDataAccessor takes and restores.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public enum SnapshotType
    {
        AutoFitInit,
        AfterAutomaticMeasurement,
        AfterManualMeasurement
    }
}
