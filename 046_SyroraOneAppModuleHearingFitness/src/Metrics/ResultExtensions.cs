/*
 * Reduces per-instrument results to one, and compares two sets of results as percentages of the
 * larger total.
 */
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using DynamicData.Kernel;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics
{
    public static class ResultExtensions
    {
        public static IResult PickBiggestTime(this IEnumerable<IResult> results)
        {
            List<IResult> resultList = results.AsList();

            // Any precise result wins over every inaccurate one, even a larger inaccurate value;
            // among precise results, the largest value is taken.
            IResult? preciseResult = resultList.OfType<PreciseResult<UnsignedDouble>>().MaxBy(x => x.Value);

            if (preciseResult is not null)
            {
                return preciseResult;
            }

            IResult? inaccurateResult = resultList.OfType<InaccurateResult<UnsignedDouble>>().MaxBy(x => x.Value);

            if (inaccurateResult is not null)
            {
                return inaccurateResult;
            }

            return new NoResult();
        }

        public static (double previous, double current) Calculate(this IResult[] currentResult,
            IResult[] previousResult)
        {
            // Only precise results count toward the totals; inaccurate and empty results add
            // nothing.
            double currentTotal = currentResult.OfType<PreciseResult<UnsignedDouble>>()
                .Aggregate(0.0, (x, result) => (double)result.Value + x);

            double previousTotal = previousResult.OfType<PreciseResult<UnsignedDouble>>()
                .Aggregate(0.0, (x, result) => (double)result.Value + x);

            double currentPercentage;
            double previousPercentage;
            // The larger total becomes 100 and the other becomes its share: current 30 and
            // previous 20 give 100 and about 66.7.
            if (currentTotal > previousTotal)
            {
                currentPercentage = 100;
                previousPercentage = ((previousTotal * 100) / currentTotal);
            }
            else if (currentTotal < previousTotal)
            {
                previousPercentage = 100;
                currentPercentage = ((currentTotal * 100) / previousTotal);
            }
            else
            {
                // Equal totals give 100 each, or 0 each when both are zero, which also avoids
                // dividing by zero.
                previousPercentage = previousTotal == 0 ? 0 : 100;
                currentPercentage = currentTotal == 0 ? 0 : 100;
            }

            // The previous percentage comes first, matching the tuple's element order.
            return (previousPercentage, currentPercentage);
        }
    }
}
