/*
 * Works out how many center frequencies fall into each band between crossover frequencies, per
 * named fitting-band layout, and caches the result by that key. GetCounts holds one lock across
 * lookup, calculation and insert. As a result, the two factory delegates run only on a cache miss
 * and at most once per key, and every later caller receives the same array instance.
 */
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.Config;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
// using Galmeria.Phoenix.Configuration.Common;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal class FittingBandsSetup
    {
        private readonly object syncLock = new object();
        private readonly Dictionary<string, int[]> band2Data = new Dictionary<string, int[]>();

        public int[] GetCounts(string fittingBands, Func<double[]> centerFrequenciesFactory, Func<double[]> crossoverFrequenciesFactory)
        {
            lock (syncLock)
            {
                if (!band2Data.TryGetValue(fittingBands, out var counts))
                {
                    counts = CalculateCounts(centerFrequenciesFactory(), crossoverFrequenciesFactory());
                    band2Data.Add(fittingBands, counts);
                }

                return counts;
            }
        }

        /// <summary>
        /// Walks the center frequencies in order, counting them until one reaches the current upper
        /// crossover, then stores the count and moves to the next band. crossoverFrequencies[0] is
        /// never read, and at least two entries are needed. Example: crossovers {0, 500, 1000,
        /// 2000} and centers {250, 400, 700, 900, 1500, 3000} give [2, 2, 2], with 3000 added to
        /// the last band by the step below.
        /// </summary>
        static private int[] CalculateCounts(double[] centerFrequencies, double[] crossoverFrequencies)
        {
            var branches = crossoverFrequencies.Length - 1;
            var counts = new int[branches];
            int b = 0;
            double crossoverFrequency = crossoverFrequencies[1];
            var count = 0;
            var sum = 0;
            foreach (var frequency in centerFrequencies)
            {
                if (frequency < crossoverFrequency)
                {
                    count++;
                }
                else if (b < branches - 1)
                {
                    sum += count;

                    counts[b++] = count;
                    count = 1; // Current frequency is included in next band.
                    crossoverFrequency = crossoverFrequencies[b + 1];
                }
            }

            // Once b is the last band, frequencies at or above its crossover are not counted by
            // the loop, so the last band takes every frequency not yet counted.
            if (sum + count != centerFrequencies.Length)
            {
                count = centerFrequencies.Length - sum;
            }

            counts[b] = count;

            return counts;
        }
    }
}
