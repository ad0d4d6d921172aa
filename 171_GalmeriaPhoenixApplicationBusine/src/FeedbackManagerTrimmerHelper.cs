using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Helper class for FeedbackManager trimmers.
    /// </summary>
    public static class FeedbackManagerTrimmerHelper
    {
        /// <summary>
        /// The constant's name does not match its value; the value is the one used for matching.
        /// </summary>
        private const string AntifeedbackNotchDepthTrimmerName = "AntiFeedbackFMSwitch";
        /// <summary>
        /// Tries to get a side trimmer for a specified <see cref="StrictSide"/> and trimmer name. If <see cref="StrictSide"/> is Left or Right, return those trimmers
        /// If it's None, one cannot tell which trimmer belongs to which <see cref="StrictSide"/>
        /// </summary>
        /// <param name="trimmers">Source trimmers to look through.</param>
        /// <param name="side">The side for which to retrieve the trimmer.</param>
        /// <param name="programSlot">programSlot where the trimmer lives.</param>
        /// <returns>A matching <see cref="Trimmer"/>, or null if there is no matching trimmer.</returns>
        public static Trimmer TryGetSideTrimmer(
            IEnumerable<Trimmer> trimmers,
            StrictSide side,
            ProgramSlot programSlot)
        {
            // Matches on side, program slot, the "AntiFeedback" unit and this one trimmer name.
            return trimmers.FirstOrDefault(trimmer => TrimmerPath.IsMatchingTrimmerPath(
                trimmer.Path,
                side,
                programSlot,
                "AntiFeedback",
                AntifeedbackNotchDepthTrimmerName));
        }
    }
}
