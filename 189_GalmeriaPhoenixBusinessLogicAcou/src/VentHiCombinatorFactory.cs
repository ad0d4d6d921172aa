/*
 * Maps a combinator tag name to a new combinator instance, either HiOnlyCombinator or
 * VentHiPowerAdder. Matching is exact and case-sensitive. Any other name, null included, falls to
 * the default case and throws InvalidOperationException. Each call returns a fresh instance.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    [ExportAttribute(typeof(IVentHiCombinatorFactory), IsSingleton = true)]
    internal class VentHiCombinatorFactory : IVentHiCombinatorFactory
    {
        public IVentHiCombinator Create(string ventHiCombinatorType)
        {
            switch (ventHiCombinatorType)
            {
                case "HiOnlyCombinator":
                    return new HiOnlyCombinator();

                case "VentHiPowerAdder":
                    return new VentHiPowerAdder();

                default:
                    throw new InvalidOperationException("Factory does not support VentHiCombinator with tagName '" + ventHiCombinatorType + "'");
            }
        }
    }
}
