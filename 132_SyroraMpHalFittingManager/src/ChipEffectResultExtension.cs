/*
 * Converts chip effect results between the ChipService and EffectsTransformationEngine shapes in
 * both directions. Single-item methods copy the same six properties into a new object, and the
 * sequence overloads map each element through them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.FittingManager
{
    public static class ChipEffectResultExtension
    {
        /// <summary>
        /// Overloads share one name and are picked by the receiver's type; a null result throws on
        /// the first property read.
        /// </summary>
        public static ChipService.ChipEffectResult ToChipEffectResult(this EffectsTransformationEngine.ChipEffectResult result)
        {
            return new ChipService.ChipEffectResult 
            {
                Name = result.Name, 
                Value = result.Value,
                ParameterType = result.ParameterType,
                Region = result.Region,
                Scope = result.Scope,
                ScopeRecord = result.ScopeRecord
            };
        }

        /// <summary>
        /// Properties left out of this list, in either direction, are not carried across.
        /// </summary>
        public static EffectsTransformationEngine.ChipEffectResult ToChipEffectResult(this ChipService.ChipEffectResult result)
        {
            return new EffectsTransformationEngine.ChipEffectResult
            {
                Name = result.Name,
                Value = result.Value,
                ParameterType = result.ParameterType,
                Region = result.Region,
                Scope = result.Scope,
                ScopeRecord = result.ScopeRecord
            };
        }

        public static IEnumerable<ChipService.ChipEffectResult> ToChipEffectResults(this IEnumerable<EffectsTransformationEngine.ChipEffectResult> results)
        {
            return results.Select(r => r.ToChipEffectResult());
        }

        /// <summary>
        /// Select is deferred, so mapping runs on enumeration and each pass builds new objects.
        /// </summary>
        public static IEnumerable<EffectsTransformationEngine.ChipEffectResult> ToChipEffectResults(this IEnumerable<ChipService.ChipEffectResult> results)
        {
            return results.Select(r => r.ToChipEffectResult());
        }
    }
}
