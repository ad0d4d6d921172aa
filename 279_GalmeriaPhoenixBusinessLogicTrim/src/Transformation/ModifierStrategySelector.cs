/*
 * Picks a modifier strategy by scanning the list in order and returning the first one whose key
 * equals the requested value. If none matches, it logs an error and returns the first Legacy
 * strategy. If there is no Legacy strategy either, it throws NotSupportedException with the same
 * message.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using static System.FormattableString;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Selector returning the stategy depending on FeedbackLimitProgramData.ModifierStrategy
    /// </summary>
    internal static class ModifierStrategySelector
    {
        /// <summary>
        /// List order decides which strategy wins when several share a key.
        /// </summary>
        public static IModifierStrategy Select(IReadOnlyList<IModifierStrategy> allStrategies, FeedbackLimitProgramData.ModifierStrategies ModifierStrategyArg, ILogging logging)
        {
            foreach (var strategy in allStrategies)
            {
                if (strategy.ModifierStrategies == ModifierStrategyArg)
                {
                    return strategy;
                }
            }
            // the following should only occur in case of programming error
            var msg = $"No Strategy Found, uses default Strategy:  {ModifierStrategyArg}";
            // The null-conditional call makes logging optional.
            logging?.Error(msg);
            foreach (var strategy in allStrategies)
            {
                if (strategy.ModifierStrategies == FeedbackLimitProgramData.ModifierStrategies.Legacy)
                {
                    return strategy;
                }
            }

            // Reached when neither the requested key nor Legacy is present, including for an empty
            // list.
            throw new NotSupportedException(msg);

        }
    }
}
