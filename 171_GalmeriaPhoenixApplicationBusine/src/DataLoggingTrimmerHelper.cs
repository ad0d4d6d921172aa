using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Helper class for DataLoggingAndLearning trimmers.
    /// </summary>
    public static class DataLoggingTrimmerHelper
    {
        /// <summary>
        /// Tries to get a side trimmer for a specified <see cref="StrictSide"/> and trimmer name.
        /// </summary>
        /// <param name="trimmers">Source trimmers to look through.</param>
        /// <param name="side">The side for which to retrieve the trimmer.</param>
        /// <param name="trimmerName">Name of the trimmer.</param>
        /// <returns>A matching <see cref="Trimmer"/>, or null if there is no matching trimmer.</returns>
        public static Trimmer TryGetSideTrimmer(
            IEnumerable<Trimmer> trimmers,
            StrictSide side,
            string trimmerName)
        {
            // Returns the first trimmer matching the side, the "DataLoggingAndLearning" unit and
            // the name, or null.
            return trimmers.FirstOrDefault(trimmer => TrimmerPath.IsMatchingTrimmerPath(
                trimmer.Path,
                side,
                "DataLoggingAndLearning",
                trimmerName));
        }
        /// <summary>
        /// Extract DataLogging enablement trimmer value 
        /// </summary>
        /// <param name="trimmer">The trimmer</param>
        /// <param name="logging">The logging service for warning about missing trimmer name</param>
        /// <returns>True for enabled, false otherwise</returns>
        public static bool ExtractBooleanTrimmerValue(Trimmer trimmer, ILogging logging)
        {
            // A missing trimmer is read as disabled.
            if (trimmer == null)
            {
                return false;
            }

            // Only the "DataLoggingOnOff" trimmer is read; any other trimmer passed in logs a
            // warning and reads as disabled.
            if (TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Name) == "DataLoggingOnOff")
            {
                // Only the exact, case-sensitive value "Enable" counts as enabled.
                return trimmer.Value == "Enable";
            }
            else
            {
                // The logging argument may be null; the warning is then skipped.
                logging?.Warn("Missing trimmer name in DataLoggingAndLearning unit.");
                return false;
            }
        }
        
    }
}
