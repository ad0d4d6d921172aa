namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Enumeration of autofit procedures,that may be used by program.
    /// </summary>
    public enum AutoFitProcedure
    {
        /// <summary>
        /// Autofit procedure performing insertion gain measurement.
        /// </summary>
        InsertionGain = 0,

        /// <summary>
        /// Autofit speechmapping
        /// </summary>
        Speechmapping = 1,
    }
}
