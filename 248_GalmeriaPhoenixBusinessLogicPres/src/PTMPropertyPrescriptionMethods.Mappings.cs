// Own code: the one-step mappings of PTMPropertyPrescriptionMethods, written from their caller.
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal static partial class PTMPropertyPrescriptionMethods
    {
        /// <summary>
        /// Every value of the range maps to the next possible value above it, or the highest possible value.
        /// </summary>
        private static Dictionary<string, string> GetFollowP1Plus1Mapping(string[] possibleValues, string[] sortedRangeValues) =>
            GetStepMapping(possibleValues, sortedRangeValues, 1);

        /// <summary>
        /// Every value of the range maps to the next possible value below it, or the lowest possible value.
        /// </summary>
        private static Dictionary<string, string> GetFollowP1Minus1Mapping(string[] possibleValues, string[] sortedRangeValues) =>
            GetStepMapping(possibleValues, sortedRangeValues, -1);

        private static Dictionary<string, string> GetStepMapping(string[] possibleValues, string[] sortedRangeValues, int step)
        {
            var allowed = Enumerable.Range(0, sortedRangeValues.Length).Where(i => possibleValues.Contains(sortedRangeValues[i])).ToArray();
            var mapping = new Dictionary<string, string>();
            if (allowed.Length == 0)
            {
                return mapping;
            }

            for (var i = 0; i < sortedRangeValues.Length; i++)
            {
                var index = step > 0
                    ? allowed.Where(a => a > i).DefaultIfEmpty(allowed.Last()).First()
                    : allowed.Where(a => a < i).DefaultIfEmpty(allowed.First()).Last();
                mapping[sortedRangeValues[i]] = sortedRangeValues[index];
            }

            return mapping;
        }
    }
}
