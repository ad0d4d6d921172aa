/*
 * Legalizes every level row of a gain map in ascending order from level 0, bounding each row by
 * the already legalized row below it. For each row, the base class derives whole-number limits,
 * clamps the row and narrows its spread. This class then clamps the row again and runs LimitGain,
 * which moves single bands one step at a time toward a smoothed reference curve until every
 * adjacent-band step fits DeltaGain. Rows are replaced in the caller's gainMap, so each later
 * level reads the row below in its final form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    /// <summary>
    /// Adjusts the gain map so it is within the defined limits.
    /// Algorithm searches for a curve that can be legally applied from the requested curve. (Gain Ad Libitum FlowDiagram)
    /// </summary>
    internal sealed class LegalizeFullMap : LegalizeGain
    {
        /// <summary>
        /// Sets the reference level and band to 0, which LegalizeLevels requires.
        /// </summary>
        public LegalizeFullMap(LegalizerGainLimits gainLimits, double[][] kneepoints)
            : base(gainLimits, kneepoints, 0, 0)
        {
        }

        public LegalizeFullMap()
        {
        }

        protected override void LegalizeLevels(double[][] gainMap, int levelReference)
        {
            if (gainMap == null)
            {
                throw new ArgumentNullException("gainMap");
            }
            // The loop below always starts at level 0 and uses the level beneath as neighbour, so
            // any other reference level is rejected.
            if (levelReference != 0)
            {
                throw new System.ArgumentException("Algorithm does not allow levelReference parameter to be non-zero.", "levelReference");
            }
            // Ascending order matters: CalculateGainLimits for level i reads gainMap[i - 1], which
            // must already be legalized.
            for (int i = levelReference; i < Kneepoints.RowCount(); i++)
            {
                LegalizeLevel(gainMap, i, LegalizeDirection.TowardsLoud);
            }
        }

        protected override void LegalizeLevel(double[][] gainMap, int level, LegalizeDirection direction)
        {
            base.LegalizeLevel(gainMap, level, direction);
            // The base pass ends with LimitOverallGain, which can push bands past the limits, so
            // the row is clamped again. The minimum is applied last and wins where the two limits
            // cross.
            gainMap[level] = gainMap[level].Zip(MaximumGainLimit, Math.Min).ToArray();
            gainMap[level] = gainMap[level].Zip(MinimumGainLimit, Math.Max).ToArray();
            gainMap[level] = LimitGain(gainMap[level]);
        }

        protected override double[] LimitOverallGain(double[] gain, double maxGainDeviation)
        {
            if (gain == null)
            {
                throw new ArgumentNullException("gain");
            }
            // Alternately lowers every band at the current maximum by 1 and raises every band at
            // the current minimum by 1. Example with maxGainDeviation 4: [10, 4, 6] becomes [9, 4,
            // 6], then [9, 5, 6], where the spread is 4 and the loop stops. The array is changed
            // in place.
            bool lowerPeaksNext = true;
            while (gain.Max() - gain.Min() > maxGainDeviation)
            {
                if (lowerPeaksNext)
                {
                    gain.FindAllIndexes(gain.Max()).ForEach(i => gain[i]--);
                    lowerPeaksNext = false;
                }
                else
                {
                    gain.FindAllIndexes(gain.Min()).ForEach(i => gain[i]++);
                    lowerPeaksNext = true;
                }
            }
            return gain;
        }

        protected override double[] LimitGain(double[] gain)
        {
            if (gain == null)
            {
                throw new ArgumentNullException("gain");
            }
            // referenceCurve starts as the same instance as gain but is replaced by new arrays, so
            // smoothing never writes into gain.
            double[] referenceCurve = gain;
            DoubleComparer doubleComparer = new(8);
            // Repeats five-point smoothing until the curve's own adjacent steps fit DeltaGain.
            // Each corrective step below moves a band toward this curve.
            do
            {
                referenceCurve = CalculateReferenceCurve(referenceCurve).ToArray();
            }
            while (!ReferenceCurveLegal(referenceCurve, GainLimits.DeltaGain));

            while (true)
            {
                // Deferred query over the captured gain variable: it yields the pairs (i, i+1)
                // whose absolute step exceeds DeltaGain[i], indexed by the lower band. It is
                // re-evaluated on each use, so after gain is reassigned it reads the new array.
                IEnumerable<ValueIndex> invalidSlopes = gain.Skip(1).Select((double v, int i) => new ValueIndex
                {
                    Value = Math.Abs(v - gain[i]),
                    Index = i
                }).Where((ValueIndex vi) => vi.Value > GainLimits.DeltaGain[vi.Index])
                    .Select((ValueIndex vi) => new ValueIndex
                    {
                        Value = vi.Value,
                        Index = vi.Index
                    });

                if(!invalidSlopes.Any()) 
                    break;

                // Picks the largest offending step through ValueIndex's tolerance comparison. The
                // matching entry found next gives the lower band of the pair to repair.
                ValueIndex valueIndex = invalidSlopes.Select((ValueIndex v) => new ValueIndex
                {
                    Value = Math.Abs(v.Value),
                    Index = v.Index
                }).ToArray().Max();
                int index = invalidSlopes.First((ValueIndex v) => doubleComparer.Equals(v.Value, valueIndex.Value)).Index;
                // Offsets of both bands from the reference curve; the band further from it moves
                // one step toward it. Example: gain [0, 5] with reference [1, 3] gives offsets -1
                // and +2, so band 1 drops to 4.
                ValueIndex[] pairOffsets = new ValueIndex[2]
                {
                    new ValueIndex
                    {
                        Value = gain[index] - referenceCurve[index],
                        Index = index
                    },
                    new ValueIndex
                    {
                        Value = gain[index + 1] - referenceCurve[index + 1],
                        Index = index + 1
                    }
                };
                int maxIndex = pairOffsets.Max((ValueIndex v) => new ValueIndex
                {
                    Value = Math.Abs(v.Value),
                    Index = v.Index
                }).Index;
                int p = Math.Sign(pairOffsets.Where((ValueIndex n) => n.Index == maxIndex).Select((ValueIndex n) => n.Value)
                    .Single());
                gain[maxIndex] -= 1.0 * p;
                // If the move would cross the band's limit, the band is held at the limit and the
                // other band of the pair moves one step instead, which still shrinks the step by
                // 1.
                if (p > 0 && gain[maxIndex] < MinimumGainLimit[maxIndex])
                {
                    gain[maxIndex] = MinimumGainLimit[maxIndex];
                    ValueIndex otherBand = pairOffsets.Where((ValueIndex n) => n.Index != maxIndex).Single();
                    gain[otherBand.Index]++;
                }
                else if (p < 0 && gain[maxIndex] > MaximumGainLimit[maxIndex])
                {
                    gain[maxIndex] = MaximumGainLimit[maxIndex];
                    ValueIndex otherBand = pairOffsets.Where((ValueIndex n) => n.Index != maxIndex).Single();
                    gain[otherBand.Index]--;
                }

                gain = gain.Zip(MaximumGainLimit, Math.Min).ToArray();
                gain = gain.Zip(MinimumGainLimit, Math.Max).ToArray();
            }
            return gain;
        }

        private static IEnumerable<double> CalculateReferenceCurve(IList<double> gain)
        {
            // Window starts are [0, 0, 0 .. n-5, n-5, n-5], n entries in all. Interior column j
            // therefore averages gain[j-2 .. j+2], and the two columns at each end reuse the first
            // or last full window. Example with n = 6: [0, 0, 0, 1, 1, 1]. At least five bands are
            // needed for every index to exist.
            List<int> windowStarts = new List<int>(Enumerable.Repeat(0, 2));
            windowStarts.AddRange(Enumerable.Range(0, gain.Count - 4));
            windowStarts.AddRange(Enumerable.Repeat(gain.Count - 4 - 1, 2));
            double[][] windowValues = DoubleMatrixExtensions.Create(5, gain.Count, 0.0);
            // Row i holds the i-th sample of every column's window, so each column average is that
            // band's five-point mean.
            for (int i = 0; i < 5; i++)
            {
                windowValues[i] = windowStarts.Select((int v) => gain[v + i]).ToArray();
            }
            for (int i = 0; i < windowValues.ColumnCount(); i++)
            {
                yield return windowValues.GetColumnAverage(i);
            }
        }

        /// <summary>
        /// True when every step |refCurve[i+1] - refCurve[i]| is within deltaGain[i].
        /// </summary>
        private static bool ReferenceCurveLegal(double[] refCurve, double[] deltaGain)
        {
            return !(from vi in refCurve.Skip(1).Select((double v, int i) => new ValueIndex
            {
                Value = Math.Abs(v - refCurve[i]),
                Index = i
            })
                     where vi.Value > deltaGain[vi.Index]
                     select new ValueIndex
                         {
                             Value = deltaGain[vi.Index] - vi.Value,
                             Index = vi.Index
                         }).Any();
        }

        /// <summary>
        /// Pairs a value with its band index. Ordering compares Value only, through a
        /// DoubleComparer built with 3 and created on first use; Max over these structs relies on
        /// this ordering.
        /// </summary>
        private struct ValueIndex : IComparable<ValueIndex>, IComparer<ValueIndex>
        {
            public int Index;

            public double Value;

            private DoubleComparer doubleComparer;

            public int Compare(ValueIndex x, ValueIndex y)
            {
                doubleComparer ??= new DoubleComparer(3);
                return doubleComparer.Compare(x.Value, y.Value);
            }

            public int CompareTo(ValueIndex other)
            {
                return Compare(this, other);
            }
        }
    }
}
