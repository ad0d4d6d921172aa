namespace Galmeria.Phoenix.BusinessLogic.AutoFit
{
    /// <summary>
    /// Part of the AutoFit procedure. Indicates if there are any discrepancies between the fitting suggestion from
    /// the HI software and what the provider would expect to set for the patient. If so, the provider can supply
    /// feedback to the service provider.
    /// </summary>
    public enum GainAdjustmentWarning
    {
        /// <summary>
        /// Indicates that gain adjustments are presented because of a pinched tube (squeeze during verification)
        /// </summary>
        PinchedTube,
        /// <summary>
        /// Indicates that gain adjustments are presented because of possible effect of real ears vs. 2cc coupler)
        /// </summary>
        HighFrequencyHighGainAdjustment,
        HighFrequencyIssues = HighFrequencyHighGainAdjustment,
        Occurred = 2,
        // Names 214's AutoFit half uses.
        HighFrequencyHighAdjustment = HighFrequencyHighGainAdjustment,
    }
}
