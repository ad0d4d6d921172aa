namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Supported RECD sources
    /// </summary>
    public enum RECDSource
    {
        /// <summary>
        /// Verifit measured
        /// </summary>
        VerifitMeasured,

        /// <summary>
        /// Verifit predicted
        /// </summary>
        VerifitPredicted,

        /// <summary>
        /// Selected from fitting application
        /// </summary>
        FittingApplication,
        Verifit = VerifitMeasured,
        PhoenixLiveMeasurement = FittingApplication,
        ClientMeasurement = 3,
        NotApplicable = 4,
        // 174's Verifit configurator has the device measure the RECD (291's RECDSource: Measured = VerifitMeasured)
        Measure = VerifitMeasured
    }
}
