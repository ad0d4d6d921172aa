/*
 * Lets callers test whether a curve calculator's declared metadata covers a request, treating a
 * null metadata array as matching anything.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal static class CurveCalculatorMetadataExtensions
    {
        public static bool Match(this ICurveCalculator extendMe, SimulationEnvironmentType simEnvType, ResponseMetaType respMetaType, CurveType curveType)
        {
            // Counts down once per dimension that matches and succeeds only when all three
            // matched. For example, CurveTypes null with a matching environment and meta type
            // gives 3 - 1 - 1 - 1 = 0, so the result is true.
            var countOfCheckedMetadataTypes = 3;

            if (extendMe.SimulationEnvironmentTypes == null || extendMe.SimulationEnvironmentTypes.Contains(simEnvType))
            {
                countOfCheckedMetadataTypes--;
            }
            if (extendMe.ResponseMetaTypes == null || extendMe.ResponseMetaTypes.Contains(respMetaType))
            {
                countOfCheckedMetadataTypes--;
            }
            if (extendMe.CurveTypes == null || extendMe.CurveTypes.Contains(curveType))
            {
                countOfCheckedMetadataTypes--;
            }

            return countOfCheckedMetadataTypes == 0;
        }


        /// <summary>
        /// Checks the curve type alone, with a null CurveTypes matching every type.
        /// </summary>
        public static bool Match(this ICurveCalculator extendMe, CurveType curveType)
        {
            if (extendMe.CurveTypes == null || extendMe.CurveTypes.Contains(curveType))
            {
                return true;
            }
            return false;
        }

    }
}
