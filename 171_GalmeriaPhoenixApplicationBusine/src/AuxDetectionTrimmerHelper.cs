using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Helper class for AuxDetection trimmers.
    /// </summary>
    public static class AuxDetectionTrimmerHelper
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
            // Delegates to the shared lookup with the unit fixed to "AuxDetection".
            return TrimmerHelper.TryGetSideTrimmer(trimmers, side, "AuxDetection", trimmerName);
        }

        /// <summary>
        /// Contains auto phone program trimmer.
        /// </summary>
        /// <param name="trimmerPath">Trimmer path.</param>
        /// <returns><see cref="bool"/> value of autophone program trimmer.</returns>
        public static bool ContainsAutoPhoneProgramTrimmer(string[] trimmerPath)
        {
            // Matches on unit and name only, so a path on any side or program slot counts. An
            // empty array returns false.
            return trimmerPath.Any(p
                => TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "AuxDetection" &&
                   TrimmerPath.GetPart(p, TrimmerPathKey.Name) == "AutoPhoneProgram");
        }
    }
}
