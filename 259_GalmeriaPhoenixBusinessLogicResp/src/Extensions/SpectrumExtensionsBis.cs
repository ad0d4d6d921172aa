namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;

    internal static class SpectrumExtensionsBis
    {
        public static void ModifyBroadbandGrid(this Spectrum spectrum, IResponseEngineConfiguration configuration, BroadbandGrid broadbandGrid, ResponseMetaType responseMetaType, HipcConfiguration instrumentKey)
        {
            // if at least one variable is null return
            if (spectrum is null || spectrum.Frequencies is null || spectrum.Frequencies.Count() == 0)
            {
                return;
            }

            // Only Output responses are regridded. Gain and input/output curves keep their grid
            // here, and unlisted meta types fall through.
            switch (responseMetaType)
            {
                case ResponseMetaType.Undefined:
                case ResponseMetaType.InputOutput:
                case ResponseMetaType.Gain:
                    break;
                case ResponseMetaType.Output:
                    SpectrumExtensionsHelper.SpreadPowerOnOtherGrid(spectrum, configuration, broadbandGrid, instrumentKey);
                    break;
            }
        }

        public static bool MovingAverage(this Spectrum spectrum, SmoothingDataMovingAverage movingAverageConfig, IReadOnlyList<double> defaultFrequencies)
        {
            bool smooth = true;
            if ((spectrum.Frequencies is null) || (spectrum.Values is null))
            {
                return false;
            }

            // Empty input counts as smoothed. When only one of the two is empty, it falls through
            // and the window still runs.
            if ((spectrum.Frequencies.Count() == 0) && (spectrum.Values.Count() == 0))
            {
                return true;
            }

            // if there was an old style moving average, i.e. all cochlear frequencies and no slope detection, check if frequencies
            // appear in an acceptable range
            int windowLower = 0;
            int windowUpper = 0;
            try
            {
                // A width of 5 gives lower 2 and upper 3, so the window is [n-2, n+2]. An even
                // width of 4 gives 1 and 2, so the window is [n-1, n+1].
                windowLower = (int)((movingAverageConfig.WindowWidth / 2.0) - 0.5);
                windowUpper = (int)((movingAverageConfig.WindowWidth / 2.0) + 0.5);
            }
            catch (Exception)
            {
                smooth = false;
            }

            // Grid checks apply only for windows wider than 2. A failure marks the result but
            // smoothing still runs.
            if ((windowLower != 0) && (windowUpper != 0))
            {
                if (!spectrum.Frequencies.SequenceEqual(defaultFrequencies, new DoubleComparer()))
                {
                    smooth = false;
                }

                if (spectrum.Frequencies.Count() > 24)
                {
                    // Across 23 bins the span should be about one octave, which fits a 1/24-octave
                    // grid.
                    double ratio = spectrum.Frequencies[23] / spectrum.Frequencies[0];
                    if (ratio < 1.9 || ratio > 2)
                    {
                        smooth = false;
                    }
                }
            }

            int N = spectrum.Values.Count();
            var yy = new double[N];
            List<int> jump = new List<int>();

            int n = 0;
            int movingAverageLower = n - windowUpper + 1;
            int movingAverageUpper = n + windowLower; // convention for even windows length
            int v = 1; // iterator to check where slopes are

            // The window start and end move together with n, and the end is clipped to N-1.
            while (n < N)
            {
                int movAvgInterval_lower = movingAverageLower < 0 ? 0 : movingAverageLower;
                int movAvgInterval_upper = movingAverageUpper < N ? movingAverageUpper : N - 1;

                // if steepness is to be used and current frequency is higher than the threshold, look for slope changes!
                if (movingAverageConfig.SteepSlopeThreshold != 0 && spectrum.Frequencies[n] > movingAverageConfig.SteepSlopeFrequencyBoundary)
                {
                    // find jump indices in the signal to slice the signal, only do this for the necessary steep slopes i.e.
                    // update while we have not visited all intermediate bins ( v < movAvgInterval_upper)
                    while (v < movAvgInterval_upper)
                    {
                        // confine the potential jumps to stay within the current window of interest
                        if (jump.Any() && jump.First() < movAvgInterval_lower)
                        {
                            jump.RemoveAt(0);
                        }

                        // while we look for slope changes calculate the slopes between the next and previous indices
                        // along the slope
                        if (Math.Abs((spectrum.Values[v + 1] - spectrum.Values[v - 1]) / (Math.Log(spectrum.Frequencies[v + 1], 2) - Math.Log(spectrum.Frequencies[v - 1], 2))) > movingAverageConfig.SteepSlopeThreshold)
                        {
                            jump.Add(v);
                        }

                        v++;
                    }

                    // check if we have any jump indices
                    if (jump.Any())
                    {
                        // A jump clips the window so that averaging never crosses a steep edge.
                        // When the jumps surround n, the bin keeps its own value.
                        if (jump.First() > n)
                        {
                            movAvgInterval_upper = jump.First();
                        }
                        else if (jump.Last() < n)
                        {
                            movAvgInterval_lower = jump.Last();
                        }
                        else
                        {
                            movAvgInterval_lower = n;
                            movAvgInterval_upper = n;
                        }
                    }
                }

                // Results go into yy first, so every mean reads the original unsmoothed values.
                yy[n] = Mean(movAvgInterval_lower, movAvgInterval_upper, spectrum);

                n++;
                movingAverageLower++;
                movingAverageUpper++;
            }

            for (int i = 0; i < yy.Length; i++)
            {
                spectrum.Values[i] = yy[i];
            }

            // if at least one condition was not fullfilled, we ignored it, but smoothing has been executed. Hence we need a marker,
            // to mark that somehow smoothing differs from our specifications
            return smooth;
        }

        private static double Mean(int a, int b, Spectrum aSpectrum)
        {
            double Mean = 0.0;
            int N = aSpectrum.Values.Count();
            int count = 0;
            // An empty range gives count 0 and returns NaN.
            for (int i = a; (i <= b) && i < N; i++)
            {
                Mean += aSpectrum.Values[i];
                count++;
            }

            return Mean / count;
        }
    }
}
