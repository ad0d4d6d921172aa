using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Helper class for AdaptationManager trimmers.
    /// </summary>
    public static class AdaptationManagerTrimmerHelper
    {
        /// <summary>
        /// Tries to get a side trimmer for a specified <see cref="StrictSide"/> and trimmer name.
        /// </summary>
        /// <param name="trimmers">Source trimmers to look through.</param>
        /// <param name="side">The side for which to retrieve the trimmer.</param>
        /// <param name="trimmerName">Name of the trimmer.</param>
        /// <returns>A matching <see cref="BusinessLogic.TrimmerManager.Trimmer"/>, or null if there is no matching trimmer.</returns>
        public static BusinessLogic.TrimmerManager.Trimmer TryGetSideTrimmer(
            IEnumerable<BusinessLogic.TrimmerManager.Trimmer> trimmers,
            StrictSide side,
            string trimmerName)
        {
            // Delegates to the shared lookup with the unit fixed to "AdaptationManager".
            return TrimmerHelper.TryGetSideTrimmer(trimmers, side, "AdaptationManager", trimmerName);
        }
    }
}
