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
        ClientMeasurement = 3,
        NotApplicable = 4,
    }
}
