using Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Provides access to Real Ear measurements and measurement results.
    /// </summary>
    public class MeasurementData
    {
        /// <summary>
        /// Gets or sets the measurements.
        /// </summary>
        public MeasurementResponse[] MeasurementResponses { get; set; }
        /// <summary>
        /// Gets or sets the measurement results.
        /// </summary>
        public VerifitMeasurementResult[] MeasurementResults { get; set; }
    }
}
