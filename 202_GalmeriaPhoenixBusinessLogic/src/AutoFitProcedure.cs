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
        // Names 214's AutoFit half uses.
        FirFit = 200, NALNL2 = 201, AutoRECD = 202, Usp = 203, REMDirect = 204, Reag = 205, Default = 206, AutoFit = 207, REMInSitu = 209,
    }
}
