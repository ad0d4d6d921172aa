using System;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Access to AudibleIndicators data
    /// </summary>
    public static class AudibleIndicatorsHelper
    {
        /// <summary>
        /// Is the audible indicators feature supported on the fitting gateway?
        /// </summary>
        /// <param name="version">version to check</param>
        /// <returns>true of the version supports</returns>
        public static bool InstrumentGenerationSupportsAudibleIndicatorsOnSEUS(this Version version)
        {
            // Versions from 7.2 upward pass. Version components left unset count as lower, so new
            // Version(7, 2, 0) compares greater than new Version(7, 2). A null version makes the
            // comparison return false.
            return version >= new Version(7, 2);
        }
    }
}
