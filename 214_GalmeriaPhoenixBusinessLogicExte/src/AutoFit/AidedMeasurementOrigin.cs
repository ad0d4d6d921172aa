namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    /// <summary>
    /// Enum representing the origin of an aided measurement in the AutoFit adjustment process.
    /// </summary>
    public enum AidedMeasurementOrigin
    {
        /// <summary>
        /// No origin has been set for the measurement.
        /// </summary>
        None,

        Manual,

        BeforeAdjustment,

        AfterAdjustment,

        /// <summary>
        /// An after-adjustment result carried over from an earlier adjustment round.
        /// </summary>
        PreviousAfterAdjustment
    }
}
