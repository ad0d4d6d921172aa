namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// Steps are listed in wizard order.
    /// </summary>
    public enum AutoFitStep
    {
        /// <summary>
        /// Setup is 0, the default value.
        /// </summary>
        Setup,
        Calibration,
        Unaided,
        Recd,
        Aided,
        Finish
    }
}
